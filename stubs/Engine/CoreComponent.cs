// Stand-in for Unity's Component, Behaviour and MonoBehaviour with their messages, written for this game's scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public override string name { get => go?.name; set => go.name = value; }
        public string tag { get => go.tag; set => go.tag = value; }
        /// <summary>
        /// Compares the strings only; Unity also reports a tag that is not defined in the project
        /// as an error.
        /// </summary>
        public bool CompareTag(string t) => go.tag == t;

        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => go.TryGetComponent(out component);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => go.GetComponentInParent<T>(includeInactive);

        // Hooks for the other stand-in parts.
        internal virtual void OnAddedInternal() { }
        internal virtual void OnDestroyedInternal() { }
        internal virtual void CopyFrom(Component src) { }
    }

    public class Behaviour : Component
    {
        internal bool en = true;
        public bool enabled
        {
            get => en;
            set { if (en == value) return; en = value; if (this is MonoBehaviour b) World.Refresh(b); }
        }
        public bool isActiveAndEnabled => en && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, live, started, startQueued;
        internal readonly List<Coroutine> routines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (go == null || !go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) Coroutines.Stop(routine); }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in routines.ToArray()) if (c.root == routine) Coroutines.Stop(c);
        }
        public void StopAllCoroutines() { foreach (var c in routines.ToArray()) Coroutines.Stop(c); }

        public void Invoke(string methodName, float time) => Coroutines.AddInvoke(this, methodName, time, 0f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Coroutines.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => Coroutines.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => Coroutines.CancelInvoke(this, methodName);
        public bool IsInvoking(string methodName) => Coroutines.IsInvoking(this, methodName);
    }

    // Sends the messages by name, tracks which behaviours are enabled, and runs Start before the first Update.
    internal static class World
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly List<MonoBehaviour> liveList = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();

        internal static MethodInfo Find(Type type, string name, int argc)
        {
            if (cache.TryGetValue((type, name, argc), out var m)) return m;
            for (var t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo none = null;
                foreach (var x in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (x.Name != name) continue;
                    int n = x.GetParameters().Length;
                    if (n == argc) { m = x; break; }
                    if (n == 0) none = x;
                }
                m ??= none;
            }
            return cache[(type, name, argc)] = m;
        }

        internal static object Call(MonoBehaviour b, string name, object[] args = null)
        {
            var m = Find(b.GetType(), name, args?.Length ?? 0);
            if (m == null) return null;
            try { return m.Invoke(b, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, b); }
            catch (Exception e) { Debug.LogException(e, b); }
            return null;
        }

        // Brings a behaviour's Awake/OnEnable/OnDisable state in line with its object and enabled flag.
        internal static void Refresh(MonoBehaviour b)
        {
            if (b.IsDestroyed || b.dying || b.go == null) return;
            bool act = b.go.activeInHierarchy;
            if (act && !b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
                if (b.IsDestroyed || b.dying) return;
                act = b.go.activeInHierarchy;
            }
            bool on = act && b.en && b.awoken;
            if (on && !b.live)
            {
                b.live = true;
                liveList.Add(b);
                Call(b, "OnEnable");
                if (!b.started && !b.startQueued) { b.startQueued = true; pendingStart.Add(b); }
            }
            else if (!on && b.live) Disable(b);
            if (!b.go.activeInHierarchy) b.StopAllCoroutines();
        }

        internal static void RefreshTree(GameObject g)
        {
            foreach (var b in g.Behaviours()) Refresh(b);
            foreach (var ch in g.transform.children.ToArray()) RefreshTree(ch.gameObject);
        }

        internal static void Disable(MonoBehaviour b)
        {
            if (!b.live) return;
            b.live = false;
            liveList.Remove(b);
            Call(b, "OnDisable");
        }

        internal static void Kill(MonoBehaviour b)
        {
            b.dying = true;
            Disable(b);
            if (b.awoken) { b.awoken = false; Call(b, "OnDestroy"); }
            b.StopAllCoroutines();
            Coroutines.CancelInvoke(b, null);
        }

        internal static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                var now = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (var b in now)
                {
                    b.startQueued = false;
                    if (!b.live || b.started || b.IsDestroyed) continue;
                    b.started = true;
                    if (Call(b, "Start") is IEnumerator e && b.go.activeInHierarchy) Coroutines.Start(b, e);
                }
            }
        }

        internal static void Broadcast(string message)
        {
            foreach (var b in liveList.ToArray())
                if (b.live && b.started && !b.IsDestroyed && Find(b.GetType(), message, 0) != null) Call(b, message);
        }

        internal static void Clear() { liveList.Clear(); pendingStart.Clear(); }
    }
}
