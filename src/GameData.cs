/*
 * Holds one game's state: its settings, the player's lives and score, a 90-second timer and a
 * play, pause or stop state. Each instance subscribes to PanelConfiguration.onPlay, which resets
 * lives and timer. GameManager therefore calls release before dropping an instance. At game end,
 * saveGameDataJson appends a record with the score, end reason and every sorting action to the
 * persisted statistics file.
 */
using UnityEngine;
using System;


[Serializable] public class GameData
{
    private GameSettings currentSettings;
    
    [SerializeField] private PlayerData playerData;
    
    [SerializeField] private TimerUtils gameTimer;

    private GameState currentState;

    public GameSettings CurrentSettings => currentSettings;
    public PlayerData PlayerData => playerData;
    public TimerUtils GameTimer { get => gameTimer; set => gameTimer = value; }

    public GameData() {
        currentState = GameState.STOP;
        currentSettings = new GameSettings();
        currentSettings.difficulty = GameDifficulty.Difficulty.NONE;
        playerData = new PlayerData(3);
        gameTimer = new TimerUtils(90f); 
        // Every GameData created subscribes to onPlay until release.
        PanelConfiguration.onPlay += changeGameSettings;
        // On the tablet platform the game is forced to a single player, both here and whenever
        // settings are replaced.
        if(AppManager.Instance.APPLICATION_PLATFORM == PlatformType.Tablette){
            currentSettings.nbPlayers = 1;
        }
    }
    #region players, AI, Timer
    // Changements des parametres de jeu (Almost useless)
    public void changeGameSettings(GameSettings gameSettings)
    {
        // The caller's GameSettings instance is kept by reference, so forcing nbPlayers to 1 also
        // changes the caller's object.
        currentSettings = gameSettings;
        if(AppManager.Instance.APPLICATION_PLATFORM == PlatformType.Tablette){
            currentSettings.nbPlayers = 1;
        }
        playerData.initLife(3);
        gameTimer.initTimer(90f);
    }

    /// <summary>
    /// Called when a new game replaces this one: it and its timer stop following the static events.
    /// </summary>
    public void release()
    {
        PanelConfiguration.onPlay -= changeGameSettings;
        gameTimer.releaseTimer();
    }
    #endregion


    #region State Manipulation
    public void changeState(GameState gameState) {
        currentState = gameState;
    }

    public bool isPause() {
        return currentState == GameState.PAUSE;
    }

    public bool isGameFinish() {
        // The game ends once lives drop to zero or below, or once the timer has run out.
        return playerData.Life <= 0 || gameTimer.isTimerEnded();
    }
    #endregion

    #region save in Json

    public void saveGameDataJson(){
        JSONObject statistics = PersistanceData.ReadStatistiqueDataFromFile();

        // Get games object
        JSONObject games = statistics.GetField("games");

        JSONObject objGame = new JSONObject(JSONObject.Type.OBJECT);
        JSONObject wasteSortingList = new JSONObject(JSONObject.Type.ARRAY);
        JSONObject wasteSorting = new JSONObject(JSONObject.Type.OBJECT);
        
        
        objGame.AddField("pseudo",this.playerData.Pseudo);
        objGame.AddField("id_gameConfig",GameConfigFileSingleton.Instance.GameConfigData.GetField("_id").str);
        objGame.AddField("score",this.playerData.Score);
        objGame.AddField("max_strike",this.playerData.StrikeData.MaxStrike);
        // Lives take priority over time: no lives left gives Errors even if the timer also ended.
        // Otherwise an ended timer gives Time_out, and anything else gives Stop.
        objGame.AddField("type_end",this.playerData.Life <= 0 ? "Errors" :  this.gameTimer.isTimerEnded() ? "Time_out" : "Stop");

        objGame.AddField("nbr_waste_sorting",this.playerData.ActionList.Count);

        objGame.AddField("waste_sorting",wasteSortingList);

        for (int w = 0; w < this.playerData.ActionList.Count; w++)
        {
            wasteSorting.AddField("id_waste",this.playerData.ActionList[w].Waste.WasteData.WasteID);
            wasteSorting.AddField("id_garbage",this.playerData.ActionList[w].Garbage.GarbageData.Id);
            wasteSorting.AddField("time_grab",this.playerData.ActionList[w].Waste.grabbTime.ToString());
            wasteSorting.AddField("error",this.playerData.ActionList[w].Error);

            wasteSortingList.Add(wasteSorting);
            // Starting a new object after each Add keeps every action in its own entry instead of
            // piling fields into one.
            wasteSorting = new JSONObject(JSONObject.Type.OBJECT);
        }
        // The game record is appended to the existing games array, and the whole statistics
        // document is written back to file.
        games.Add(objGame);

        statistics.SetField("games",games);

        PersistanceData.WriteStatistiqueDataToFile(statistics.ToString());

    }
    #endregion

    
    public void deleteSettings()
    {
        currentSettings = null;
    }
}
