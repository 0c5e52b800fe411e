// Stand-in for Unity's 2D physics: axis-aligned box shapes, Dynamic bodies with gravity pushed out
// of solid colliders axis by axis, one-way platforms, trigger messages and overlap queries.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }
    public enum ForceMode2D { Force, Impulse }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        private static readonly string[] s_builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        /// <summary>
        /// Only the built-in layer names resolve and any other name gives -1, whereas Unity also
        /// resolves the layers named in the project settings.
        /// </summary>
        public static int NameToLayer(string layerName)
            => string.IsNullOrEmpty(layerName) ? -1 : System.Array.IndexOf(s_builtIn, layerName);
    }

    public class PhysicsMaterial2D : Object
    {
        /// <summary>
        /// Neither friction nor bounciness is read by the step in Physics2D below, so a material
        /// has no effect on motion, unlike in Unity.
        /// </summary>
        public float friction = 0.4f;
        public float bounciness;

        public PhysicsMaterial2D(string name) { this.name = name; }
    }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        public bool simulated = true;
        public float gravityScale = 1f;
        public Vector2 linearVelocity;
        private Vector2 _force;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        /// <summary>
        /// There is no mass, so Force and Impulse act as they would in Unity on a body of the
        /// default mass 1.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse) linearVelocity += force;
            else _force += force;
        }

        internal void Integrate(float dt)
        {
            if (bodyType == RigidbodyType2D.Dynamic)
                linearVelocity += (Physics2D.gravity * gravityScale + _force) * dt;
            _force = Vector2.zero;
        }
    }

    public class Collider2D : Behaviour
    {
        public enum CompositeOperation { None, Merge }

        public bool isTrigger;
        public bool usedByEffector;
        public Vector2 offset;
        public PhysicsMaterial2D sharedMaterial;
        public CompositeOperation compositeOperation;

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        public Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                var abs = new Vector2(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
                Bounds local = LocalBounds();
                Vector3 center = transform.position + new Vector3((offset.x + local.center.x) * abs.x, (offset.y + local.center.y) * abs.y, 0f);
                return new Bounds(center, new Vector3(local.size.x * abs.x, local.size.y * abs.y, 0f));
            }
        }

        internal virtual bool HasShape => true;

        internal virtual Bounds LocalBounds() => new Bounds(Vector3.zero, Vector3.zero);

        // A box merged into a composite collider takes the composite's trigger setting.
        internal bool IsTriggerNow
        {
            get
            {
                CompositeCollider2D composite = compositeOperation != CompositeOperation.None ? GetComponent<CompositeCollider2D>() : null;
                return composite != null ? composite.isTrigger : isTrigger;
            }
        }

        internal bool IsLive => !_destroyed && HasShape && enabled && gameObject.activeInHierarchy;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Bounds LocalBounds() => new Bounds(Vector3.zero, size);
    }

    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(0.5f, 1f);

        /// <summary>
        /// The capsule collides as its full box, without Unity's rounded ends.
        /// </summary>
        internal override Bounds LocalBounds() => new Bounds(Vector3.zero, size);
    }

    public class PolygonCollider2D : Collider2D
    {
        private readonly List<Vector2[]> _paths = new List<Vector2[]>();

        public int pathCount
        {
            get => _paths.Count;
            set
            {
                while (_paths.Count < value) _paths.Add(new Vector2[0]);
                if (_paths.Count > value) _paths.RemoveRange(value, _paths.Count - value);
            }
        }

        public void SetPath(int index, Vector2[] points) => _paths[index] = (Vector2[])points.Clone();

        /// <summary>
        /// The polygon collides as the box around all its path points, not as the polygon shape
        /// Unity uses.
        /// </summary>
        internal override Bounds LocalBounds()
        {
            List<Vector2> points = _paths.SelectMany(p => p).ToList();
            if (points.Count == 0) return base.LocalBounds();
            var b = new Bounds(points[0], Vector3.zero);
            foreach (Vector2 p in points) b.Encapsulate(p);
            return b;
        }
    }

    // Has no shape of its own: the colliders merged into it collide.
    public class CompositeCollider2D : Collider2D
    {
        public enum GeometryType { Polygons }
        public enum GenerationType { Manual }

        public GeometryType geometryType;
        public GenerationType generationType;

        internal override bool HasShape => false;

        /// <summary>
        /// Builds nothing, whereas Unity generates the merged geometry here.
        /// </summary>
        public void GenerateGeometry() { }
    }

    public class PlatformEffector2D : Behaviour
    {
        public bool useOneWay = true;
        /// <summary>
        /// surfaceArc is never read: a one-way platform here blocks only downward moves that start
        /// above it, whereas Unity uses the arc.
        /// </summary>
        public float surfaceArc = 180f;
    }

    public struct ContactFilter2D
    {
        public bool useTriggers;
        public bool useLayerMask;
        public LayerMask layerMask;

        public void SetLayerMask(LayerMask mask)
        {
            layerMask = mask;
            useLayerMask = true;
        }
    }

    public static class Physics2D
    {
        private const float Skin = 1e-4f;
        private static readonly HashSet<(Collider2D, Collider2D)> s_touching = new HashSet<(Collider2D, Collider2D)>();

        public static Vector2 gravity = new Vector2(0f, -9.81f);

        /// <summary>
        /// Does nothing, because collider bounds read the transform on every query, so there is
        /// nothing to sync.
        /// </summary>
        public static void SyncTransforms() { }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
            => Colliders().Where(c => CircleOverlaps(c.bounds, point, radius)).ToArray();

        public static int OverlapCircle(Vector2 point, float radius, ContactFilter2D contactFilter, Collider2D[] results)
        {
            int count = 0;
            foreach (Collider2D c in Colliders())
            {
                if (count >= results.Length) break;
                if (!contactFilter.useTriggers && c.IsTriggerNow) continue;
                if (contactFilter.useLayerMask && (contactFilter.layerMask.value & (1 << c.gameObject.layer)) == 0) continue;
                if (CircleOverlaps(c.bounds, point, radius)) results[count++] = c;
            }
            return count;
        }

        internal static void Reset()
        {
            s_touching.Clear();
            gravity = new Vector2(0f, -9.81f);
        }

        private static List<Collider2D> Colliders()
            => Object.FindObjectsByType<Collider2D>(FindObjectsSortMode.None).Where(c => c.IsLive).ToList();

        private static bool CircleOverlaps(Bounds b, Vector2 point, float radius)
        {
            float dx = point.x - Mathf.Clamp(point.x, b.min.x, b.max.x);
            float dy = point.y - Mathf.Clamp(point.y, b.min.y, b.max.y);
            return dx * dx + dy * dy <= radius * radius;
        }

        private static float Overlap(Bounds a, Bounds b, int axis)
            => axis == 0
                ? Mathf.Min(a.max.x, b.max.x) - Mathf.Max(a.min.x, b.min.x)
                : Mathf.Min(a.max.y, b.max.y) - Mathf.Max(a.min.y, b.min.y);

        internal static void Step(float dt)
        {
            List<Collider2D> colliders = Colliders();
            foreach (Rigidbody2D body in Object.FindObjectsByType<Rigidbody2D>(FindObjectsSortMode.None))
            {
                if (!body.simulated || body.bodyType == RigidbodyType2D.Static) continue;
                body.Integrate(dt);
                List<Collider2D> own = colliders.Where(c => !c.IsTriggerNow && c.attachedRigidbody == body).ToList();
                // Colliders on other Dynamic bodies are left out, so two Dynamic bodies pass
                // through each other, unlike in Unity.
                List<Collider2D> solid = colliders.Where(c => !c.IsTriggerNow && c.attachedRigidbody != body
                    && (c.attachedRigidbody == null || c.attachedRigidbody.bodyType != RigidbodyType2D.Dynamic)).ToList();
                for (int axis = 0; axis < 2; axis++)
                {
                    float move = (axis == 0 ? body.linearVelocity.x : body.linearVelocity.y) * dt;
                    if (move == 0f) continue;
                    body.transform.position += axis == 0 ? new Vector3(move, 0f, 0f) : new Vector3(0f, move, 0f);
                    if (body.bodyType == RigidbodyType2D.Dynamic)
                        PushOut(body, own, solid, axis, move);
                }
            }
            // Only trigger messages are sent, and solid contacts raise no OnCollisionEnter2D or
            // related messages, which Unity would send.
            UpdateTriggers(colliders.Where(c => c.IsLive).ToList());
        }

        private static void PushOut(Rigidbody2D body, List<Collider2D> own, List<Collider2D> solid, int axis, float move)
        {
            foreach (Collider2D mine in own)
            {
                foreach (Collider2D other in solid)
                {
                    Bounds a = mine.bounds;
                    Bounds b = other.bounds;
                    if (Overlap(a, b, 0) <= Skin || Overlap(a, b, 1) <= Skin) continue;
                    if (IsOneWay(other) && (axis == 0 || move > 0f || a.min.y - move < b.max.y - Skin)) continue;
                    float shift = move > 0f
                        ? (axis == 0 ? b.min.x - a.max.x : b.min.y - a.max.y)
                        : (axis == 0 ? b.max.x - a.min.x : b.max.y - a.min.y);
                    body.transform.position += axis == 0 ? new Vector3(shift, 0f, 0f) : new Vector3(0f, shift, 0f);
                    body.linearVelocity = axis == 0 ? new Vector2(0f, body.linearVelocity.y) : new Vector2(body.linearVelocity.x, 0f);
                }
            }
        }

        private static bool IsOneWay(Collider2D c)
        {
            if (!c.usedByEffector) return false;
            PlatformEffector2D effector = c.GetComponent<PlatformEffector2D>();
            return effector != null && effector.enabled && effector.useOneWay;
        }

        private static void UpdateTriggers(List<Collider2D> colliders)
        {
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (!a.IsTriggerNow && !b.IsTriggerNow) continue;
                    Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (ra == null && rb == null) continue;
                    if (ra != null && ra == rb) continue;
                    Bounds ba = a.bounds, bb = b.bounds;
                    if (Overlap(ba, bb, 0) <= 0f || Overlap(ba, bb, 1) <= 0f) continue;
                    now.Add((a, b));
                }
            }
            foreach (var pair in s_touching.Where(p => !now.Contains(p)).ToList())
                Notify(pair, "OnTriggerExit2D");
            foreach (var pair in now)
                Notify(pair, s_touching.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            s_touching.Clear();
            s_touching.UnionWith(now);
        }

        private static void Notify((Collider2D a, Collider2D b) pair, string message)
        {
            if (!pair.a._destroyed) Host.SendMessage(pair.a.gameObject, message, pair.b);
            if (!pair.b._destroyed) Host.SendMessage(pair.b.gameObject, message, pair.a);
        }
    }
}
