/*
 * Keeps a JSON snapshot of the current game and rebroadcasts the whole snapshot on every change.
 * It holds state, battery, timer, difficulty, mode, score, life, IMEI and a list of sorted wastes.
 * Start subscribes handlers to game, mode, garbage and configuration events; each handler updates
 * a few fields and calls printGameStateJson, which raises onSendSocketIO with the header
 * "waste_sort". NetworkManager subscribes to that event and sends the text over Socket.IO.
 * Starting a game rebuilds the snapshot, starting a fresh waste list.
 */
using System;
using UnityEngine;

public class NetworkManagerConfiguration : AutoCleanupSingleton<NetworkManagerConfiguration>
{
    public static event Action<string, string> onSendSocketIO;

    /// <summary>
    /// Snapshot sent to the server; replaced by each initGameStateJson call.
    /// </summary>
    private JSONObject gameState;

    /// <summary>
    /// Sort results in the order they happened; recreated empty with each new snapshot.
    /// </summary>
    private JSONObject wasteSorting;

    private void Start()
    {
        GameManager.onStartGame += handleStartGame;
        GameManager.onPauseGame += handlePauseGame;
        ModeManager.onModeChange += handleModeChange;
        GameManager.onStopGame += handleStopGame;
        Garbage.onWrongWasteEnter += handleWasteInBadGarbage;
        Garbage.onGoodWasteEnter += handleWasteInGoodGarbage;
        PanelConfiguration.onPlay += handleChangeDifficulty;

        initGameStateJson();
    }

    private void OnDestroy()
    {
        GameManager.onStartGame -= handleStartGame;
        GameManager.onPauseGame -= handlePauseGame;
        ModeManager.onModeChange -= handleModeChange;
        GameManager.onStopGame -= handleStopGame;
        Garbage.onWrongWasteEnter -= handleWasteInBadGarbage;
        Garbage.onGoodWasteEnter -= handleWasteInGoodGarbage;
        PanelConfiguration.onPlay -= handleChangeDifficulty;
    }

    public void sendSocketIO(string entete, string message)
    {
        if (onSendSocketIO != null)
            onSendSocketIO(entete, message);
    }

    public void initGameStateJson()
    {
        // Fields hold neutral values ("Stop", 0, false, empty strings) until game events fill
        // them.
        gameState = new JSONObject();
        wasteSorting = new JSONObject(JSONObject.Type.ARRAY);
        gameState.AddField("state", "Stop");
        // batteryLevel is a 0–1 fraction, so 0.42 becomes 42; Unity reports -1 when the level is
        // unknown, which gives -100.
        gameState.AddField("battery", SystemInfo.batteryLevel * 100);
        gameState.AddField("timer", 0);
        gameState.AddField("start_timer", false);
        gameState.AddField("difficulty", "");
        gameState.AddField("mode", "");
        gameState.AddField("score", 0);
        gameState.AddField("life", 0);
        gameState.AddField("IMEI", GameConfigFileSingleton.Instance.IMEIData);
        gameState.AddField("waste_sorting", wasteSorting);

        // Sends the fresh snapshot at once, so handleStartGame produces two messages: this reset
        // and then the started state.
        printGameStateJson();
    }

    public void handleWasteInGoodGarbage(Garbage garbage, Waste waste)
    {
        JSONObject jsonObject = new JSONObject();

        // One entry per dropped waste: which waste, whether it was a mistake, its grab time and
        // the bin it went into. The good and bad handlers differ only in the error flag.
        jsonObject.AddField("id_waste", waste.WasteData.WasteID);
        jsonObject.AddField("error", false);
        jsonObject.AddField("time_grab", waste.grabbTime);
        jsonObject.AddField("id_garbage", garbage.GarbageData.Id);

        wasteSorting.Add(jsonObject);

        // Timer, score and life are copied from the current game on each drop, so the server sees
        // them change with every sort.
        gameState.SetField("timer", GameManager.Instance.CurrentGame.GameTimer.timeLeft);
        gameState.SetField("score", GameManager.Instance.CurrentGame.PlayerData.Score);
        gameState.SetField("life", GameManager.Instance.CurrentGame.PlayerData.Life);

        printGameStateJson();
    }

    public void handleWasteInBadGarbage(Garbage garbage, Waste waste)
    {
        JSONObject jsonObject = new JSONObject();
        jsonObject.AddField("id_waste", waste.WasteData.WasteID);
        jsonObject.AddField("error", true);
        jsonObject.AddField("time_grab", waste.grabbTime);
        jsonObject.AddField("id_garbage", garbage.GarbageData.Id);

        wasteSorting.Add(jsonObject);

        gameState.SetField("timer", GameManager.Instance.CurrentGame.GameTimer.timeLeft);
        gameState.SetField("score", GameManager.Instance.CurrentGame.PlayerData.Score);
        gameState.SetField("life", GameManager.Instance.CurrentGame.PlayerData.Life);

        printGameStateJson();
    }

    public void handleStartGame(GameData game)
    {
        initGameStateJson();
        gameState.SetField("state", "Start");
        gameState.SetField("difficulty", game.CurrentSettings.difficulty.ToString());
        gameState.SetField("timer", game.GameTimer.timeLeft);
        printGameStateJson();
    }

    public void handleStopGame(GameData game)
    {
        gameState.SetField("state", "Stop");
        gameState.SetField("timer", game.GameTimer.timeLeft);
        printGameStateJson();
    }

    public void handleStartTimer()
    {
        gameState.SetField("start_timer", true);
        printGameStateJson();
    }

    public void handlePauseGame(GameData gameData)
    {
        // The timer comes from GameManager's current game, not from the gameData argument; the
        // state becomes "Pause" or goes back to "Start".
        gameState.SetField("timer", GameManager.Instance.CurrentGame.GameTimer.timeLeft);
        gameState.SetField("state", gameData.isPause() ? "Pause" : "Start");
        printGameStateJson();
    }

    public void handleChangeDifficulty(GameSettings value)
    {
        gameState.SetField("difficulty", value.difficulty.ToString());
        printGameStateJson();
    }

    public void handleModeChange(Mode value)
    {
        gameState.SetField("mode", value.ToString());
        printGameStateJson();
    }

    public void printGameStateJson()
    {
        // Battery is re-read on every send, so each message carries the level at send time.
        gameState.SetField("battery", SystemInfo.batteryLevel * 100);
        sendSocketIO("waste_sort", gameState.Print());
    }
}
