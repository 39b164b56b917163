/*
 * End screen mode. The conveyors stop and the mode finishes once ModeUIManager signals that its
 * fill bar has ended. stop then reports the finished game over the network, saves the game data
 * and records the player's pseudo and score as a new rank. The flow then returns to
 * ModeConfiguration.
 */
using UnityEngine;


//Score finnal -> statistique -> retour au menu de la salle
public class ModeFelicitation : Mode
{
    bool isTimerFinish = false; 
    public override void play()
    {
        if (isTimerFinish)
        {
            modeFinished();
        }
        
    }

    public override void stopAndNext()
    {
        stop();
        ModeManager.Instance.setMode(new ModeConfiguration());
    }

    public override void init()
    {
        Debug.Log("Mode Felicitation");
        setSpeedRadialConveyor(0);
        setSpeedLinearConveyor(0);
        // The handler only sets a flag, and play polls it, so the mode finishes on the next frame
        // after the event.
        ModeUIManager.onTimerFillBarEnd += handleTimerFillBarEnd;
        ModeUIManager.Instance.showScreen(this);
        base.init();
    }

    public override void stop()
    {
        GameRoomManager.NetSend("finishedGame", null);
        GameManager.Instance.CurrentGame.saveGameDataJson();
        PlayerData playerRank = GameManager.Instance.CurrentGame.PlayerData;
        PersistanceData.saveNewRank(playerRank.Pseudo, playerRank.Score);
        ModeUIManager.onTimerFillBarEnd -= handleTimerFillBarEnd;
    }

    void handleTimerFillBarEnd()
    {
        isTimerFinish = true;
    }

    public override string ToString()
    {
        return "Felicitation";
    }
}
