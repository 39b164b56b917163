/*
 * Gates startup on nine readiness flags, set by its own checks and by events from WasteManager,
 * GarbageManager and SceneManager; when all are set it raises onAppIsReady and asks SceneManager
 * to load the in-game scenes. launchCheckAppReady clears the flags, tests the offline lock and
 * starts two coroutine polls: one re-tests the flags every second, and the other posts to the
 * hardware link every five seconds until a usable game config is stored. The config reply sets the
 * static appState and raises the onNeed events that other components listen to. cleanApplication
 * wipes cached and stored data and restarts the sequence.
 */
using System.Threading.Tasks;
using UnityEngine;

using System.Collections;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine.Networking;


using System;
using System.Collections.Generic;

[Serializable]
public class AppManager : LazyInstantiatedSingleton<AppManager>
{

    /// <summary>
    /// When true, Awake replaces the inspector value of APPLICATION_PLATFORM with Tablette; when
    /// false the inspector value is kept.
    /// </summary>
    [SerializeField] private bool platformDetection = true;
    public PlatformType APPLICATION_PLATFORM = PlatformType.Table_Tactile;
    public SO_Theme Theme;

    private bool firstLoading = true;

    /// <summary>
    /// Static, so the state outlives this instance and holds whatever an earlier run left, even
    /// when launchCheckAppReady reads it before any check of the current run.
    /// </summary>
    public static AppState appState;
    /// <summary>
    /// Each check flag is cleared by resetCheck and must be true for checkAppIsReady to succeed.
    /// </summary>
    private bool checkLastConnexion;
    private bool checkIntegrity;
    private bool checkAssociateTier;
    private bool _checkGameConfigReady;
    /// <summary>
    /// Only a change of value acts. Turning it on subscribes a handler that runs checkGameConfigOk
    /// whenever the "DownloadManager" scene finishes loading; turning it off removes it.
    /// </summary>
    private bool checkGameConfigReady
    {
        get { return _checkGameConfigReady; }
        set
        {
            if (value != _checkGameConfigReady)
            {
                if (value)
                {
                    SceneManager.OnSceneLoaded += downloadManagerLoaded;
                }
                else
                {
                    SceneManager.OnSceneLoaded -= downloadManagerLoaded;
                }
                _checkGameConfigReady = value;

            }
        }
    }
    private bool checkWasteFile;
    private bool checkWastesLoad;
    private bool checkGarbagesLoad;
    private bool checkAffichettes;
    private bool checkScenesLoad;

    Coroutine appReadyCoroutine;
    Coroutine gameConfigCoroutine;

    public static event System.Action onAppIsReady;
    public static event System.Action onNeedAssociate;
    public static event System.Action onNeedGameConfig;
    public static event System.Action onNeedDownloadAffichette;
    public static event System.Action onNeedInternet;

    private void needAssociateTier()
    {
        if (onNeedAssociate != null)
        {
            onNeedAssociate();
        }
    }
    private void needGameConfig()
    {
        if (onNeedGameConfig != null)
        {
            onNeedGameConfig();
        }
    }
    private void needInternet()
    {
        if (onNeedInternet != null)
        {
            onNeedInternet();
        }
    }
    private void needDownloadAffichette()
    {
        if (onNeedDownloadAffichette != null)
        {
            onNeedDownloadAffichette();
        }
    }
    private void appIsReady()
    {
        if (onAppIsReady != null)
        {
            onAppIsReady();
        }
    }
    /// <summary>
    /// Subscribed only while checkGameConfigReady is true; each later load of the DownloadManager
    /// scene raises onNeedDownloadAffichette again through checkGameConfigOk.
    /// </summary>
    private void downloadManagerLoaded(string sceneName)
    {
        if (sceneName.Equals("DownloadManager"))
        {
            checkGameConfigOk();
        }
    }

    // Named so that OnDestroy removes the very handlers that Start adds.
    private void associateTierChecked() { checkAssociateTier = true; }
    /// <summary>
    /// Runs when onNeedDownloadAffichette is raised, so passing the config step also marks the tier
    /// step, and the checkGameConfigReady setter starts listening for the DownloadManager scene.
    /// </summary>
    private void gameConfigChecked() { checkAssociateTier = true; checkGameConfigReady = true; }
    private void wasteFileChecked() { checkWasteFile = true; }
    private void affichettesChecked() { checkAffichettes = true; }
    private void scenesLoaded() { checkScenesLoad = true; }
    private void garbagesLoaded() { checkGarbagesLoad = true; }
    private void wastesLoaded() { checkWastesLoad = true; }
    #region Start / OnDestroy / Awake

    private void Awake()
    {
        if (!platformDetection)
        {
            return;
        }
        APPLICATION_PLATFORM = PlatformType.Tablette;
    }

