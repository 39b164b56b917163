// Stand-in for Unity's UnityEngine.GameObject, written for this game's scripts.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal SceneData sceneData;     // meaningful on roots only; null for a prefab
        internal bool activeSelfRaw = true, held;
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag in this stub, and CompareTag only compares the strings.
        /// Unity throws when an undefined tag is assigned.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            sceneData = SceneManager.CreationScene();
            sceneData?.roots.Add(this);
            held = SceneManager.Holding;
            if (held) SceneManager.built.Add(this);
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool raw)
        {
            this.name = name;
            comps.Add(new Transform { go = this });
            held = true;
        }

        public Transform transform => (Transform)comps[0];
        public GameObject gameObject => this;
        public Scene scene => new Scene { d = SceneOf };
        internal SceneData SceneOf => transform.parentRaw == null ? sceneData : transform.parentRaw.gameObject.SceneOf;

        public bool activeSelf => activeSelfRaw;
        public bool activeInHierarchy => activeSelfRaw && !held && !dying &&
            (transform.parentRaw == null ? sceneData != null && sceneData.loaded : transform.parentRaw.gameObject.activeInHierarchy);
        // Active by the activeSelf chain alone (prefabs too), as GetComponentInChildren counts it.
        internal bool ActiveChain => activeSelfRaw && (transform.parentRaw == null || transform.parentRaw.gameObject.ActiveChain);

        public void SetActive(bool value)
        {
            if (activeSelfRaw == value) return;
            activeSelfRaw = value;
            World.RefreshTree(this);
        }

        public bool CompareTag(string t) => tag == t;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type t)
        {
            foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
            var c = (Component)Activator.CreateInstance(t, true);
            c.go = this;
            if (c is Transform nt) { SwapTransform(nt); nt.OnAddedInternal(); return nt; }
            comps.Add(c);
            c.OnAddedInternal();
            if (c is MonoBehaviour b) World.Refresh(b);
            return c;
        }

        // A RectTransform (or other Transform subtype) takes the place of the plain Transform.
        internal void SwapTransform(Transform n)
        {
            var o = transform;
            n.go = this;
            n.lp = o.lp; n.lr = o.lr; n.ls = o.ls;
            n.parentRaw = o.parentRaw;
            n.children.AddRange(o.children);
            foreach (var ch in n.children) ch.parentRaw = n;
            if (o.parentRaw != null) o.parentRaw.children[o.parentRaw.children.IndexOf(o)] = n;
            comps[0] = n;
            o.IsDestroyed = true;
        }

        public T GetComponent<T>() { foreach (var c in comps) if (c is T t) return t; return default; }
        public Component GetComponent(Type type) { foreach (var c in comps) if (type.IsInstanceOfType(c)) return c; return null; }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() { var r = new List<T>(); foreach (var c in comps) if (c is T t) r.Add(t); return r.ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var r = new List<T>();
            Gather(this, includeInactive, r, true);
            return r.Count > 0 ? r[0] : default;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var r = new List<T>();
            Gather(this, includeInactive, r, false);
            return r.ToArray();
        }
        static bool Gather<T>(GameObject g, bool inactive, List<T> into, bool first)
        {
            if (!inactive && !g.ActiveChain) return false;
            foreach (var c in g.comps) if (c is T t) { into.Add(t); if (first) return true; }
            foreach (var ch in g.transform.children) if (Gather(ch.gameObject, inactive, into, first)) return true;
            return false;
        }
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var t = transform; t != null; t = t.parentRaw)
                if (includeInactive || t.gameObject.ActiveChain) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default;
        }

        /// <summary>
        /// Only an exact name match is found in this stub, searched depth-first over active
        /// objects. Unity also accepts a path such as "Parent/Child" and follows it down the
        /// hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (var g in AllActive()) if (g.name == name) return g;
            return null;
        }

        // Calls a message (private too, most derived type) on the MonoBehaviours of this object; used by physics and the Animator.
        internal void SendToBehaviours(string message, params object[] args)
        {
            if (IsDestroyed || !activeInHierarchy) return;
            foreach (var b in Behaviours()) if (b.awoken && !b.IsDestroyed) World.Call(b, message, args);
        }

        internal MonoBehaviour[] Behaviours()
        {
            var r = new List<MonoBehaviour>();
            foreach (var c in comps) if (c is MonoBehaviour b) r.Add(b);
            return r.ToArray();
        }

        internal static IEnumerable<GameObject> AllActive()
        {
            var scenes = new List<SceneData>(SceneManager.loaded) { SceneManager.ddol };
            foreach (var s in scenes)
                foreach (var r in s.roots.ToArray())
                    foreach (var g in Walk(r)) yield return g;
        }
        static IEnumerable<GameObject> Walk(GameObject g)
        {
            if (!g.activeInHierarchy) yield break;
            yield return g;
            foreach (var ch in g.transform.children.ToArray())
                foreach (var x in Walk(ch.gameObject)) yield return x;
        }
    }
}
