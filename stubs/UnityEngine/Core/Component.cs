// Stand-in of the Unity engine written for this project: Component, Behaviour, MonoBehaviour, Transform, RectTransform.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.tr;
        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        internal bool en = true;
        public bool enabled { get => en; set => en = value; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform par;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 eulerAngles { get; set; }
        internal Transform() { }

        public Vector3 lossyScale => par == null ? localScale : Vector3.Scale(par.lossyScale, localScale);
        public Vector3 position
        {
            get => par == null ? localPosition : par.TransformPoint(localPosition);
            set => localPosition = par == null ? value : par.InverseTransformPoint(value);
        }
        /// <summary>
        /// Rotation plays no part in TransformPoint or position here, unlike Unity, which rotates
        /// the point by the transform's rotation before adding the position.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) => position + Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 d = p - position, s = lossyScale;
            return new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
        }

        public Transform parent { get => par; set => SetParent(value, true); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            bool was = go.activeInHierarchy;
            Vector3 wp = position;
            par?.children.Remove(this);
            par = p;
            p?.children.Add(this);
            if (worldPositionStays) position = wp;
            Engine.ActivityChanged(go, was);
        }

        // A direct child by name (the scripts pass no paths).
        public Transform Find(string name)
        {
            // A name containing slashes is compared whole here, whereas Unity's Find follows it as
            // a path down the hierarchy.
            foreach (var c in children) if (c.go.name == name) return c;
            return null;
        }

        internal void ReplaceWith(Transform n)
        {
            n.go = go; n.par = par; n.localPosition = localPosition; n.localScale = localScale; n.eulerAngles = eulerAngles;
            n.children.AddRange(children);
            foreach (var c in children) c.par = n;
            if (par != null) par.children[par.children.IndexOf(this)] = n;
            go.components[go.components.IndexOf(this)] = n;
            go.tr = n;
            destroyed = true;
        }
    }

    public class RectTransform : Transform
    {
        internal RectTransform() { }
    }
}
