/*
 * Waiting state between games. init clears any previous settings, and play finishes the mode once
 * the current game has settings again, which leads to ModeTuto.
 */
using UnityEngine;

public class ModeConfiguration : Mode
{
    private int nbPlayers = 1;
    private GameDifficulty.Difficulty difficulty;


    public override void play()
    {
        // play only runs while a current game exists (see ModeManager.Update), so this fires on
        // the first frame that settings are present.
        if (GameManager.Instance.CurrentGame != null && GameManager.Instance.CurrentGame.CurrentSettings != null)
        {
            modeFinished();
        }

    }

    public override void init()
    {
        Debug.Log("Mode Configuration");

        if (GameManager.Instance.CurrentGame != null)
        {
            GameManager.Instance.CurrentGame.deleteSettings();
        }
        ModeUIManager.Instance.showScreen(this);

        base.init();
    }

    public override void stop()
    {

    }

    public override void stopAndNext()
    {
        ModeManager.Instance.setMode(new ModeTuto());
    }

    public override string ToString()
    {
        return "Configuration";
    }
}
