// Stand-in for Unity's Transform and RectTransform: a parent/child tree with position and scale,
// and no rotation.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        private Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get => _parent is null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent is null ? value : _parent.InverseTransformPoint(value);
        }

        public Vector3 lossyScale => _parent is null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

        public Transform parent => _parent;

        public Transform root => _parent is null ? this : _parent.root;
        public int childCount => _children.Count;

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 world = position;
            Vector3 scale = lossyScale;
            _parent?._children.Remove(this);
            _parent = parent;
            _parent?._children.Add(this);
            if (!worldPositionStays) return;
            position = world;
            localScale = _parent is null ? scale : Divide(scale, _parent.lossyScale);
        }

        /// <summary>
        /// Only direct children are searched, by exact name, and destroyed ones are skipped.
        /// Unity's Transform.Find also accepts a path such as a/b to reach nested children.
        /// </summary>
        public Transform Find(string n)
        {
            foreach (Transform child in _children)
                if (!child._destroyed && child.name == n) return child;
            return null;
        }

        public void Translate(Vector3 translation) => position += translation;

        public Vector3 TransformPoint(Vector3 point) => position + Vector3.Scale(lossyScale, point);

        public Vector3 InverseTransformPoint(Vector3 point) => Divide(point - position, lossyScale);

        private static Vector3 Divide(Vector3 a, Vector3 b)
            => new Vector3(b.x != 0f ? a.x / b.x : 0f, b.y != 0f ? a.y / b.y : 0f, b.z != 0f ? a.z / b.z : 0f);
    }

    public class RectTransform : Transform
    {
        public Vector2 offsetMax { get; set; }
    }
}