    private void Start()
    {

        // Subscribe application events.
        Application.lowMemory += HandleAppLowMemory;

        // Subscribe internal events
        Application.quitting += HandleApplicationQuit;


        
  
        // Maps each event to its readiness flag: a request for game config counts the tier step as
        // passed, since HandleSuccessGameConfig raises it only when associate data is present.
        onNeedGameConfig += associateTierChecked;
        onNeedDownloadAffichette += gameConfigChecked;
        WasteManager.onWastesFileChecked += wasteFileChecked;
        GarbageManager.onDownloadedAffichette += affichettesChecked;

        SceneManager.onLoaded += scenesLoaded;
        GarbageManager.onLoaded += garbagesLoaded;
        WasteManager.onLoaded += wastesLoaded;

        // Download failures are only logged; the matching loaded flag stays false, so the
        // readiness poll keeps waiting.
        WasteManager.onErrorDownload += () => Debug.LogError("Impossible de télécharger les wastes assets");
        SceneManager.onErrorDownload += () => Debug.LogError("Impossible de télécharger les scenes assets");
        GarbageManager.onErrorDownload += () => Debug.LogError("Impossible de télécharger les garbages assets");

        DownloadUIManager.onClickCleanApp += cleanApplication;


        // On the first Start the checks begin after a two-second delay; otherwise they start at
        // once.
        if (firstLoading)
        {
            Invoke(nameof(launchCheckAppReady), 2f);
        }
        else
        {
            launchCheckAppReady();
        }
        firstLoading = false;

        Application.targetFrameRate = 60;
    }

    private void OnDestroy()
    {
        Application.lowMemory -= HandleAppLowMemory;
        Application.quitting -= HandleApplicationQuit;

        WasteManager.onLoaded -= wastesLoaded;
        SceneManager.onLoaded -= scenesLoaded;
        GarbageManager.onLoaded -= garbagesLoaded;

        onNeedGameConfig -= associateTierChecked;
        onNeedDownloadAffichette -= gameConfigChecked;
        WasteManager.onWastesFileChecked -= wasteFileChecked;
        GarbageManager.onDownloadedAffichette -= affichettesChecked;
        DownloadUIManager.onClickCleanApp -= cleanApplication;
        SceneManager.OnSceneLoaded -= downloadManagerLoaded;
    }

    public void launchCheckAppReady()
    {
        // Clearing the flags first also unsubscribes the DownloadManager scene handler through the
        // checkGameConfigReady setter.
        resetCheck();
        checkAppIntegrity();
        // checkAppIntegrity only sets checkIntegrity, so this branch follows whatever appState
        // already holds.
        if (appState != AppState.APP_BLOCK_BECAUSE_HACK_APPLI)
        {
            checkOfflineMode();
            appReadyCoroutine = StartCoroutine(checkAppIsReady());
            gameConfigCoroutine = StartCoroutine(checkGameConfig());
        }
        else
        {
            // In this branch no readiness poll starts, so this run does not raise onAppIsReady;
            // only the config poll continues.
            Debug.LogError("Erreur Hack Appli");
            needInternet();
            gameConfigCoroutine = StartCoroutine(checkGameConfig());
        }
    }

    private void resetCheck()
    {
        checkLastConnexion = false;
        checkIntegrity = false;
        checkGameConfigReady = false;
        checkAssociateTier = false;
        checkWasteFile = false;
        checkWastesLoad = false;
        checkGarbagesLoad = false;
        checkScenesLoad = false;
        checkAffichettes = false;
    }



    /// <summary>
    /// Polls once a second by starting a fresh copy of itself until all nine flags are true; for
    /// example, if only checkAffichettes is false, it keeps waiting until GarbageManager raises
    /// onDownloadedAffichette.
    /// </summary>
    IEnumerator checkAppIsReady()
    {
        yield return new WaitForSeconds(1f);
        if (checkIntegrity
            && checkLastConnexion
            && checkAssociateTier
            && checkGameConfigReady
            && checkGarbagesLoad
            && checkAffichettes
            && checkWastesLoad
            && checkWasteFile
            && checkScenesLoad
            )
        {
            appState = AppState.APP_IS_READY;

            appIsReady();
            StopCoroutine(appReadyCoroutine);
            // Scene loading starts only here, after the onAppIsReady listeners have run.
            SceneManager.Instance.loadingInGameScenes();
        }
        else
        {
            appReadyCoroutine = StartCoroutine(checkAppIsReady());
        }
    }

    /// <summary>
    /// Waits five seconds, then posts the value from NetworkSecurity.getSecurityIMEI to the
    /// hardware link; each handler that does not finish the config step starts this poll again.
    /// </summary>
    IEnumerator checkGameConfig()
    {
        yield return new WaitForSeconds(5f);
        StartCoroutine(HttpHelper.PostData(NetworkFileSingleton.Instance.LinkPostHardware,
            NetworkSecurity.getSecurityIMEI(),
            HandleSuccessGameConfig,
            HandleErrorGameConfig));
    }

