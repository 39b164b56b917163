/*
 * Owns the single current Mode and switches between modes. Start subscribes to game start, pause
 * and stop, to network next-mode requests and to mode completion, then enters ModeConfiguration.
 * Update calls play on the current mode each frame while a game exists. Every switch goes through
 * setMode, which releases the outgoing mode from its waste counter before the new mode is
 * initialised.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class ModeManager : AutoCleanupSingleton<ModeManager>
{
    Mode currentMode;

    public Mode CurrentMode { get => currentMode; }
    #region events
    [HideInInspector]
    public static event Action<Mode> onModeChange;
    #endregion


    public void changedMode(Mode mode)
    {
        if (onModeChange != null)
        {
            onModeChange(mode);
        }
    }
    void Start()
    {
        //EVENT SUBSCRIBE
        GameManager.onStartGame += handleStartGame;
        GameManager.onPauseGame += handlePauseGame;
        GameManager.onStopGame += handleStopGame;
        NetworkManager.onNextMode += handleNextMode;
        Mode.onModeIsFinish += handleModeFinish;

        setMode(new ModeConfiguration());
    }

    void Update()
    {
        if (GameManager.Instance.CurrentGame != null)
        {
            currentMode.play();
        }


    }

    void OnDestroy()
    {
        GameManager.onStartGame -= handleStartGame;
        GameManager.onPauseGame -= handlePauseGame;
        GameManager.onStopGame -= handleStopGame;
        NetworkManager.onNextMode -= handleNextMode;
        Mode.onModeIsFinish -= handleModeFinish;
        currentMode?.release();
    }

    //Event handle
    void handleStartGame(GameData gameData)
    {
        Debug.Log("Start Game");
        setMode(new ModeArcade());
    }

    void handlePauseGame(GameData gameData)
    {
        currentMode.pause(gameData);
    }

    /// <summary>
    /// Stopping the game jumps straight to configuration instead of following the chain that
    /// stopAndNext would take.
    /// </summary>
    void handleStopGame(GameData gameData)
    {
        currentMode.stop();
        setMode(new ModeConfiguration());
    }

    void handleNextMode()
    {
        currentMode.stopAndNext();
    }

    /// <summary>
    /// The mode passed in is ignored; whichever mode is current is advanced.
    /// </summary>
    void handleModeFinish(Mode mode)
    {
        currentMode.stopAndNext();
    }

    public void setModeAfterDelay(Mode mode,float delay)
    {
        StartCoroutine(delayCoroutine(mode, delay));
    }

    IEnumerator delayCoroutine(Mode mode, float delay)
    {
        yield return new WaitForSeconds(delay);
        setMode(mode);
    }

    /// <summary>
    /// Order: release the old mode, init the new one, then announce it locally and over the network
    /// by its ToString name, for example "Challenge" for arcade. setMode does not call stop itself;
    /// stopAndNext does that before calling here.
    /// </summary>
    public void setMode(Mode newMode)
    { 
        currentMode?.release();
        currentMode = newMode;
        currentMode.init();
        changedMode(currentMode);
        GameRoomManager.NetSend("playerMode",currentMode.ToString());
    }
}
