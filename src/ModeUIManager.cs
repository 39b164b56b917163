/*
 * Switches the mode screens and plays the UI animator's transitions. Ten canvas groups form a set
 * where at most one is visible at a time. A direct switch shows a panel at once. A faded switch
 * stores the target in panelShow and plays "Fade"; the panel is applied when FinFadeSelectPanel
 * runs. showScreen maps each mode type to a panel or clip. At the end of a game, activateRankUI
 * compares the score with the stored high score and picks the record panel or the normal
 * felicitation panel. It also keeps the score as the "previous score" shown on the configuration
 * screen. Pausing comes through GameManager's pause event and freezes the animator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;



public class ModeUIManager : AutoCleanupSingleton<ModeUIManager>
{
    /// <summary>
    /// Set by the first instance in Awake; later instances remove their own component.
    /// </summary>
    public static ModeUIManager Instance;

    public CanvasGroup configuration;
    public CanvasGroup tutoriel;
    public CanvasGroup initiation;
    public CanvasGroup arcade;
    public CanvasGroup remediation;
    public CanvasGroup felicitation;
    public CanvasGroup highScore;
    public CanvasGroup gameOverlay;
    public CanvasGroup pause;
    public CanvasGroup quitMenu;
    public CanvasGroup blackFade;

    [SerializeField] private GameOverlayManager[] inGamePanels;
    public TextMeshProUGUI topScore;
    public TextMeshProUGUI scorePredecent;
    public TextMeshProUGUI topScoreMirror;
    public TextMeshProUGUI scorePredecentMirror;
    public TextMeshProUGUI topScoreSolo;
    public TextMeshProUGUI scorePrecedentSolo;
    private int scorePrecedent;

    public TextMeshProUGUI ranking;
    public TextMeshProUGUI rankingTop;


    /// <summary>
    /// The panels that selectPanel switches between; blackFade is not in the list, so panel changes
    /// never touch it.
    /// </summary>
    List<CanvasGroup> panels;

    
    public Animator UIAnim;

    public static event Action OnShowFelicitationPanel;
    public static event Action onTimerFillBarEnd;

    /// <summary>
    /// Target of the pending fade, read by FinFadeSelectPanel and WaitFadeForAnimTransition and
    /// cleared by EndLoadingFelicitation.
    /// </summary>
    public CanvasGroup panelShow;

    [SerializeField] GameObject[] UITop;
    [SerializeField] GameObject UISoloAccueil;
    [SerializeField] GameObject WastesSoloAccueil;

    [SerializeField] AudioSource MenuAdminSound_close;
    [SerializeField] AudioSource MenuAdminSound_open;

    public TextMeshProUGUI TransitionT;
    public TextMeshProUGUI TransitionB;

    private void Awake()
    {
        // A second instance removes only this component and stops here.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Debug.LogError("Many instances of <" + ToString() + "> : destroying on " + name, gameObject);
            DestroyImmediate(this);
            return;
        }
        panels = new List<CanvasGroup>
        {
            configuration,
            tutoriel,
            initiation,
            arcade,
            remediation,
            felicitation,
            highScore,
            gameOverlay,
            pause,
            quitMenu
        };

        // On tablet, the top UI objects are hidden and the solo home UI and wastes are shown.
        if (AppManager.Instance.APPLICATION_PLATFORM == PlatformType.Tablette) {
            foreach (GameObject go in UITop) {
                go.SetActive(false);
            }
            UISoloAccueil.SetActive(true);
            WastesSoloAccueil.SetActive(true);
        }
        //On abonne a l'event pause
        GameManager.onPauseGame += onPauseListener;
    }

    private void OnDestroy()
    {
        GameManager.onPauseGame -= onPauseListener;
    }

    private void onPauseListener(GameData gd)
    {
       showPauseScreen(gd.isPause());
    }

    public void showPauseScreen(bool show)
    {
        activateCanvas(pause, show);
        // An animator speed of 0 freezes UI animations while the pause screen shows; 1 resumes
        // them.
        UIAnim.speed = show ? 0 : 1;
    }
    public void showScreen(Mode currentMode)
    {
        ranking.gameObject.SetActive(false);
        rankingTop.gameObject.SetActive(false);
        // The previous score is 0 until activateRankUI has stored a result; the mirror labels are
        // optional, while the solo labels are written without a check.
        if (currentMode is ModeConfiguration)
        {
            scorePredecent.text = scorePrecedent.ToString();
            if (scorePredecentMirror != null) {
                scorePredecentMirror.text = scorePrecedent.ToString();
            }
            scorePrecedentSolo.text = scorePrecedent.ToString();
            string highScore = PersistanceData.getHighScore().score.ToString();
            topScore.text = highScore;
            if (topScoreMirror != null) {
                topScoreMirror.text = highScore;
            }
            topScoreSolo.text = highScore;
            selectPanel(configuration);
            UIAnim.Play("StartButton_idle");
        }
        else if (currentMode is ModeTuto)
        {
            UIAnim.Play("DeFade");
            selectPanel(gameOverlay);
            // After 0.5 s the coroutine picks a clip from whatever panelShow holds; once
            // EndLoadingFelicitation has cleared it, that clip is "tutoriel".
            StartCoroutine((WaitFadeForAnimTransition(0.5f)));
            foreach (GameOverlayManager gomgr in inGamePanels)
            {
                gomgr.init();
            }
        }
        else if (currentMode is ModeArcade)
        {
            UIAnim.Play("ChargementArcade");
        }
        else if (currentMode is ModeFixe)
        {
            UIAnim.Play("Remediation");
        }
        else if (currentMode is ModeFelicitation)
        {
            // activateRankUI, called next, overwrites this fade target with either the record
            // panel or the felicitation panel.
            selectPanel(felicitation, 0.4f);
            activateRankUI(GameManager.Instance.CurrentGame.PlayerData.Score);
        }
    }

    private void activateRankUI(int scoreActuel) {
        ranking.text = scoreActuel.ToString();
        rankingTop.text = scoreActuel.ToString();
        scorePrecedent = scoreActuel;
        // Ties count as a record: a score of 500 against a stored 500 takes the high-score branch.
        if (scoreActuel >= PersistanceData.getHighScore().score)
        {
            ranking.fontSize = 58;
            rankingTop.fontSize = 58;
            selectPanel(highScore, 0.4f);
        }
        else
        {
            ranking.fontSize = 48;
            rankingTop.fontSize = 48;
            // The event fires only in the non-record branch, so DisplayEndText only updates for
            // normal endings.
            OnShowFelicitationPanel?.Invoke();
            selectPanel(felicitation, 0.4f);
        }
        StartCoroutine(WaitFadeForAnimTransition(1));
        ranking.gameObject.SetActive(true);
        // On tablet the top ranking label stays hidden.
        if (AppManager.Instance.APPLICATION_PLATFORM != PlatformType.Tablette) {
            rankingTop.gameObject.SetActive(true);
        }
    }

    public void TransitionChangementPoubelles()
    {
        Debug.Log("EH HO CEST CENSE APPARAITRE LA");
        UIAnim.Play("TransitionPoubelles");
    }

    public void hideScreen()
    {
        // Null matches no panel, so all ten panels are hidden.
        selectPanel(null);
    }

    [NonSerialized]
    public bool _activeMenu;

    public void showQuitMenu(RectTransform pseudoParent)
    {
        MenuAdminSound_open.Play();
        activateCanvas(quitMenu, true);
        // Copies the rotation of the pressed element so the menu faces the same way.
        quitMenu.transform.rotation = pseudoParent.rotation;
        // QuitPopup reads this flag so a held press does not reopen the menu on every frame.
        _activeMenu = true;
    }

    public void hideQuitMenu()
    {
        MenuAdminSound_close.Play();
        GetComponentInChildren<TableQuitMenu>().Hide();
        activateCanvas(quitMenu, false);
        _activeMenu = false;
    }

    private void selectPanel(CanvasGroup panelToShow)
    {
        foreach (CanvasGroup cg in panels)
        {
            // After this loop only panelToShow, or no panel for null, is visible.
            activateCanvas(cg, cg == panelToShow);
        }
    }

    // ------------------- Transition ----------------
    private void selectPanel(CanvasGroup panelToShow, float delay)
    {
        // Only records the target and starts "Fade"; the panel appears when FinFadeSelectPanel
        // runs.
        panelShow = panelToShow;
        UIAnim.Play("Fade");
    }

    private void activateCanvas(CanvasGroup group, bool state)
    {
        // Hidden groups are also made non-interactable and stop blocking raycasts, so invisible
        // panels do not take touches.
        group.alpha = state ? 1 : 0;
        group.interactable = state;
        group.blocksRaycasts = state;
    }

    public void selectPanelAction(CanvasGroup panelToShow, float delay, Action callback)
    {
        panelShow = panelToShow;
        // Unlike the faded overload, this switches at once and then runs the callback.
        selectPanel(panelToShow);
        callback?.Invoke();
    }
    //----------------------------------------------------------

    IEnumerator WaitFadeForAnimTransition(float waiting) // Attends que l'UI soit en Fade
    {
        yield return new WaitForSeconds(waiting);
        // After the wait, highScore plays "Felicitations", felicitation plays "FinNormale", and
        // anything else, including null, plays "tutoriel".
        if (panelShow == highScore)
        {
            UIAnim.Play("Felicitations");
        }
        else if (panelShow == felicitation)
        {
            UIAnim.Play("FinNormale");
        }
        else
        {
            UIAnim.Play("tutoriel");
        }
    }

    public void FinFadeSelectPanel()
    {
        // Second half of a faded switch: applies the stored target, then fades back in.
        selectPanel(panelShow);
        UIAnim.Play("DeFade");
    }

    public void PlayStartGame()
    {
        PanelConfiguration.Instance.play();
    }

    // ------------ Transition Poubelle ----------------

    public void AnimChangeText(string contenu)
    {
        TransitionT.text = contenu;
        TransitionB.text = contenu;
    }
    public void EndLoadingFelicitation()
    {
        onTimerFillBarEnd?.Invoke();
        UIAnim.Play("idle");
        // Clearing the target makes later fade waits fall through to the tutorial clip.
        panelShow = null;
    }
}
