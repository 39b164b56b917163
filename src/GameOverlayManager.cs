/*
 * Drives the in-game HUD: score, lives, countdown text and radial timer, game phase, difficulty
 * bars, last wrong waste and a combo border. Each label is updated by a static event from the game
 * objects, subscribed in Start and removed in OnDestroy. init runs every time the overlay is
 * enabled and is also called by ModeUIManager when a tutorial starts; it resets the timer scale
 * and picks between the infinite-lives symbol and the life bars. The combo border's colour follows
 * the current checkpoint, and its fill is animated toward each new strike progression by a
 * coroutine.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class GameOverlayManager : MonoBehaviour
{
    public TextMeshProUGUI score;
    public TextMeshProUGUI lives;
    [SerializeField] private Image timerVisualProgress;
    /// <summary>
    /// The largest timeLeft seen since init; the timer fill is measured against it.
    /// </summary>
    private float baseTime;
    public TextMeshProUGUI wasteError;
    public TextMeshProUGUI chrono;
    public TextMeshProUGUI highScore;
    public TextMeshProUGUI phaseJeu;
    public TextMeshProUGUI multiplicator;
    private float progressionToReach;
    [SerializeField] private Image comboBorder;
    [SerializeField] private Image comboPrecedentBorder;
    [SerializeField] private GameObject livesPrefab;
    [SerializeField] private Transform difficultyContainer;
    [SerializeField] private Image[] difficultyBars;
    [SerializeField] private Image[] LifeBars;

    private void Awake()
    {
        // Replaces the serialized array with every Image under the container;
        // GetComponentsInChildren also includes an Image on the container itself.
        difficultyBars = difficultyContainer.GetComponentsInChildren<Image>();
    }

    void Start()
    {
        // These subscriptions happen in Start, so they are not in place during the first OnEnable.
        TimerUtils.onTimerChange += updateChrono;
        PlayerData.onScoreChange += updateScore;
        PlayerData.onLifeChange += updateLife;
        Mode.onModeStarted += onNewMode;
        PanelConfiguration.onPlay += updateDifficulty;
        StrikeData.onStrikeChange += handleStrikeChange;
        StrikeData.onCheckPointStrikeChange += handleCheckPointStrikeChange;
        // The wrong-waste label is optional; without it, no waste errors are listened to.
        if (wasteError != null) {
            Garbage.onWrongWasteEnter += updateDechet;
            wasteError.text = "Aucune erreur";
        }
        highScore.text = PersistanceData.getHighScore().score.ToString();
        comboBorder.fillAmount = 0;
    }

    private void OnDestroy()
    {
        Garbage.onWrongWasteEnter -= updateDechet;
        TimerUtils.onTimerChange -= updateChrono;
        PlayerData.onScoreChange -= updateScore;
        PlayerData.onLifeChange -= updateLife;
        Mode.onModeStarted -= onNewMode;
        PanelConfiguration.onPlay -= updateDifficulty;
        StrikeData.onStrikeChange -= handleStrikeChange;
        StrikeData.onCheckPointStrikeChange -= handleCheckPointStrikeChange;
    }

    private void OnEnable() 
    {
        // OnEnable runs before Start on first activation, so init runs once before any
        // subscriptions and again on every later re-enable.
        init();
    }

    public void init()
    {
        highScore.text = PersistanceData.getHighScore().score.ToString();
        baseTime = 0;
        timerVisualProgress.fillAmount = 1;
        chrono.text = "00:00";
        // An nbLives of -1 means unlimited lives: the symbol label replaces the life bars.
        if (GameManager.Instance.CurrentGame != null &&
            GameManager.Instance.CurrentGame.CurrentSettings != null &&
            GameManager.Instance.CurrentGame.CurrentSettings.nbLives == -1)
        {
            lives.text = "∞";
            livesPrefab.SetActive(false);
            lives.gameObject.SetActive(true);
        }
        else 
        {
            livesPrefab.SetActive(true);
            lives.gameObject.SetActive(false);
        }
    }

    public void onNewMode(Mode mode)
    {
        phaseJeu.text = mode.ToString();
    }

    public void updateDifficulty(GameSettings settings)
    {
        highScore.text = PersistanceData.getHighScore().score.ToString();
        int difficulty = (int)settings.difficulty;
        // Bars up to and including the difficulty index turn white: difficulty 2 lights bars 0, 1
        // and 2.
        for (int i = 0; i < difficultyBars.Length; ++i) {
            if (i <= difficulty) {
                difficultyBars[i].color = Color.white;
            }            
        }
    }

    public void updateChrono(TimerUtils chrono) {
        // The first tick after init sets the scale: timeLeft 60 makes baseTime 60, so a later 15
        // gives a fill of 0.25.
        if (chrono.timeLeft > baseTime) {
            baseTime = chrono.timeLeft;
        }
        timerVisualProgress.fillAmount = chrono.timeLeft / baseTime;
        this.chrono.text = chrono.getCompteAReboursHUD();
    }

    public void updateDechet(Garbage garbage, Waste waste) {
        wasteError.text = waste.WasteData.Name;
    }

    public void updateScore(int score)
    {
        this.score.text = score.ToString();
    }

    public void updateLife(int lives) {
        // The first lives bars stay visible: 3 lives with 5 bars shows bars 0 to 2 and hides 3 and
        // 4.
        for (int i = 0; i < LifeBars.Length; i++) {
            if (i < lives) {
                LifeBars[i].gameObject.SetActive(true);
            } else {
                LifeBars[i].gameObject.SetActive(false);
            }
        }
    }

    private void handleCheckPointStrikeChange(StrikeData strikeData)
    {
        Checkpoint checkpoint = strikeData.getCheckpoint();
        comboBorder.color = checkpoint.difficultyColor;
        // A new tier starts with an empty border in that tier's colour.
        comboBorder.fillAmount = 0;
    }

    private void handleStrikeChange(StrikeData strikeData)
    {
        float progressionToReach = strikeData.ToProgression;
        // Chooses whether the fill should rise or fall to reach the new target.
        if (comboBorder.fillAmount < progressionToReach) {
            StartCoroutine(LerpCombo(progressionToReach, true));
        } else {
            StartCoroutine(LerpCombo(progressionToReach, false));
        }
    }

    /// <summary>
    /// Moves the fill 0.01 per fixed update, so going from 0 to 0.5 takes about 50 steps; the last
    /// step can pass the target by less than 0.01.
    /// </summary>
    private IEnumerator LerpCombo(float progressionToReach, bool add) {
        if (add) {
            while (comboBorder.fillAmount < progressionToReach) {
                comboBorder.fillAmount += 0.01f;
                yield return new WaitForFixedUpdate();
            }
        } else {
            while (comboBorder.fillAmount > progressionToReach) {
                comboBorder.fillAmount -= 0.01f;
                yield return new WaitForFixedUpdate();
            }
        }
    }
}
