/*
 * Drives the startup screens. It keeps one of five background panels visible and toggles the
 * score, instruction and shared progress UI according to what the app still needs: device
 * association, a game config, internet, or poster checking. AppManager and the download managers
 * push view changes through static events. Awake picks the initial view from the state of
 * GameConfigFileSingleton. Public debug actions raise onClickCleanApp and toggle a warning window.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class DownloadUIManager : AutoCleanupSingleton<DownloadUIManager>
{

    public GameObject fenetreAvertissement;
    public GameObject bugInternet;
    public GameObject uiScore;
    public GameObject uiConsigne;
    public GameObject ProgressCommun;
    /// <summary>
    /// Holds the panels that SetPanelEnable treats as mutually exclusive. It is filled in Awake
    /// before the first view is chosen.
    /// </summary>
    private List<GameObject> panels = new List<GameObject>();

    public static event System.Action onClickCleanApp;

    [SerializeField] private TextMeshProUGUI codeAppareil;
    [SerializeField] private TextMeshProUGUI hardwareName;

    [Header("Panels: ")]
    public GameObject needCodeBackground;
    public GameObject needGameConfigBackground;
    public GameObject checkBackground;
    public GameObject needInternet;
    public GameObject verifConsigne;


    private void Awake()
    {
        AppManager.onNeedAssociate += setViewCode;
        AppManager.onNeedGameConfig += setViewConfig;
        AppManager.onNeedDownloadAffichette += setViewCheckbox;
        AppManager.onNeedInternet += setViewInternet;
        // A download error from scenes, wastes or garbage falls back to the internet-required
        // view.
        SceneManager.onErrorDownload += setViewInternet;
        WasteManager.onErrorDownload += setViewInternet;
        GarbageManager.onErrorDownload += setViewInternet;
        GameConfigFileSingleton.onGameConfigChanged += setHardwareName;

        // Called once directly because the config may already be ready before any change event
        // fires.
        setHardwareName();

        // set panel UI
        
        fenetreAvertissement.SetActive(false);
        verifConsigne.SetActive(true);
        

        panels.Add(needCodeBackground);
        panels.Add(needGameConfigBackground);
        panels.Add(checkBackground);
        panels.Add(needInternet);
        panels.Add(verifConsigne);
        
        // Runs only after the panel list is filled, since every view goes through SetPanelEnable.
        displayScreen();
    }

    private void OnDestroy()
    {
        AppManager.onNeedAssociate -= setViewCode;
        AppManager.onNeedGameConfig -= setViewConfig;
        AppManager.onNeedDownloadAffichette -= setViewCheckbox;
        AppManager.onNeedInternet -= setViewInternet;
        SceneManager.onErrorDownload -= setViewInternet;
        WasteManager.onErrorDownload -= setViewInternet;
        GarbageManager.onErrorDownload -= setViewInternet;
        GameConfigFileSingleton.onGameConfigChanged -= setHardwareName;
    }

    private void setHardwareName()
    {
        if (GameConfigFileSingleton.Instance.fileIsReady()) {
            hardwareName.text = GameConfigFileSingleton.Instance.HardwareName;
        }
    }

    private void displayScreen()
    {
        // No association data gives the device code view, and association without a config gives
        // the config view. Otherwise, and whenever the file is ready, the checkbox view is shown.
        if (!GameConfigFileSingleton.Instance.fileIsReady()) {
            if (GameConfigFileSingleton.Instance.AssociateData == null) {
                setViewCode();
            } else if (GameConfigFileSingleton.Instance.GameConfigData == null) {
                setViewConfig();
            } else {
                setViewCheckbox();
            }
        } else {
            setViewCheckbox();
        }
    }

    private void setViewCode()
    {
        SetPanelEnable(needCodeBackground);

        if (uiScore)    uiScore.SetActive(false);
        if (uiConsigne) uiConsigne.SetActive(false);

        ProgressCommun.SetActive(true);

        // Shows the device's unique id for association, or "Load" while no config file exists.
        codeAppareil.text = GameConfigFileSingleton.Instance.fileExist() ? GameConfigFileSingleton.Instance.UniqueIdData : "Load";
    }

    private void setViewConfig()
    {
        SetPanelEnable(needGameConfigBackground);

        if (uiScore)    uiScore.SetActive(false);
        if (uiConsigne) uiConsigne.SetActive(false);

        ProgressCommun.SetActive(true);
    }

    private void setViewCheckbox()
    {
        SetPanelEnable(checkBackground);
        ProgressCommun.SetActive(false);
        if (uiScore) uiScore.SetActive(true);
        if (uiConsigne) uiConsigne.SetActive(true);
        
    }

    private void setViewInternet()
    {
        SetPanelEnable(needInternet);

        if (uiScore)    uiScore.SetActive(false);
        if (uiConsigne) uiConsigne.SetActive(false);

        ProgressCommun.SetActive(true);
    }

    private void setViewBugInternet()
    {
        SetPanelEnable(checkBackground);
        ProgressCommun.SetActive(false);

        if (uiScore)    uiScore.SetActive(false);
        if (uiConsigne) uiConsigne.SetActive(false);
    }

    /// <summary>
    /// Activates the given panel and deactivates every other listed one. A panel missing from the
    /// list leaves all of them hidden.
    /// </summary>
    private void SetPanelEnable(GameObject panel)
    {
        for (int i = 0; i < panels.Count; i++) {
            if (panels[i] == panel) {
                panels[i].SetActive(true);
            } else {
                panels[i].SetActive(false);
            }
        }
    }





    // -------- Godmod methods ------- 
    // -------- Utils----------
    public void cleanApp(){
        if (onClickCleanApp != null) {
            onClickCleanApp();
        }
    }

    public void affAvertissement(){
        // Each call flips the warning window's visibility.
        fenetreAvertissement.SetActive(!fenetreAvertissement.activeSelf);
    }

 }
