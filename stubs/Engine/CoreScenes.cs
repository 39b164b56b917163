// Stand-in for Unity's UnityEngine.SceneManagement: scenes are builders the host registers by name, written for this game's scripts.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal sealed class SceneData
    {
        public string name;
        public int buildIndex;
        public bool loaded, unloading;
        public readonly List<GameObject> roots = new List<GameObject>();
    }

    public struct Scene
    {
        internal SceneData d;
        public string name => d?.name;
        public bool isLoaded => d != null && d.loaded;
        public int buildIndex => d?.buildIndex ?? -1;
        public bool IsValid() => d != null;
        public GameObject[] GetRootGameObjects() => d?.roots.ToArray() ?? new GameObject[0];
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action<Scene>> builders = new Dictionary<string, Action<Scene>>();
        static readonly List<string> order = new List<string>();
        internal static readonly List<SceneData> loaded = new List<SceneData>();
        internal static readonly SceneData ddol = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, loaded = true };
        static SceneData active;

        // Where new GameObjects go: the scene being built, else the active scene; none (a prefab) inside BuildPrefab or with no scene loaded.
        internal static SceneData building;
        internal static bool prefabMode;
        internal static List<GameObject> built = new List<GameObject>();
        internal static bool Holding => building != null && !prefabMode;
        internal static SceneData CreationScene() => prefabMode ? null : building ?? active;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;

        sealed class Op { public string name; public LoadSceneMode mode; public SceneData unload; public AsyncOperation op; }
        static readonly List<Op> pending = new List<Op>();

        // Host: the builder creates the scene's objects; buildIndex follows registration order.
        public static void Register(string name, Action<Scene> builder)
        {
            if (!builders.ContainsKey(name)) order.Add(name);
            builders[name] = builder;
        }

        // Host: creates objects straight into a loaded scene (an empty one is made if none has that name); Awake/OnEnable follow.
        public static void BuildIn(string sceneName, Action build)
        {
            var d = sceneName == ddol.name ? ddol : loaded.Find(s => s.name == sceneName);
            if (d == null)
            {
                d = new SceneData { name = sceneName, buildIndex = order.IndexOf(sceneName), loaded = true };
                loaded.Add(d);
                active ??= d;
            }
            Loop.Run(() => Build(d, build));
        }

        // Host: objects created inside are prefabs (in no scene, no messages).
        public static T BuildPrefab<T>(Func<T> build)
        {
            var p = prefabMode;
            prefabMode = true;
            try { return build(); } finally { prefabMode = p; }
        }

        public static int sceneCount => loaded.Count;
        public static Scene GetSceneAt(int index) => new Scene { d = loaded[index] };
        public static Scene GetSceneByName(string name) => new Scene { d = loaded.Find(s => s.name == name) };
        public static Scene GetActiveScene() => new Scene { d = active };

        // Inside a frame the load happens at the start of the next frame; from the host, at once.
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!Known(sceneName)) return;
            if (Loop.InFrame) pending.Add(new Op { name = sceneName, mode = mode });
            else Loop.Run(() => DoLoad(sceneName, mode));
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!Known(sceneName)) return null;
            var op = new AsyncOperation();
            pending.Add(new Op { name = sceneName, mode = mode, op = op });
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => Unload(loaded.Find(s => s.name == sceneName));
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => Unload(loaded.Find(s => s.buildIndex == sceneBuildIndex));
        public static AsyncOperation UnloadSceneAsync(Scene scene) => Unload(loaded.Contains(scene.d) ? scene.d : null);

        static AsyncOperation Unload(SceneData d)
        {
            // Returns null without logging anything when the scene is unknown, already unloading,
            // or the only one not unloading; Unity also refuses to unload the last scene, but logs
            // a warning when asked to.
            if (d == null || d.unloading || loaded.FindAll(s => !s.unloading).Count <= 1) return null;
            d.unloading = true;
            var op = new AsyncOperation();
            pending.Add(new Op { unload = d, op = op });
            return op;
        }

        static bool Known(string name)
        {
            if (builders.ContainsKey(name)) return true;
            Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return false;
        }

        internal static void RunPending()
        {
            var now = pending.ToArray();
            pending.Clear();
            bool blocked = false;
            foreach (var o in now)
            {
                if (blocked || (o.op != null && !o.op.allowSceneActivation)) { blocked = true; pending.Add(o); continue; }
                if (o.unload != null) DoUnload(o.unload); else DoLoad(o.name, o.mode);
                if (o.op != null) Loop.Guard(o.op.Finish);
            }
        }

        static void DoLoad(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single) foreach (var s in loaded.ToArray()) DoUnload(s);
            var d = new SceneData { name = name, buildIndex = order.IndexOf(name), loaded = true };
            loaded.Add(d);
            if (active == null || mode == LoadSceneMode.Single) active = d;
            Build(d, () => builders[name](new Scene { d = d }));
            Loop.Guard(() => sceneLoaded?.Invoke(new Scene { d = d }, mode));
        }

        static void DoUnload(SceneData d)
        {
            if (!loaded.Contains(d)) return;
            foreach (var r in d.roots.ToArray()) Object.DestroyNow(r);
            loaded.Remove(d);
            d.loaded = d.unloading = false;
            if (active == d) active = loaded.Count > 0 ? loaded[0] : null;
            Loop.Guard(() => sceneUnloaded?.Invoke(new Scene { d = d }));
        }

        // Objects made while building are held (no messages) until the build ends; then Awake/OnEnable run for all of them.
        static void Build(SceneData d, Action a)
        {
            var (pb, pp, pl) = (building, prefabMode, built);
            var mine = new List<GameObject>();
            (building, prefabMode, built) = (d, false, mine);
            try { a(); } catch (Exception e) { Debug.LogException(e); }
            finally { (building, prefabMode, built) = (pb, pp, pl); }
            foreach (var g in mine) g.held = false;
            var set = new HashSet<GameObject>(mine);
            foreach (var g in mine)
                if (g.transform.parentRaw == null || !set.Contains(g.transform.parentRaw.gameObject)) World.RefreshTree(g);
        }

        internal static void UnloadAll()
        {
            pending.Clear();
            foreach (var s in loaded.ToArray()) DoUnload(s);
            foreach (var r in ddol.roots.ToArray()) Object.DestroyNow(r);
            active = null;
            (building, prefabMode, built) = (null, false, new List<GameObject>());
        }
    }
}
