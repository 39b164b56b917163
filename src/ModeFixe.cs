/*
 * Remediation round. The conveyors stop and up to five of the player's wrong wastes are spawned
 * again from their IDs. The round ends once all of them are destroyed; stop then adds the current
 * game to the game list, and ModeFelicitation follows.
 */
using System.Collections.Generic;
using UnityEngine;


public class ModeFixe : Mode
{
    bool modeIsLaunching = false;
    public override void play()
    {
        if (wasteOnMode <= 0 && modeIsLaunching)
        {
            modeFinished();
        }
    }

    public override void stopAndNext()
    {
        stop();
        ModeManager.Instance.setMode(new ModeFelicitation());
    }

    public override void init()
    {
        Debug.Log("Mode fixe");
        modeIsLaunching = true;
        setSpeedRadialConveyor(0);
        setSpeedLinearConveyor(0);

        List<Waste> playerDataMistakes = GameManager.Instance.CurrentGame.PlayerData.getAllErrorPlayer();
        // For example, 8 mistakes keep only the first 5. With no mistakes the count stays at 0 and
        // play finishes on the first frame.
        if (playerDataMistakes.Count > 5)
        {
            playerDataMistakes = playerDataMistakes.GetRange(0, 5);
        }
        wasteOnMode = playerDataMistakes.Count;

        List<Waste> wastesToSpawns = new List<Waste>();
        for (int i = 0; i < playerDataMistakes.Count; i++)
        {
            // A fresh waste is loaded by its ID instead of reusing the recorded instance.
            wastesToSpawns.Add(WasteGameManager.Instance.loadWaste(playerDataMistakes[i].WasteData.WasteID));
        }
        SpawnerManager.Instance.spawnListWaste(2.2f, wastesToSpawns, true, true);
        ModeUIManager.Instance.showScreen(this);

        base.init();
    }

    public override void stop()
    {
        modeIsLaunching = false;
        GameManager.Instance.ListGameData.Add(GameManager.Instance.CurrentGame);


    }

    public override string ToString()
    {
        return "Remediation";
    }
}
