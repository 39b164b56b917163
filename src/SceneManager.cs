/*
 * Loads and unloads Unity scenes in two modes. loadSceneFromName loads one scene additively with
 * progress reporting; when it finishes, HandleSceneLoaded unloads every other loaded scene except
 * the three player scenes. A loadSceneFromName request made while such a load is in progress is
 * dropped. The launcher and in-game methods instead set multipleAdditiveScenes, unload the
 * download-manager scene and stack several scenes, which HandleSceneLoaded then leaves in place.
 * Every completed load updates ActualSceneActive and raises OnSceneLoaded, and as an addressable
 * manager the class collects the primary keys of assets labelled "Scene" into ScenesListName.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityEngine.SceneManagement;

public class SceneManager : AddressableAbstract<SceneManager>
{
    /// <summary>
    /// Receives the name of each scene as Unity finishes loading it.
    /// </summary>
    public static Action<string> OnSceneLoaded;
    

    public static string SCENE_MAIN_TABLE = "PlayerSceneTactile";
    public static string SCENE_MAIN_TABLET = "PlayerSceneTablet";
    public static string SCENE_MAIN_VR = "PlayerSceneVR";

    public static string SCENE_DOWNLOAD_MANAGER = "DownloadManager";

    [SerializeField] private List<string> inGameScenes;
    public List<string> InGameScenes { get => inGameScenes; }

    /// <summary>
    /// Holds the download-manager name until the first sceneLoaded callback replaces it.
    /// </summary>
    private string actualSceneActive = SCENE_DOWNLOAD_MANAGER;

    protected override string ADDRESSABLE_LABEL
    {
        get => "Scene";
    }

    public string ActualSceneActive { get => actualSceneActive; }

    List<string> scenesListName = new List<string>();

    public List<string> ScenesListName { get => scenesListName; }

    /// <summary>
    /// Set while loadingSceneFromApk runs; cleared by any sceneLoaded callback.
    /// </summary>
    private bool sceneIsLoading;
    /// <summary>
    /// When true, loaded scenes stack; when false, each load unloads all other non-player scenes.
    /// </summary>
    private bool multipleAdditiveScenes;

    protected override void Start()
    {
        base.Start();

        UnityEngine.SceneManagement.SceneManager.sceneLoaded += HandleSceneLoaded;
        UnityEngine.SceneManagement.SceneManager.sceneUnloaded += HandleSceneUnloaded;
        NetworkManager.onLoadSceneDownload += loadSceneDownloadManager;
        NetworkManager.onChangeScene += loadSceneFromName;

        // Loads the download manager at startup unless it is already loaded.
        if (!UnityEngine.SceneManagement.SceneManager.GetSceneByName(SCENE_DOWNLOAD_MANAGER).isLoaded)
        {
            loadSceneFromName(SCENE_DOWNLOAD_MANAGER);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= HandleSceneLoaded;
        UnityEngine.SceneManagement.SceneManager.sceneUnloaded -= HandleSceneUnloaded;
        NetworkManager.onLoadSceneDownload -= loadSceneDownloadManager;
        NetworkManager.onChangeScene -= loadSceneFromName;
    }

    private void HandleSceneLoaded(Scene scene, LoadSceneMode load)
    {
        // Keeps the scene just loaded plus the player scenes, before actualSceneActive is updated.
        if (!multipleAdditiveScenes)
        {
            keepOnlyActiveSceneAndPlayerScene(scene.name);
        }
        
        actualSceneActive = scene.name;

        OnSceneLoaded?.Invoke(scene.name);

        // Any completed load ends the guard, including loads started by the additive methods.
        sceneIsLoading = false;
    }

    private void HandleSceneUnloaded(Scene scene)
    {
    }

    public void printListScenes()
    {
        Debug.Log("Liste des scenes dans l'application.");

        for (int i = 0; i < UnityEngine.SceneManagement.SceneManager.sceneCount; i++)
        {
            Debug.Log(UnityEngine.SceneManagement.SceneManager.GetSceneAt(i).name);
        }
    }

    public override void checkReady()
    {
        // isReady, download and downloaded come from AddressableAbstract; when assets are already
        // ready, the download is skipped.
        if (!isReady())
            StartCoroutine(download());
        else
            downloaded();
    }

    public override IEnumerator load()
    {
        // Copies one primary key per frame, then signals loaded.
        for (int i = 0; i < assetLocations.Count; i++)
        {
            scenesListName.Add(assetLocations[i].PrimaryKey);
            yield return null;
        }

        loaded();
    }

    public void loadingInGameScenes()
    {
        // Set before loading so that HandleSceneLoaded keeps all the in-game scenes together.
        multipleAdditiveScenes = true;

        UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync("DownloadManager");

        foreach (string activeScene in inGameScenes)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(activeScene, LoadSceneMode.Additive);
        }
    }

    public void loadingSceneFromLauncherButton(string activeScene, string sceneUI)
    {
        multipleAdditiveScenes = true;

        UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync("DownloadManager");

        // The UI scene and activeScene are both added without unloading anything else.
        UnityEngine.SceneManagement.SceneManager.LoadScene(sceneUI, LoadSceneMode.Additive);
        UnityEngine.SceneManagement.SceneManager.LoadScene(activeScene, LoadSceneMode.Additive);
    }

    public void loadingSceneFromBubble(string activeScene)
    {
        // Leaves multipleAdditiveScenes unchanged, so whether other scenes stay depends on the
        // last method that set it.
        StartCoroutine(loadSceneNow());

        IEnumerator loadSceneNow()
        {
            AsyncOperation sceneLoad = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(activeScene, LoadSceneMode.Additive);
            while (!sceneLoad.isDone)
            {
                yield return null;
            }   
        }
    }

    private IEnumerator loadingScene(string activeScene)
    {
        // Loads the addressable scene with activation deferred and priority 100, then activates it
        // only if the load succeeded.
        AsyncOperationHandle<SceneInstance> downloadSceneOperation = Addressables.LoadSceneAsync(activeScene, LoadSceneMode.Additive, false, 100);
        yield return downloadSceneOperation;

        if (downloadSceneOperation.Status == AsyncOperationStatus.Succeeded)
        {
            downloadSceneOperation.Result.ActivateAsync();
        }
        
        yield return null;
    }

    /// <summary>
    /// Loads the scene additively. Once loaded, the other scenes except the player scenes are unloaded.
    /// </summary>
    public void loadSceneFromName(string sceneName)
    {
        // The unloading happens later in HandleSceneLoaded, once the load completes.
        multipleAdditiveScenes = false;

        StartCoroutine(loadingSceneFromApk(sceneName, LoadSceneMode.Additive));
    }

    private void loadSceneDownloadManager()
    {
        loadSceneFromName(SCENE_DOWNLOAD_MANAGER);
    }

    private IEnumerator loadingSceneFromApk(string sceneName, LoadSceneMode options)
    {
        // If a load is already running, this request is ignored, not queued.
        if (!sceneIsLoading)
        {
            sceneIsLoading = true;
            AsyncOperation sceneLoad = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName, options);

            while (!sceneLoad.isDone)
            {
                // Progress goes to progressLoad as a percentage, e.g. 0.45 becomes 45, followed by
                // 100 once done.
                this.progressLoad((int)(sceneLoad.progress * 100));
                yield return null;
            }

            this.progressLoad(100);
        }

        yield return null;
    }

    /// <summary>
    /// Keep the scene you pass in parameters and the player scenes. Other are unloaded.
    /// </summary>
    private void keepOnlyActiveSceneAndPlayerScene(string activeScene)
    {
        // Each unload runs in its own coroutine, so this method returns before any scene is
        // actually gone.
        for (int i = UnityEngine.SceneManagement.SceneManager.sceneCount - 1; i >= 0; i--)
        {
            Scene scene = UnityEngine.SceneManagement.SceneManager.GetSceneAt(i);

            if (scene.name != activeScene && scene.name != SCENE_MAIN_TABLE && scene.name != SCENE_MAIN_VR && scene.name != SCENE_MAIN_TABLET && scene.isLoaded)
            {
                this.StartCoroutine(unloadingSceneEnumerable(scene.name));
            }
        }
    }

    private IEnumerator unloadingSceneEnumerable(string sceneName)
    {
        AsyncOperation sceneUnload = UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(sceneName);

        // UnloadSceneAsync returns null when Unity refuses the unload, such as for the only loaded
        // scene; nothing is awaited then.
        if(!(sceneUnload is null))
        {
            while (!sceneUnload.isDone)
            {
                yield return null;
            }
        }
    }
}