    /// <summary>
    /// Stores the reply through crupFile, then sends the app to the first missing piece, associate
    /// data before game config; each missing case raises its event and polls again.
    /// </summary>
    private void HandleSuccessGameConfig(string gameConfigWeb)
    {
        GameConfigFileSingleton.Instance.crupFile(gameConfigWeb);
        if (!GameConfigFileSingleton.Instance.fileIsReady())
        {
            if (GameConfigFileSingleton.Instance.AssociateData == null)
            {
                appState = AppState.NEED_ASSOCIATE_TIER;
                needAssociateTier();
                gameConfigCoroutine = StartCoroutine(checkGameConfig());
            }
            else
            if (GameConfigFileSingleton.Instance.GameConfigData == null)
            {
                appState = AppState.NEED_GAME_CONFIG;
                needGameConfig();
                gameConfigCoroutine = StartCoroutine(checkGameConfig());
            }
            else
            {
                checkGameConfigOk();
            }
        }
        else
        {
            checkGameConfigOk();
        }
    }

    /// <summary>
    /// A stored config lets the app run offline unless the month-long lock has expired. With no
    /// stored file, the poll goes on until the web service answers.
    /// </summary>
    private void HandleErrorGameConfig(string error)
    {
        Debug.LogError(error);
        Debug.LogError("Soucis de connexion au site Melsavio.");
        if (GameConfigFileSingleton.Instance.fileIsReady())
        {
            if (appState != AppState.NEED_WEB_CONNEXION)
            {
                checkGameConfigOk();
            }
            else
            {
                Debug.LogError("Veuillez vous connecter à internet, cela fait trop longtemps que vous n'avez pas synchronisé votre application.");
                needInternet();
                gameConfigCoroutine = StartCoroutine(checkGameConfig());
            }
        }
        else
        {
            Debug.LogError("Aucune configuration pour pouvoir lancer l'application en mode hors ligne - veuillez vous connecter à internet.");
            gameConfigCoroutine = StartCoroutine(checkGameConfig());
        }
    }


    /// <summary>
    /// Ends the config step: raising onNeedDownloadAffichette runs gameConfigChecked, which sets
    /// the tier and config flags. No new poll starts on this path, so the config POST stops
    /// repeating.
    /// </summary>
    private void checkGameConfigOk()
    {
        needDownloadAffichette();
        appState = AppState.NEED_DOWNLOAD_AFFICHETTE;
        StopCoroutine(gameConfigCoroutine);
    }


    private void checkAppIntegrity()
    {
        checkIntegrity = true;
    }

    /// <summary>
    /// Keeps a thirty-day offline allowance, since 2592000 seconds is 30 × 86400. When connected it
    /// stores now and now plus that span; for now = 1000000 the lock is 3592000, and offline runs
    /// pass until the clock exceeds it.
    /// </summary>
    private void checkOfflineMode()
    {
        int m = (int)(new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds());
        if (AutoCleanupSingleton<NetworkStateManager>.Instance.GetNetworkState() == NetworkState.CONNECTED)
        {
            PlayerPrefs.SetInt("lastConnexion", m);
            PlayerPrefs.SetInt("securityLockConnexion", m + 2592000);
            checkLastConnexion = true;
        }
        else
        {
            // A missing lock key, as after PlayerPrefs are cleared, blocks just like an expired
            // one.
            if (PlayerPrefs.HasKey("securityLockConnexion"))
            {
                if (PlayerPrefs.GetInt("securityLockConnexion") < m)
                {
                    appState = AppState.NEED_WEB_CONNEXION;
                    // With checkLastConnexion false the readiness poll cannot finish, and this
                    // method runs again only through launchCheckAppReady, so reconnecting alone
                    // does not clear the block.
                    checkLastConnexion = false;
                    Debug.LogError("On bloque l'application");
                }
                else
                {
                    checkLastConnexion = true;
                }
            }
            else
            {
                appState = AppState.NEED_WEB_CONNEXION;
                checkLastConnexion = false;
                Debug.LogError("L'application a été réinitialisée ou un malin a enlevé les players prefs, il faut la connecter à internet.");
            }
        }

    }
    #endregion

    #region Event Application
    private void HandleAppLowMemory()
    {
        Debug.LogError("L'application consomme trop de mémoire.");
    }

    /// <summary>
    /// Stops both polls before deleting the config, the wastes file and the affichettes and
    /// clearing Unity's download cache, then restarts the checks from scratch.
    /// </summary>
    public void cleanApplication()
    {
        Debug.Log("clean Application");

        StopAllCoroutines();
        Caching.ClearCache();
        GameConfigFileSingleton.Instance.deleteFile();
        WastesFileSingleton.Instance.deleteFile();
        GarbageManager.Instance.deleteAffichettes();

        Debug.LogError("L'application a été nettoyée");
        launchCheckAppReady();
    }

    private void HandleApplicationQuit()
    {
        Debug.Log("Application fermée");
    }

    /// <summary>
    /// Starts the stats and log uploads together and yields one frame at a time until both
    /// callbacks have run; if either never calls back, the app does not quit.
    /// </summary>
    public async void QuitApplication()
    {
        bool postLogsFinished = false;
        bool postStatsFinished = false;

        GameStatsManager.Instance.sendGameStatisticFiles(() =>
        {
            postStatsFinished = true;
        }, 1);
        LogsManager.Instance.postLogsToServ(() =>
        {
            postLogsFinished = true;
        }, 1);
        do
        {
            await Task.Yield();
        }
        while (!postLogsFinished || !postStatsFinished);
        Application.Quit();

    }
    #endregion

}
