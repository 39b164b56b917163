/*
 * Owns the current GameData and turns configuration, network and game-room requests into game
 * lifecycle events. Starting from the panel or the network replaces the current game, releasing
 * the old one first. launchArcadeGame then applies the difficulty, notifies the room and raises
 * onStartGame. Pause and stop requests update the state and raise onPauseGame or onStopGame.
 * Stopping also saves the ranking and statistics when at least one sorting action was made.
 */
using System.Collections.Generic;
using UnityEngine;
using System;



public class GameManager : AutoCleanupSingleton<GameManager>
{
    private GameData currentGame;
    public GameData CurrentGame => currentGame;

    private List<GameData> listGameData = new List<GameData>();
    public List<GameData> ListGameData => listGameData;
    
    
    #region Starts
    [HideInInspector] public static event System.Action<GameData> onStartGame;
    private void startGame(GameData game)
    {
        if (onStartGame != null) {
            onStartGame.Invoke(game);
        }
    }
    #endregion

    #region Pause
    [HideInInspector] public static event System.Action<GameData> onPauseGame;
    public void pauseGame(GameData game)
    {
        if (onPauseGame != null) {
            onPauseGame.Invoke(game);
        }
    }
    #endregion

    #region Stops
    [HideInInspector] public static event System.Action<GameData> onStopGame;
    private void stopGame(GameData game)
    {
        if (onStopGame != null) {
            onStopGame(game);
        }
    }
    #endregion

    void Start() {
        NetworkManager.onPauseGame += launchPauseGame;
        GameRoomManager.OnPauseGame += launchPauseGame;
        NetworkManager.onStopGame += launchStopGame;
        GameRoomManager.OnStopGame += launchStopGame;
        PanelConfiguration.onPlay += initGameData;
        NetworkManager.onStartGame += launchGameFromNetwork;
        
    }

    void OnDestroy() {
        NetworkManager.onPauseGame -= launchPauseGame;
        GameRoomManager.OnPauseGame -= launchPauseGame;
        NetworkManager.onStopGame -= launchStopGame;
        GameRoomManager.OnStopGame -= launchStopGame;
        PanelConfiguration.onPlay -= initGameData;
        NetworkManager.onStartGame -= launchGameFromNetwork;
        // Releasing on destroy unhooks the last game from onPlay, so the static event holds no
        // handler of it.
        currentGame?.release();
    }


    // Initialisation d'une nouvelle Game (aka Jeu)
    public void initGameData(GameSettings settings)
    {
        // The old game is released before being replaced; otherwise it would still react to
        // onPlay.
        currentGame?.release();
        currentGame = new GameData();
        currentGame.changeGameSettings(settings);
        currentGame.changeState(GameState.PLAY);
    }

    public void initGameDataBeforeDifficulty(){
        currentGame?.release();
        currentGame = new GameData();
        currentGame.changeState(GameState.PLAY);
    }
    
    
    #region launch Play, Pause and Stop
    
    /// <summary>
    /// Requires currentGame to exist. The settings become fresh defaults with only the difficulty
    /// set, so nbPlayers returns to 1.
    /// </summary>
    public void launchArcadeGame(GameDifficulty.Difficulty difficulty){
        GameSettings gs = new GameSettings();
        gs.difficulty = difficulty;
        currentGame.changeGameSettings(gs);
        currentGame.changeState(GameState.PLAY);
        
        GameRoomManager.NetSend("playerDifficulty", (int)difficulty);
        
        startGame(currentGame);
    }
    
    /// <summary>
    /// A network start gets a fresh game and then takes the same arcade path. The int is cast to
    /// the difficulty enum without a range check.
    /// </summary>
    private void launchGameFromNetwork(int difficulty)
    {
        initGameDataBeforeDifficulty();
        launchArcadeGame((GameDifficulty.Difficulty)difficulty);
    }

    public void launchPauseGame(bool isPause)
    {
        if (isPause) {
            currentGame.changeState(GameState.PAUSE);
        } else {
            currentGame.changeState(GameState.PLAY);
        }
        
        pauseGame(currentGame);
    }

    public void launchStopGame()
    {
        // A game with no sorting action is neither ranked nor saved to the statistics.
        if(currentGame.PlayerData.ActionList.Count > 0){
            PersistanceData.saveNewRank(currentGame.PlayerData.Pseudo, currentGame.PlayerData.Score);
            GameManager.Instance.CurrentGame.saveGameDataJson();
        }
        
        currentGame.changeState(GameState.STOP);

        GameRoomManager.NetSend("finishedGame", null);

        stopGame(currentGame);
    }
    #endregion
}
