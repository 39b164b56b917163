// Stand-in for Unity's coroutines, yield instructions, AsyncOperation and Invoke timers, written for this game's scripts.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float until;
        internal int waitFrame, waitStep;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float end;
        public WaitForSecondsRealtime(float time) { end = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < end;
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> p;
        public WaitUntil(Func<bool> predicate) { p = predicate; }
        public override bool keepWaiting => !p();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> p;
        public WaitWhile(Func<bool> predicate) { p = predicate; }
        public override bool keepWaiting => p();
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        Action<AsyncOperation> handlers;
        public virtual bool isDone => done;
        /// <summary>
        /// Until the operation is done, progress in this stub is a fixed value: 0 if scene
        /// activation is allowed and 0.9 if it is held back. Unity instead reports progress as the
        /// load runs, and with activation held it climbs to 0.9 and stops there.
        /// </summary>
        public virtual float progress => isDone ? 1f : allowSceneActivation ? 0f : 0.9f;
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else handlers += value; }
            remove { handlers -= value; }
        }
        // Marks the operation done and raises completed (for subclasses whose work ends elsewhere).
        protected internal void Finish()
        {
            done = true;
            var h = handlers;
            handlers = null;
            h?.Invoke(this);
        }
    }

    internal static class Coroutines
    {
        enum Phase { Fixed, Update, End }
        static readonly List<Coroutine> all = new List<Coroutine>();
        internal static int fixedSteps;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator e)
        {
            var c = new Coroutine { owner = owner, root = e };
            c.stack.Push(e);
            owner.routines.Add(c);
            all.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(Coroutine c)
        {
            c.done = true;
            c.owner.routines.Remove(c);
        }

        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex, c.owner); Stop(c); return; }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Stop(c); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                if (y is Coroutine k && k.done) continue;
                c.wait = y;
                c.waitFrame = Time.frameCount;
                c.waitStep = fixedSteps;
                if (y is WaitForSeconds w) c.until = Time.time + w.seconds;
                return;
            }
        }

        static bool Ready(Coroutine c, Phase p)
        {
            switch (c.wait)
            {
                case WaitForEndOfFrame _: return p == Phase.End;
                case WaitForFixedUpdate _: return p == Phase.Fixed && fixedSteps > c.waitStep;
            }
            if (p != Phase.Update || Time.frameCount <= c.waitFrame) return false;
            switch (c.wait)
            {
                case WaitForSeconds _: return Time.time >= c.until;
                case Coroutine k: return k.done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        static void Resume(Phase p)
        {
            foreach (var c in all.ToArray())
            {
                if (c.done) continue;
                if (c.owner.IsDestroyed) { Stop(c); continue; }
                if (Ready(c, p)) { c.wait = null; Step(c); }
            }
            all.RemoveAll(c => c.done);
        }
        internal static void ResumeFixed() { fixedSteps++; Resume(Phase.Fixed); }
        internal static void ResumeUpdate() => Resume(Phase.Update);
        internal static void ResumeEndOfFrame() => Resume(Phase.End);

        // Invoke and InvokeRepeating by method name, on scaled time.
        class Inv { public MonoBehaviour b; public string m; public float due, rate; public bool dead; }
        static readonly List<Inv> invokes = new List<Inv>();

        internal static void AddInvoke(MonoBehaviour b, string m, float delay, float rate) =>
            invokes.Add(new Inv { b = b, m = m, due = Time.time + delay, rate = rate });
        internal static void CancelInvoke(MonoBehaviour b, string m)
        {
            foreach (var i in invokes) if (i.b == b && (m == null || i.m == m)) i.dead = true;
        }
        internal static bool IsInvoking(MonoBehaviour b, string m) => invokes.Exists(i => !i.dead && i.b == b && i.m == m);

        internal static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (i.dead || Time.time < i.due) continue;
                if (i.b.IsDestroyed) { i.dead = true; continue; }
                if (i.rate > 0f) i.due += i.rate; else i.dead = true;
                if (World.Find(i.b.GetType(), i.m, 0) == null) Debug.LogError($"Trying to Invoke method: {i.b.GetType().Name}.{i.m} couldn't be called.");
                else World.Call(i.b, i.m);
            }
            invokes.RemoveAll(i => i.dead);
        }

        internal static void Clear()
        {
            foreach (var c in all) c.done = true;
            all.Clear();
            invokes.Clear();
            fixedSteps = 0;
        }
    }
}
