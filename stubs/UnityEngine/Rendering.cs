// Stand-in for Unity's rendering-side types, which draw nothing here and keep what they are told:
// Renderer and SpriteRenderer (bounds from the sprite's size), Sprite, Texture2D, Shader,
// Material, Camera, Animator, Gizmos (records each drawing and its colour) and AnimationCurve.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        private List<Vector2[]> _physicsShapes = new List<Vector2[]>();

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
            => new Sprite
            {
                texture = texture,
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnit = pixelsPerUnit,
            };

        public void OverridePhysicsShape(IList<Vector2[]> physicsShapes)
            => _physicsShapes = physicsShapes.Select(s => (Vector2[])s.Clone()).ToList();

        public int GetPhysicsShapeCount() => _physicsShapes.Count;

        public int GetPhysicsShape(int shapeIdx, List<Vector2> physicsShape)
        {
            physicsShape.Clear();
            physicsShape.AddRange(_physicsShapes[shapeIdx]);
            return physicsShape.Count;
        }
    }

    public class Shader : Object
    {
        private static readonly List<string> s_properties = new List<string>();

        /// <summary>
        /// Any name gives a new Shader in this stub, unlike Unity, where Shader.Find returns null
        /// for a shader it can't find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };

        public static int PropertyToID(string name)
        {
            int id = s_properties.IndexOf(name);
            if (id >= 0) return id;
            s_properties.Add(name);
            return s_properties.Count - 1;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
        private readonly Dictionary<int, Texture> _textures = new Dictionary<int, Texture>();
        private readonly HashSet<string> _keywords = new HashSet<string>();

        /// <summary>
        /// The shader argument is dropped in this stub, while Unity's constructor makes a material
        /// that uses that shader.
        /// </summary>
        public Material(Shader shader) { }

        public Material(Material source)
        {
            name = source.name;
            _floats = new Dictionary<int, float>(source._floats);
            _textures = new Dictionary<int, Texture>(source._textures);
            _keywords = new HashSet<string>(source._keywords);
        }

        public void SetFloat(int nameID, float value) => _floats[nameID] = value;
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public float GetFloat(int nameID) => _floats.TryGetValue(nameID, out float value) ? value : 0f;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public void SetInt(int nameID, int value) => SetFloat(nameID, value);
        public int GetInt(string name) => (int)GetFloat(name);
        public void SetTexture(int nameID, Texture value) => _textures[nameID] = value;
        public Texture GetTexture(string name) => _textures.TryGetValue(Shader.PropertyToID(name), out Texture t) ? t : null;
        public void EnableKeyword(string keyword) => _keywords.Add(keyword);
        public void DisableKeyword(string keyword) => _keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => _keywords.Contains(keyword);
    }

    public class Renderer : Component
    {
        private Material _material;

        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }

        // As in Unity, reading material gives this renderer its own copy of the shared one.
        public Material material
        {
            get
            {
                if (_material == null && sharedMaterial != null)
                    _material = new Material(sharedMaterial);
                return _material;
            }
            set
            {
                _material = value;
                sharedMaterial = value;
            }
        }

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;

        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return base.bounds;
                Vector3 scale = transform.lossyScale;
                float ppu = sprite.pixelsPerUnit;
                // Transform rotation is left out here, unlike Unity, whose bounds are the
                // world-space box around the rotated sprite. Example: a 64×32 rect at 32 pixels
                // per unit, pivot at its centre and scale 1 gives a 2×1 box centred on the
                // position, since fromPivot is (32 − 32) / 32 = 0.
                var size = new Vector3(sprite.rect.width / ppu * Mathf.Abs(scale.x), sprite.rect.height / ppu * Mathf.Abs(scale.y), 0f);
                var fromPivot = new Vector3((sprite.rect.width * 0.5f - sprite.pivot.x) / ppu * scale.x, (sprite.rect.height * 0.5f - sprite.pivot.y) / ppu * scale.y, 0f);
                return new Bounds(transform.position + fromPivot, size);
            }
        }
    }

    public class Camera : Behaviour
    {
        public static Camera main
            => Object.FindObjectsByType<Camera>(FindObjectsSortMode.None).FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

        // Triggers stay set until reset, as no state machine consumes them here.
        public void SetTrigger(string name) => _bools[name] = true;
        public void ResetTrigger(string name) => _bools[name] = false;
        public void SetBool(string name, bool value) => _bools[name] = value;
        public bool GetBool(string name) => _bools.TryGetValue(name, out bool value) && value;
        public void SetFloat(string name, float value) => _floats[name] = value;
    }

    public static class Gizmos
    {
        public struct Drawing
        {
            public string shape;
            public Vector3 from;
            public Vector3 to;
            public float size;
            public Color color;
        }

        /// <summary>Stand-in only: what the last Host.DrawGizmos drew.</summary>
        public static readonly List<Drawing> Drawn = new List<Drawing>();

        public static Color color { get; set; } = Color.white;

        public static void DrawWireSphere(Vector3 center, float radius) => Record("WireSphere", center, center, radius);
        public static void DrawSphere(Vector3 center, float radius) => Record("Sphere", center, center, radius);
        /// <summary>
        /// Only size.x is kept, so a box's height and depth are lost in this stub; Unity draws the
        /// cube with all three sizes.
        /// </summary>
        public static void DrawWireCube(Vector3 center, Vector3 size) => Record("WireCube", center, center, size.x);
        public static void DrawLine(Vector3 from, Vector3 to) => Record("Line", from, to, 0f);

        private static void Record(string shape, Vector3 from, Vector3 to, float size)
            => Drawn.Add(new Drawing { shape = shape, from = from, to = to, size = size, color = color });
    }

    public class AnimationCurve
    {
        private float _timeStart, _valueStart, _timeEnd, _valueEnd;

        // Two keys with flat tangents: a smoothstep between them, clamped outside.
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
            => new AnimationCurve { _timeStart = timeStart, _valueStart = valueStart, _timeEnd = timeEnd, _valueEnd = valueEnd };

        public float Evaluate(float time)
        {
            float t = Mathf.Clamp01((time - _timeStart) / (_timeEnd - _timeStart));
            return _valueStart + (_valueEnd - _valueStart) * t * t * (3f - 2f * t);
        }
    }
}
