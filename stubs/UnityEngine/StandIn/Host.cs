// Stand-in for the Unity player's engine loop (not Unity's API): the build settings' scenes, the
// frame with Unity's order of messages, the keyboard, coroutines, Invoke, Destroy and scene loads.
// Tests and the example drive it; the game's scripts only see Unity's API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    public static class Host
    {
        private const double Epsilon = 1e-5;

        private static readonly List<(string name, Action build)> s_scenes = new List<(string, Action)>();
        private static readonly List<GameObject> s_objects = new List<GameObject>();
        private static readonly List<Component> s_components = new List<Component>();
        private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        private static readonly List<(MonoBehaviour owner, string method, double at)> s_invokes = new List<(MonoBehaviour, string, double)>();
        private static readonly List<(Object target, double at)> s_destroys = new List<(Object, double)>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        private static List<Component> s_built;
        private static int s_pendingLoad = -1;
        private static double s_fixedAccumulator;

        private static double s_time;
        private static double s_unscaledTime;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        internal static IEnumerable<GameObject> Objects => s_objects;
        internal static Scene ActiveScene { get; private set; }

        // ── the player's part ───────────────────────────────────────────────

        /// <summary>Adds a scene to the build settings; its index is its place in this order.</summary>
        public static void AddScene(string name, Action build) => s_scenes.Add((name, build));

        /// <summary>Loads scene 0.</summary>
        public static void Start() => LoadNow(0);

        public static void Press(Key key) => Keyboard.Queue(key, true);

        public static void Release(Key key) => Keyboard.Queue(key, false);

        /// <summary>Runs one frame of dt unscaled seconds.</summary>
        public static void Frame(float dt = 1f / 60f)
        {
            Keyboard.BeginFrame();
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            s_time += Time.deltaTime;
            s_unscaledTime += dt;

            foreach (Component c in s_components.ToList())
            {
                if (c is MonoBehaviour && c._live && !c._started && !c._destroyed)
                {
                    c._started = true;
                    Call(c, "Start");
                }
            }

            float frameDelta = Time.deltaTime;
            s_fixedAccumulator += frameDelta;
            // No limit applies to how many fixed steps one frame may run, unlike Unity, which caps
            // a frame's catch-up by Time.maximumDeltaTime. Example: with dt 1/60 and a
            // fixedDeltaTime of 0.02, the first frame runs no FixedUpdate and banks 0.0167, and
            // the second runs one and leaves about 0.0133.
            while (s_fixedAccumulator + Epsilon >= Time.fixedDeltaTime)
            {
                s_fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
            }
            Time.deltaTime = frameDelta;

            Broadcast("Update");

            foreach (var invoke in s_invokes.ToList())
            {
                if (s_time + Epsilon < invoke.at) continue;
                s_invokes.Remove(invoke);
                if (invoke.owner && invoke.owner.gameObject.activeInHierarchy)
                    Call(invoke.owner, invoke.method);
            }
            foreach (Coroutine co in s_coroutines.ToList())
            {
                if (!co._done && co._ready())
                    Step(co);
            }

            Broadcast("LateUpdate");

            foreach (var entry in s_destroys.ToList())
            {
                if (s_time + Epsilon < entry.at) continue;
                s_destroys.Remove(entry);
                DestroyNow(entry.target);
            }

            if (s_pendingLoad >= 0)
                LoadNow(s_pendingLoad);
        }

        /// <summary>Calls OnDrawGizmos and OnDrawGizmosSelected, recording into Gizmos.Drawn.</summary>
        public static void DrawGizmos()
        {
            Gizmos.Drawn.Clear();
            foreach (Component c in s_components.ToList())
            {
                if (c is Behaviour b && b.isActiveAndEnabled && !c._destroyed)
                {
                    Call(c, "OnDrawGizmos");
                    // Every active, enabled behaviour gets OnDrawGizmosSelected here, as if all
                    // were selected; in Unity's editor only selected objects get it.
                    Call(c, "OnDrawGizmosSelected");
                }
            }
        }

        /// <summary>Empties everything for the next test.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_objects) go._destroyed = true;
            foreach (Component c in s_components) c._destroyed = true;
            s_scenes.Clear();
            s_objects.Clear();
            s_components.Clear();
            s_coroutines.Clear();
            s_invokes.Clear();
            s_destroys.Clear();
            s_built = null;
            s_pendingLoad = -1;
            s_fixedAccumulator = 0;
            s_time = 0;
            s_unscaledTime = 0;
            Time.Reset();
            Keyboard.Reset();
            PlayerPrefs.Reset();
            Physics2D.Reset();
            Gizmos.Drawn.Clear();
            SceneManager.Reset();
            ActiveScene = default;
            QuitRequested = false;
        }

        // ── objects and messages ────────────────────────────────────────────

        internal static void Register(GameObject go) => s_objects.Add(go);

        internal static void Attach(GameObject go, Component c)
        {
            c._gameObject = go;
            go._components.Add(c);
            s_components.Add(c);
            if (s_built != null) s_built.Add(c);
            else if (go.activeInHierarchy) Activate(c);
        }

        internal static IEnumerable<Component> FindComponents(Type type, bool includeInactive)
            => s_components.Where(c => !c._destroyed && type.IsInstanceOfType(c)
                && (includeInactive || c.gameObject.activeInHierarchy)).ToList();

        private static void Activate(Component c)
        {
            if (c._destroyed || !c.gameObject.activeInHierarchy) return;
            if (!c._awoken)
            {
                c._awoken = true;
                Call(c, "Awake");
            }
            if (c is Behaviour b && b._enabled && !c._live && !c._destroyed && c.gameObject.activeInHierarchy)
            {
                c._live = true;
                if (c is AudioSource source && source.playOnAwake && source.clip != null) source.Play();
                Call(c, "OnEnable");
            }
        }

        private static void Deactivate(Component c)
        {
            if (c is MonoBehaviour mb) StopCoroutines(mb);
            if (!c._live) return;
            c._live = false;
            Call(c, "OnDisable");
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go._activeSelf == value) return;
            bool was = go.activeInHierarchy;
            go._activeSelf = value;
            if (s_built != null || was == go.activeInHierarchy) return;
            foreach (Component c in Hierarchy(go).SelectMany(g => g._components).ToList())
            {
                if (value) Activate(c);
                else Deactivate(c);
            }
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (b._enabled == value) return;
            b._enabled = value;
            if (s_built != null || !b._awoken) return;
            if (value) Activate(b);
            else if (b._live)
            {
                b._live = false;
                Call(b, "OnDisable");
            }
        }

        private static IEnumerable<GameObject> Hierarchy(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform._children.ToList())
                foreach (GameObject g in Hierarchy(child.gameObject))
                    yield return g;
        }

        private static void Broadcast(string message)
        {
            foreach (Component c in s_components.ToList())
            {
                if (c._live && c._started && !c._destroyed)
                    Call(c, message);
            }
        }

        /// <summary>Sends a message to every enabled MonoBehaviour of an active object.</summary>
        internal static void SendMessage(GameObject go, string message, object arg)
        {
            foreach (Component c in go._components.ToList())
            {
                if (c is Behaviour b && b.isActiveAndEnabled && !c._destroyed)
                    Call(c, message, arg);
            }
        }

        private static void Call(Component c, string message, params object[] args)
        {
            if (!(c is MonoBehaviour)) return;
            MethodInfo method = FindMethod(c.GetType(), message);
            if (method == null) return;
            try
            {
                method.Invoke(c, method.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        private static MethodInfo FindMethod(Type type, string name)
        {
            if (s_methods.TryGetValue((type, name), out MethodInfo found)) return found;
            const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                found = t.GetMethods(flags).Where(m => m.Name == name && m.GetParameters().Length <= 1)
                    .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
            s_methods[(type, name)] = found;
            return found;
        }

        // ── Destroy, Instantiate ────────────────────────────────────────────

        internal static void QueueDestroy(Object target, float t)
        {
            if (target is null || target._destroyed) return;
            s_destroys.Add((target, s_time + t));
        }

        private static void DestroyNow(Object target)
        {
            if (target is null || target._destroyed) return;
            if (target is GameObject go)
            {
                List<GameObject> all = Hierarchy(go).ToList();
                List<Component> components = all.SelectMany(g => g._components).ToList();
                foreach (Component c in components) Deactivate(c);
                foreach (Component c in components)
                {
                    if (c._awoken) Call(c, "OnDestroy");
                    c._destroyed = true;
                    s_components.Remove(c);
                }
                foreach (GameObject g in all)
                {
                    g._destroyed = true;
                    s_objects.Remove(g);
                }
                go.transform.parent?._children.Remove(go.transform);
            }
            else if (target is Component c && !(c is Transform))
            {
                Deactivate(c);
                if (c._awoken) Call(c, "OnDestroy");
                c._destroyed = true;
                s_components.Remove(c);
                c.gameObject._components.Remove(c);
            }
            else if (!(target is Component))
            {
                target._destroyed = true;
            }
        }

        internal static GameObject CloneHierarchy(GameObject source, Transform parent)
        {
            List<Component> outer = s_built;
            s_built = new List<Component>();
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component from, Component to)>();
            GameObject copy = CloneObject(source, map, pairs);
            copy.name = source.name + "(Clone)";
            if (parent is null) copy.transform.localPosition = source.transform.position;
            else copy.transform.SetParent(parent, false);
            foreach (var (from, to) in pairs)
                CopyFields(from, to, map);
            List<Component> built = s_built;
            s_built = outer;
            if (outer != null) outer.AddRange(built);
            else foreach (Component c in built) Activate(c);
            return copy;
        }

        private static GameObject CloneObject(GameObject source, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            Type[] transformType = source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes;
            var go = new GameObject(source.name, transformType) { tag = source.tag, layer = source.layer };
            go._activeSelf = source._activeSelf;
            map[source] = go;
            map[source.transform] = go.transform;
            // Rotation is not carried over to the clone here, while Unity's Instantiate keeps the
            // source's rotation.
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localScale = source.transform.localScale;
            foreach (Component c in source._components)
            {
                if (c is Transform) continue;
                Component clone = go.AddComponent(c.GetType());
                map[c] = clone;
                pairs.Add((c, clone));
            }
            foreach (Transform child in source.transform._children.ToList())
                CloneObject(child.gameObject, map, pairs).transform.SetParent(go.transform, false);
            return go;
        }

        // Unity copies a component's serialized fields: public or [SerializeField] ones, and in
        // the stand-in's own components every field of theirs. References into the copied
        // hierarchy point at the copies.
        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            bool standIn = from.GetType().Assembly == typeof(Object).Assembly;
            const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(flags))
                {
                    bool serialized = (field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute));
                    if (!standIn && !serialized) continue;
                    if (TryCopyValue(field.GetValue(from), map, standIn, out object value))
                        field.SetValue(to, value);
                }
            }
        }

        private static bool TryCopyValue(object value, Dictionary<Object, Object> map, bool standIn, out object copy)
        {
            copy = value;
            if (value == null || value is string || value.GetType().IsValueType) return true;
            if (value is Object o)
            {
                copy = map.TryGetValue(o, out Object mapped) ? mapped : o;
                return true;
            }
            if (value is Array array)
            {
                Array result = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    if (TryCopyValue(array.GetValue(i), map, standIn, out object item)) result.SetValue(item, i);
                copy = result;
                return true;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var result = (IList)Activator.CreateInstance(value.GetType());
                foreach (object element in list)
                    result.Add(TryCopyValue(element, map, standIn, out object item) ? item : null);
                copy = result;
                return true;
            }
            // Unity does not serialize dictionaries, so its clone keeps the field's initial value;
            // here a public or [SerializeField] dictionary is copied into a new one whose keys and
            // values are the same objects.
            if (value is IDictionary dictionary)
            {
                var result = (IDictionary)Activator.CreateInstance(value.GetType());
                foreach (DictionaryEntry entry in dictionary) result[entry.Key] = entry.Value;
                copy = result;
                return true;
            }
            return standIn;
        }

        // ── coroutines and Invoke ───────────────────────────────────────────

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            s_coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co)
        {
            if (co == null) return;
            co._done = true;
            s_coroutines.Remove(co);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_coroutines.Where(co => co._owner == (object)owner).ToList())
                StopCoroutine(co);
        }

        private static void Step(Coroutine co)
        {
            while (!co._done)
            {
                IEnumerator top = co._stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    StopCoroutine(co);
                    return;
                }
                if (co._done) return;
                if (!moved)
                {
                    co._stack.Pop();
                    if (co._stack.Count == 0) StopCoroutine(co);
                    continue;
                }
                int frame = Time.frameCount;
                switch (top.Current)
                {
                    case IEnumerator nested:
                        co._stack.Push(nested);
                        continue;
                    case WaitForSeconds wait:
                        double at = s_time + wait._seconds;
                        co._ready = () => Time.frameCount > frame && s_time + Epsilon >= at;
                        return;
                    case WaitForSecondsRealtime wait:
                        double realAt = s_unscaledTime + wait._seconds;
                        co._ready = () => Time.frameCount > frame && s_unscaledTime + Epsilon >= realAt;
                        return;
                    case WaitUntil wait:
                        co._ready = () => Time.frameCount > frame && wait._predicate();
                        return;
                    case Coroutine other:
                        co._ready = () => other._done;
                        return;
                    default:
                        // Any other yielded value, yield return null included, waits for the next
                        // frame's coroutine pass after Update; Unity resumes a WaitForFixedUpdate
                        // after the physics step and a WaitForEndOfFrame at the end of the same
                        // frame.
                        co._ready = () => Time.frameCount > frame;
                        return;
                }
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time)
            => s_invokes.Add((owner, method, s_time + time));

        // ── scenes ──────────────────────────────────────────────────────────

        internal static void QueueLoad(string name)
        {
            int index = s_scenes.FindIndex(s => s.name == name);
            if (index < 0)
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings.");
            else
                s_pendingLoad = index;
        }

        internal static void QueueLoad(int index)
        {
            if (index < 0 || index >= s_scenes.Count)
                Debug.LogError($"Cannot load scene: Invalid scene index {index}.");
            else
                s_pendingLoad = index;
        }

        private static void LoadNow(int index)
        {
            s_pendingLoad = -1;
            foreach (GameObject go in s_objects.Where(g => g.transform.parent is null && !g._dontDestroyOnLoad).ToList())
                DestroyNow(go);
            s_destroys.RemoveAll(entry => entry.target._destroyed);
            ActiveScene = new Scene(s_scenes[index].name, index);

            s_built = new List<Component>();
            List<Component> built;
            try
            {
                s_scenes[index].build();
            }
            finally
            {
                built = s_built;
                s_built = null;
            }
            foreach (Component c in built) Activate(c);
            SceneManager.RaiseSceneLoaded(ActiveScene);
        }
    }
}
