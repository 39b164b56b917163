// Stand-in for Unity's Transform (hierarchy, local and world position, rotation and scale), written for this game's scripts.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 lp = Vector3.zero, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;
        internal Transform parentRaw;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => parentRaw == null ? lp : parentRaw.TransformPoint(lp);
            set => lp = parentRaw == null ? value : parentRaw.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentRaw == null ? lr : parentRaw.rotation * lr;
            set => lr = parentRaw == null ? value : Quaternion.Inverse(parentRaw.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentRaw == null ? ls : Vector3.Scale(parentRaw.lossyScale, ls);

        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 p)
        {
            var q = lp + lr * Vector3.Scale(ls, p);
            return parentRaw == null ? q : parentRaw.TransformPoint(q);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var q = Quaternion.Inverse(lr) * ((parentRaw == null ? p : parentRaw.InverseTransformPoint(p)) - lp);
            return new Vector3(Div(q.x, ls.x), Div(q.y, ls.y), Div(q.z, ls.z));
        }
        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public void Rotate(Vector3 eulers) => lr = lr * Quaternion.Euler(eulers);

        public Transform parent { get => parentRaw; set => SetParent(value); }
        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            if (ReferenceEquals(p, parentRaw)) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            var scene = gameObject.SceneOf;
            if (parentRaw != null) parentRaw.children.Remove(this); else scene?.roots.Remove(gameObject);
            parentRaw = p;
            if (p != null) p.children.Add(this);
            else { gameObject.sceneData = scene; scene?.roots.Add(gameObject); }
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                var ps = p == null ? Vector3.one : p.lossyScale;
                ls = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            World.RefreshTree(gameObject);
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        List<Transform> Siblings()
        {
            if (parentRaw != null) return parentRaw.children;
            var l = new List<Transform>();
            foreach (var g in gameObject.SceneOf?.roots ?? new List<GameObject>()) l.Add(g.transform);
            return l;
        }
        public int GetSiblingIndex() => Siblings().IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            // A root object keeps its place here, while Unity's SetSiblingIndex also reorders root
            // objects within their scene.
            if (parentRaw == null) return;
            var l = parentRaw.children;
            l.Remove(this);
            l.Insert(System.Math.Clamp(index, 0, l.Count), this);
        }
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }
}
