// Stand-in for Unity's Addressables: a catalog the host registers, with downloads remembered under persistentDataPath, written for this game's scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        internal class Location : IResourceLocation
        {
            public string PrimaryKey { get; internal set; }
            public Type ResourceType { get; internal set; }
            internal Object asset; internal string scene; internal long size; internal string[] labels;
            public override string ToString() => PrimaryKey;
        }

        static readonly List<Location> catalog = new List<Location>();

        // Host: an asset (e.g. a prefab) under a key, its download size in bytes (0: shipped with the app) and labels.
        public static void Register(string key, Object asset, long size, params string[] labels) =>
            catalog.Add(new Location { PrimaryKey = key, ResourceType = asset.GetType(), asset = asset, size = size, labels = labels });

        // Host: a scene registered with SceneManager.Register, addressed by its name.
        public static void RegisterScene(string sceneName, long size, params string[] labels) =>
            catalog.Add(new Location { PrimaryKey = sceneName, ResourceType = typeof(SceneInstance), scene = sceneName, size = size, labels = labels });

        public static void ClearCatalog() => catalog.Clear();

        // Host: when true, bundles not yet downloaded fail to download, as with the bundle server unreachable.
        public static bool DownloadsFail;

        public static IEnumerable<IResourceLocator> ResourceLocators
        {
            get
            {
                var map = new Dictionary<object, IList<IResourceLocation>>();
                foreach (var l in catalog)
                    foreach (var k in l.labels.Prepend(l.PrimaryKey).Distinct())
                    {
                        if (!map.TryGetValue(k, out var list)) map[k] = list = new List<IResourceLocation>();
                        list.Add(l);
                    }
                yield return new ResourceLocationMap(map);
            }
        }

        static IEnumerable<Location> Resolve(object key) => key is Location l ? new[] { l }
            : catalog.Where(c => c.PrimaryKey == key as string || c.labels.Contains(key as string));

        // The downloaded bundles, one key a line, in Caching's folder so that it survives restarts.
        static string CacheFile => Path.Combine(Caching.Folder, "downloaded.txt");
        static HashSet<string> Downloaded() => File.Exists(CacheFile) ? new HashSet<string>(File.ReadAllLines(CacheFile)) : new HashSet<string>();
        static bool Missing(Location l, HashSet<string> d) => l.size > 0 && !d.Contains(l.PrimaryKey);

        static bool Fetch(IEnumerable<Location> locs)
        {
            var d = Downloaded();
            var missing = locs.Where(l => Missing(l, d)).ToList();
            if (missing.Count == 0) return true;
            if (DownloadsFail) return false;
            foreach (var l in missing) d.Add(l.PrimaryKey);
            Directory.CreateDirectory(Caching.Folder);
            File.WriteAllLines(CacheFile, d);
            return true;
        }

        static Op Later(Func<(bool ok, object result)> work, int frames = 1)
        {
            var op = new Op();
            Op.AfterFrames(frames, () => { var (ok, r) = work(); op.Finish(ok, r); });
            return op;
        }

        static bool Invalid(object key)
        {
            Debug.LogError($"InvalidKeyException: No Location found for Key={key}");
            return false;
        }

        // Nothing is held for a handle here: releasing one only ends its use.
        public static void Release(AsyncOperationHandle handle) { }
        /// <summary>
        /// In this stub it does nothing, whereas Unity's Release lowers the handle's reference
        /// count and can unload the asset.
        /// </summary>
        public static void Release<TObject>(AsyncOperationHandle<TObject> handle) { }

        public static AsyncOperationHandle<IList<IResourceLocation>> LoadResourceLocationsAsync(object key) =>
            new AsyncOperationHandle<IList<IResourceLocation>>(Later(() => (true, Resolve(key).Cast<IResourceLocation>().ToList())));

        public static AsyncOperationHandle<long> GetDownloadSizeAsync(IEnumerable keys) => new AsyncOperationHandle<long>(Later(() =>
        {
            var d = Downloaded();
            return (true, keys.Cast<object>().SelectMany(Resolve).Distinct().Where(l => Missing(l, d)).Sum(l => l.size));
        }));

        public static AsyncOperationHandle DownloadDependenciesAsync(object key)
        {
            var locs = Resolve(key).ToList();
            var op = Later(() => (locs.Count > 0 ? Fetch(locs) : Invalid(key), null), 2);
            Op.AfterFrames(1, () => op.percent = 0.5f);
            return new AsyncOperationHandle(op);
        }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key) => new AsyncOperationHandle<TObject>(Later(() =>
        {
            var l = Resolve(key).FirstOrDefault(c => c.asset is TObject);
            return l == null ? (Invalid(key), null) : (Fetch(new[] { l }), l.asset);
        }));

        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(IList<IResourceLocation> locations, Action<TObject> callback) =>
            new AsyncOperationHandle<IList<TObject>>(Later(() =>
            {
                var locs = locations.Cast<Location>().ToList();
                if (!locs.All(l => l.asset is TObject) || !Fetch(locs)) return (false, null);
                var list = locs.Select(l => (TObject)(object)l.asset).ToList();
                foreach (var a in list) callback?.Invoke(a);
                return (true, list);
            }));

        /// <summary>
        /// priority is ignored in this stub, whereas Unity passes it on to the scene load.
        /// </summary>
        public static AsyncOperationHandle<SceneInstance> LoadSceneAsync(object key, LoadSceneMode loadMode = LoadSceneMode.Single, bool activateOnLoad = true, int priority = 100)
        {
            var op = new Op();
            Op.AfterFrames(1, () =>
            {
                var l = Resolve(key).FirstOrDefault(c => c.scene != null);
                if (l == null) { op.Finish(Invalid(key), null); return; }
                if (!Fetch(new[] { l })) { op.Finish(false, null); return; }
                var inst = new SceneInstance.Load { name = l.scene, mode = loadMode };
                // With activateOnLoad false, this stub loads nothing until ActivateAsync, whereas
                // Unity loads the scene and only holds back its activation.
                if (!activateOnLoad) { op.Finish(true, new SceneInstance(inst)); return; }
                inst.op = SceneManager.LoadSceneAsync(l.scene, loadMode);
                Op.When(() => inst.op == null || inst.op.isDone, () => op.Finish(inst.op != null, new SceneInstance(inst)));
            });
            return new AsyncOperationHandle<SceneInstance>(op);
        }
    }
}

namespace UnityEngine.AddressableAssets.ResourceLocators
{
    /// <summary>
    /// Empty in this stub, while Unity's IResourceLocator declares members such as Keys and Locate.
    /// </summary>
    public interface IResourceLocator { }

    // Keys are the primary keys and the labels.
    public class ResourceLocationMap : IResourceLocator
    {
        public Dictionary<object, IList<IResourceLocation>> Locations { get; }
        internal ResourceLocationMap(Dictionary<object, IList<IResourceLocation>> locations) { Locations = locations; }
    }
}
