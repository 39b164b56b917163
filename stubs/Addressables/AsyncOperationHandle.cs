// Stand-in for Unity's Addressables operation handles, locations and SceneInstance, written for this game's scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    // One running operation; it finishes in LateStep of a later frame.
    internal class Op
    {
        internal AsyncOperationStatus status;
        internal object result;
        internal float percent;
        internal bool done;
        readonly TaskCompletionSource<object> tcs = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
        internal Task<object> task => tcs.Task;

        internal void Finish(bool ok, object res)
        {
            status = ok ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
            result = ok ? res : null; percent = 1; done = true;
            tcs.TrySetResult(result);
        }

        static readonly List<(Func<bool> ready, Action then)> pending = new List<(Func<bool>, Action)>();
        static int lastFrame;

        // Loop.Reset sets frameCount back to 0: operations from before it are dropped.
        static void DropStale()
        {
            if (Time.frameCount < lastFrame) pending.Clear();
            lastFrame = Time.frameCount;
        }

        // Runs `then` in the first LateStep where `ready` returns true.
        internal static void When(Func<bool> ready, Action then)
        {
            Loop.LateStep -= Tick; Loop.LateStep += Tick;
            DropStale();
            pending.Add((ready, then));
        }

        internal static void AfterFrames(int frames, Action then) { int n = frames; When(() => --n <= 0, then); }

        static void Tick(float dt)
        {
            DropStale();
            foreach (var p in pending.ToArray())
                if (p.ready()) { pending.Remove(p); p.then(); }
        }
    }

    public struct AsyncOperationHandle : IEnumerator
    {
        internal Op op;
        internal AsyncOperationHandle(Op op) { this.op = op; }
        /// <summary>
        /// In both handle types, a default handle gives None here and 0 for PercentComplete,
        /// whereas Unity throws for an invalid handle.
        /// </summary>
        public AsyncOperationStatus Status => op?.status ?? AsyncOperationStatus.None;
        /// <summary>
        /// A default handle is never done in this stub, whereas Unity reports an invalid handle as
        /// done.
        /// </summary>
        public bool IsDone => op != null && op.done;
        public float PercentComplete => op?.percent ?? 0;
        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => op != null && !op.done;
        void IEnumerator.Reset() { }
    }

    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        internal Op op;
        internal AsyncOperationHandle(Op op) { this.op = op; }
        public AsyncOperationStatus Status => op?.status ?? AsyncOperationStatus.None;
        public TObject Result => op?.result is TObject t ? t : default;
        public bool IsDone => op != null && op.done;
        public float PercentComplete => op?.percent ?? 0;
        public Task<TObject> Task => op?.task.ContinueWith(t => t.Result is TObject r ? r : default, TaskContinuationOptions.ExecuteSynchronously);
        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => op != null && !op.done;
        void IEnumerator.Reset() { }
    }
}

namespace UnityEngine.ResourceManagement.ResourceLocations
{
    public interface IResourceLocation
    {
        string PrimaryKey { get; }
        Type ResourceType { get; }
    }
}

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    // A loaded scene; with activateOnLoad false it is built through the SceneManager on ActivateAsync.
    public struct SceneInstance
    {
        internal class Load { internal string name; internal LoadSceneMode mode; internal AsyncOperation op; }
        readonly Load load;
        internal SceneInstance(Load load) { this.load = load; }
        public AsyncOperation ActivateAsync() => load.op ??= SceneManager.LoadSceneAsync(load.name, load.mode);
    }
}
