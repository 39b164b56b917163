// Stand-in for Unity's player loop, Time and main-thread SynchronizationContext (the host drives it), written for this game's scripts.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// realtimeSinceStartup here moves only when Frame adds its frame length, so it stays fixed
        /// for the whole frame. Unity reads a real clock every time it is asked.
        /// </summary>
        public static float realtimeSinceStartup { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    public static class Loop
    {
        public static event Action<float> PhysicsStep;
        public static event Action<float> LateStep;
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static LoopContext context = new LoopContext();
        static int loopThread = -1;
        static float fixedAcc;
        internal static bool InFrame;
        public static bool HasQuit { get; private set; }

        // Thread-safe: runs the action on the loop thread during the next frame.
        public static void Post(Action action) => posted.Enqueue(action);

        internal static bool OnLoopThread => loopThread == -1 || loopThread == Environment.CurrentManagedThreadId;

        // Runs host code as if on the loop thread (its SynchronizationContext installed).
        internal static void Run(Action a)
        {
            var prev = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            loopThread = Environment.CurrentManagedThreadId;
            try { a(); } finally { SynchronizationContext.SetSynchronizationContext(prev); }
        }

        // One frame of the given length.
        public static void Frame(float seconds) => Run(() =>
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = seconds;
            Time.realtimeSinceStartup += seconds;
            // The frame length is scaled as given, with no cap. Unity limits deltaTime by
            // Time.maximumDeltaTime, and this stub applies a similar cap only in RunRealtime. For
            // example, Frame(1f) runs 50 fixed steps at the default 0.02 step.
            float dt = seconds * Time.timeScale;
            Time.time += dt;
            Time.deltaTime = dt;
            InFrame = true;
            try
            {
                Input.Sync();
                SceneManager.RunPending();
                World.RunStarts();
                fixedAcc += dt;
                float ft = Time.fixedDeltaTime;
                while (ft > 0f && fixedAcc >= ft * 0.999f)
                {
                    fixedAcc -= ft;
                    // During the fixed steps only deltaTime is switched to the fixed step, and
                    // Time.time keeps the frame's value. In Unity, Time.time read inside
                    // FixedUpdate gives Time.fixedTime.
                    Time.deltaTime = ft;
                    World.Broadcast("FixedUpdate");
                    Safe(PhysicsStep, ft);
                    Coroutines.ResumeFixed();
                }
                Time.deltaTime = dt;
                World.RunStarts();
                World.Broadcast("Update");
                Coroutines.ResumeUpdate();
                Coroutines.RunInvokes();
                for (int n = posted.Count; n > 0 && posted.TryDequeue(out var a); n--) Guard(a);
                Safe(LateStep, dt);
                World.Broadcast("LateUpdate");
                Coroutines.ResumeEndOfFrame();
                Object.ProcessDestroys();
            }
            finally { InFrame = false; }
        });

        internal static void Guard(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        static void Safe(Action<float> hooks, float dt)
        {
            if (hooks == null) return;
            foreach (Action<float> h in hooks.GetInvocationList())
                try { h(dt); } catch (Exception e) { Debug.LogException(e); }
        }

        // Frames in real time until Application.Quit(); then everything is destroyed, as when a player exits.
        public static void RunRealtime()
        {
            var sw = Stopwatch.StartNew();
            double last = 0;
            while (!HasQuit)
            {
                double step = 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
                double now = sw.Elapsed.TotalSeconds;
                if (now < last + step) Thread.Sleep(TimeSpan.FromSeconds(last + step - now));
                now = sw.Elapsed.TotalSeconds;
                Frame((float)Math.Min(now - last, 1.0 / 3));
                last = now;
            }
            Run(Teardown);
        }

        internal static void RequestQuit()
        {
            if (HasQuit) return;
            HasQuit = true;
            Guard(Application.RaiseQuitting);
        }

        static void Teardown()
        {
            SceneManager.UnloadAll();
            Object.ProcessDestroys(true);
        }

        // For tests: destroys all scenes and objects, clears queues and time.
        public static void Reset()
        {
            Run(Teardown);
            Object.ClearDestroyQueue();
            Coroutines.Clear();
            World.Clear();
            while (posted.TryDequeue(out _)) { }
            Time.time = Time.deltaTime = Time.unscaledDeltaTime = Time.realtimeSinceStartup = 0f;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.02f;
            fixedAcc = 0f;
            HasQuit = false;
            context = new LoopContext(); // an earlier session's async continuations are dropped, as when play mode stops
        }

        sealed class LoopContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) { if (this == context) posted.Enqueue(() => d(state)); }
            public override void Send(SendOrPostCallback d, object state)
            {
                if (OnLoopThread) { d(state); return; }
                using var done = new ManualResetEventSlim();
                posted.Enqueue(() => { try { d(state); } finally { done.Set(); } });
                done.Wait();
            }
            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
