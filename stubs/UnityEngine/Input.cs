// Stand-in for Unity's keyboard input: the old Input class (KeyCode) and the Input System's
// Keyboard, InputAction and InputActionMap with "<Keyboard>/..." bindings and 2DVector
// composites. Keys are pressed and released through the host.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    public enum KeyCode
    {
        None, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Space, Escape, Return, UpArrow, DownArrow, LeftArrow, RightArrow
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Keyboard.current[ToKey(key)].wasPressedThisFrame;

        private static Key ToKey(KeyCode key)
            => key == KeyCode.Return ? Key.Enter : Enum.TryParse(key.ToString(), out Key k) ? k : Key.None;
    }
}

namespace UnityEngine.InputSystem
{
    public enum Key
    {
        None, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Space, Escape, Enter, UpArrow, DownArrow, LeftArrow, RightArrow
    }

    public enum InputActionType { Value, Button }

    public class KeyControl
    {
        private readonly Key _key;

        internal KeyControl(Key key) { _key = key; }

        public bool isPressed => Keyboard.s_held.Contains(_key);
        public bool wasPressedThisFrame => Keyboard.s_pressed.Contains(_key);
    }

    public class Keyboard
    {
        internal static readonly HashSet<Key> s_held = new HashSet<Key>();
        internal static readonly HashSet<Key> s_pressed = new HashSet<Key>();
        private static readonly List<(Key key, bool down)> s_queued = new List<(Key, bool)>();

        public static Keyboard current { get; } = new Keyboard();

        public KeyControl this[Key key] => new KeyControl(key);

        internal static void Queue(Key key, bool down) => s_queued.Add((key, down));

        internal static void BeginFrame()
        {
            s_pressed.Clear();
            foreach (var (key, down) in s_queued)
            {
                // A release and a new press queued for the same frame still count as a press.
                if (down && s_held.Add(key)) s_pressed.Add(key);
                else if (!down) s_held.Remove(key);
            }
            s_queued.Clear();
        }

        internal static void Reset()
        {
            s_held.Clear();
            s_pressed.Clear();
            s_queued.Clear();
        }

        // "<Keyboard>/leftArrow" -> Key.LeftArrow
        internal static Key Parse(string path)
            => Enum.TryParse(path.Substring(path.LastIndexOf('/') + 1), true, out Key key) ? key : Key.None;
    }

    public class InputAction
    {
        private readonly List<Key> _keys = new List<Key>();
        private readonly List<(string part, Key key)> _parts = new List<(string, Key)>();

        /// <summary>
        /// The name and type are dropped, so an action has no name to look up and reads the same
        /// whether it is a Value or a Button.
        /// </summary>
        public InputAction(string name = null, InputActionType type = InputActionType.Value, string binding = null)
        {
            if (binding != null) AddBinding(binding);
        }

        public bool enabled { get; private set; }

        public void Enable() => enabled = true;
        public void Disable() => enabled = false;

        public InputAction AddBinding(string path)
        {
            _keys.Add(Keyboard.Parse(path));
            return this;
        }

        /// <summary>
        /// The composite name is ignored: any composite is read as right minus left and up minus
        /// down, and the parts of several composites on one action act as one.
        /// </summary>
        public CompositeSyntax AddCompositeBinding(string composite) => new CompositeSyntax(this);

        public bool IsPressed() => enabled && AllKeys().Any(k => Keyboard.current[k].isPressed);

        public bool WasPressedThisFrame() => enabled && AllKeys().Any(k => Keyboard.current[k].wasPressedThisFrame);

        public TValue ReadValue<TValue>() where TValue : struct
        {
            object value = typeof(TValue) == typeof(Vector2) ? (object)ReadVector2() : IsPressed() ? 1f : 0f;
            return (TValue)value;
        }

        private Vector2 ReadVector2()
        {
            if (!enabled) return Vector2.zero;
            float Part(string part) => _parts.Any(p => p.part == part && Keyboard.current[p.key].isPressed) ? 1f : 0f;
            return new Vector2(Part("right") - Part("left"), Part("up") - Part("down"));
        }

        private IEnumerable<Key> AllKeys() => _keys.Concat(_parts.Select(p => p.key));

        public struct CompositeSyntax
        {
            private readonly InputAction _action;

            internal CompositeSyntax(InputAction action) { _action = action; }

            public CompositeSyntax With(string name, string binding)
            {
                _action._parts.Add((name.ToLowerInvariant(), Keyboard.Parse(binding)));
                return this;
            }
        }
    }

    public class InputActionMap
    {
        private readonly List<InputAction> _actions = new List<InputAction>();

        /// <summary>
        /// The map's name is discarded as well.
        /// </summary>
        public InputActionMap(string name = null) { }

        public bool enabled { get; private set; }

        public InputAction AddAction(string name, InputActionType type = InputActionType.Value, string binding = null)
        {
            var action = new InputAction(name, type, binding);
            _actions.Add(action);
            if (enabled) action.Enable();
            return action;
        }

        public void Enable()
        {
            enabled = true;
            _actions.ForEach(a => a.Enable());
        }

        public void Disable()
        {
            enabled = false;
            _actions.ForEach(a => a.Disable());
        }
    }
}
