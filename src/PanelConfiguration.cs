/*
 * Holds the game settings chosen on the configuration panel and sends them out. Start subscribes
 * to three toggle groups and a single toggle, then one frame later copies their current selections
 * into gameSettings. Each later change overwrites one field by looking up the reported index in an
 * option table. playPressed only plays the start feedback; play alone sends the settings through
 * the static onPlay event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PanelConfiguration : AutoCleanupSingleton<PanelConfiguration>
{

    [SerializeField] private NotifyingToggleGroup publicToggleGroup;
    [SerializeField] private NotifyingToggleGroup difficultyToggleGroup;
    [SerializeField] private NotifyingToggleGroup nbPlayerToggleGroup;
    [SerializeField] private Toggle nbLivesToggleGroup;

    [SerializeField] private AudioSource buttonSource;
    [SerializeField] private AudioSource sidesSource;

    [SerializeField] private Animator UIAnim;

    [SerializeField] private GameObject nbPlayerGOTop;
    [SerializeField] private GameObject nbPlayerGOBot;

    GameSettings gameSettings = new GameSettings();

    /// <summary>
    /// These option tables are indexed by toggle position. Audience index 0 gives isKid true,
    /// player index 1 gives 3 players, and the lives toggle gives 3 when off and -1 when on.
    /// </summary>
    bool[] isKidOptions = {true, false};
    int[] nbPlayersOptions = {2,3,4};
    int[] nbLivesOptions = {3, -1};
    

    public static event Action onPlayClicked;
    public static event Action<GameSettings> onPlay;

    void Awake()
    {
        
        
    }

    IEnumerator Start()
    {
        publicToggleGroup.onValueChanged += selectPublic;
        difficultyToggleGroup.onValueChanged += selectDifficulty;
        nbPlayerToggleGroup.onValueChanged += selectNbPlayers;
        nbLivesToggleGroup.onValueChanged.AddListener(selectNbLives);


        // Waiting one frame lets the toggle groups run their own Start and set ActiveToggleIndex
        // before it is read here.
        yield return null;
        gameSettings.isKid = isKidOptions[publicToggleGroup.ActiveToggleIndex];
        // The toggle index is cast straight to the enum, so the toggle order must match the enum's
        // order.
        gameSettings.difficulty = (GameDifficulty.Difficulty)difficultyToggleGroup.ActiveToggleIndex;
        gameSettings.nbPlayers = nbPlayersOptions[nbPlayerToggleGroup.ActiveToggleIndex];
        gameSettings.nbLives = nbLivesOptions[nbLivesToggleGroup.isOn ? 1 : 0];
    }

    void selectPublic(int opt) => gameSettings.isKid = isKidOptions[opt];
    void selectDifficulty(int opt) => gameSettings.difficulty = (GameDifficulty.Difficulty)opt;
    void selectNbPlayers(int opt) => gameSettings.nbPlayers = nbPlayersOptions[opt];
    /// <summary>
    /// The bool argument is not used; the toggle's isOn is read instead and holds the same value.
    /// </summary>
    void selectNbLives(bool opt) => gameSettings.nbLives = nbLivesOptions[nbLivesToggleGroup.isOn ? 1 : 0];

    void OnDestroy()
    {
        publicToggleGroup.onValueChanged -= selectPublic;
        difficultyToggleGroup.onValueChanged -= selectDifficulty;
        nbPlayerToggleGroup.onValueChanged -= selectNbPlayers;
        nbLivesToggleGroup.onValueChanged.RemoveListener(selectNbLives);
    }

    public void playPressed()
    {
        onPlayClicked?.Invoke();
        buttonSource.Play();
        sidesSource.PlayDelayed(0.3f);
        UIAnim.Play("StartPlay");

    }

    public void play()
    {
        onPlay?.Invoke(gameSettings);
    }

}
