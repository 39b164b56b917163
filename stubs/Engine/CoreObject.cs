// Stand-in for Unity's UnityEngine.Object (destroyed-equals-null, Destroy, Instantiate, Find), written for this game's scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        string nm = "";
        internal bool IsDestroyed, dying;

        public virtual string name { get => nm; set => nm = value; }
        public int GetInstanceID() => id;
        public override string ToString() => IsDestroyed ? "null" : $"{name} ({GetType().FullName})";

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.IsDestroyed, bn = b is null || b.IsDestroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.IsDestroyed;

        // Destroy happens at the end of the frame (or once t seconds have passed).
        static readonly List<(Object o, float due)> doomed = new List<(Object, float)>();
        public static void Destroy(Object obj, float t = 0f) { if (!(obj is null)) doomed.Add((obj, Time.time + t)); }
        public static void DestroyImmediate(Object obj) => DestroyNow(obj);

        internal static void ProcessDestroys(bool all = false)
        {
            var now = doomed.ToArray();
            doomed.Clear();
            foreach (var (o, due) in now)
                if (all || due <= Time.time) DestroyNow(o); else doomed.Add((o, due));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.IsDestroyed || obj.dying) return;
            obj.dying = true;
            if (obj is GameObject g)
            {
                var gos = new List<GameObject>();
                Collect(g, gos);
                foreach (var x in gos) x.dying = true;
                foreach (var x in gos) foreach (var b in x.Behaviours()) World.Disable(b);
                foreach (var x in gos) foreach (var b in x.Behaviours()) World.Kill(b);
                var tr = g.transform;
                if (tr.parentRaw != null) tr.parentRaw.children.Remove(tr); else g.sceneData?.roots.Remove(g);
                foreach (var x in gos)
                {
                    foreach (var c in x.comps) { c.OnDestroyedInternal(); c.IsDestroyed = true; }
                    x.IsDestroyed = true;
                }
            }
            else if (obj is Component c)
            {
                if (c is Transform) { Debug.LogError("Destroying the transform component is not allowed."); obj.dying = false; return; }
                if (c is MonoBehaviour b) { World.Disable(b); World.Kill(b); }
                c.OnDestroyedInternal();
                c.gameObject?.comps.Remove(c);
                c.IsDestroyed = true;
            }
            else obj.IsDestroyed = true;
        }

        static void Collect(GameObject g, List<GameObject> into)
        {
            into.Add(g);
            foreach (var t in g.transform.children) Collect(t.gameObject, into);
        }

        internal static void ClearDestroyQueue() => doomed.Clear();

        public static void DontDestroyOnLoad(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.gameObject;
            if (g is null) return;
            while (g.transform.parentRaw != null) g = g.transform.parentRaw.gameObject;
            g.sceneData?.roots.Remove(g);
            g.sceneData = SceneManager.ddol;
            SceneManager.ddol.roots.Add(g);
        }

        // Finding: active objects of loaded scenes (and the DontDestroyOnLoad scene).
        public static T FindObjectOfType<T>() where T : Object
        {
            // Only GameObjects of loaded scenes and their components are searched here. Unity's
            // FindObjectOfType also returns other loaded Objects of the type, such as
            // ScriptableObject instances.
            foreach (var g in GameObject.AllActive())
            {
                if (g is T tg) return tg;
                foreach (var c in g.comps) if (c is T t) return t;
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var r = new List<T>();
            foreach (var g in GameObject.AllActive())
            {
                if (g is T tg) r.Add(tg);
                foreach (var c in g.comps) if (c is T t) r.Add(t);
            }
            return r.ToArray();
        }

        // Instantiate: clone the hierarchy, copy serialized fields, remap references into the clone.
        public static T Instantiate<T>(T original) where T : Object => Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent);

        static T Clone<T>(T original, Transform parent) where T : Object
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var src = original as GameObject ?? (original as Component)?.gameObject;
            if (src is null)
            {
                var o = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = o;
                CopyFields(original, o, map, 0);
                o.name = original.name + "(Clone)";
                return (T)o;
            }
            var root = CloneGo(src, map);
            foreach (var kv in map)
                if (kv.Key is Component from && kv.Value is Component to)
                {
                    CopyFields(from, to, map, 0);
                    to.CopyFrom(from);
                }
            root.name = src.name + "(Clone)";
            var rt = root.transform;
            if (parent is null)
            {
                rt.lp = src.transform.position;
                rt.lr = src.transform.rotation;
                root.sceneData = SceneManager.CreationScene();
                root.sceneData?.roots.Add(root);
            }
            else { rt.parentRaw = parent; parent.children.Add(rt); }
            bool hold = SceneManager.Holding;
            foreach (var v in map.Values) if (v is GameObject g) { g.held = hold; if (hold) SceneManager.built.Add(g); }
            foreach (var v in map.Values) if (v is Component c) c.OnAddedInternal();
            if (!hold) World.RefreshTree(root);
            return (T)map[original];
        }

        static GameObject CloneGo(GameObject src, Dictionary<object, object> map)
        {
            var g = new GameObject(src.name, true) { activeSelfRaw = src.activeSelfRaw, layer = src.layer, tag = src.tag };
            var st = src.transform;
            if (st.GetType() != typeof(Transform)) g.SwapTransform((Transform)Activator.CreateInstance(st.GetType(), true));
            var gt = g.transform;
            gt.lp = st.lp; gt.lr = st.lr; gt.ls = st.ls;
            map[src] = g;
            map[st] = gt;
            foreach (var c in src.comps)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = g;
                if (c is Behaviour b) ((Behaviour)n).en = b.en;
                g.comps.Add(n);
                map[c] = n;
            }
            foreach (var ch in st.children)
            {
                var cg = CloneGo(ch.gameObject, map);
                cg.transform.parentRaw = gt;
                gt.children.Add(cg.transform);
            }
            return g;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
        {
            for (var t = from.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                    if (CopyValue(f.GetValue(from), map, depth, out var v)) f.SetValue(to, v);
                }
        }

        static bool CopyValue(object v, Dictionary<object, object> map, int depth, out object r)
        {
            r = v;
            if (v is null || v is string) return true;
            if (v is Object o) { if (map.TryGetValue(o, out var m)) r = m; return true; }
            var t = v.GetType();
            if (t.IsValueType) return true;
            if (depth > 8) return false;
            if (v is Array a)
            {
                var n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { if (!CopyValue(a.GetValue(i), map, depth + 1, out var e)) return false; n.SetValue(e, i); }
                r = n;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) { if (!CopyValue(x, map, depth + 1, out var e)) return false; n.Add(e); }
                r = n;
                return true;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System"))
            {
                var n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                    ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(v, n, map, depth + 1);
                r = n;
                return true;
            }
            return false;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        /// <summary>
        /// The instance is only constructed here. Unity's CreateInstance also calls the
        /// ScriptableObject's Awake and OnEnable.
        /// </summary>
        public static ScriptableObject CreateInstance(Type t) => (ScriptableObject)Activator.CreateInstance(t, true);
    }
}
