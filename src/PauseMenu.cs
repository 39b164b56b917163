/*
 * Button handlers for the pause menu: pause or resume through GameManager, or quit the game.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseMenu : MonoBehaviour
{
    public void pauseGame(bool pause)
    {
        GameManager.Instance.launchPauseGame(pause);
    }

    public void quitGame()
    {
        // Hides the pause screen first, which also restores the animator speed, before stopping
        // the game.
        ModeUIManager.Instance.showPauseScreen(false);
        Debug.Log("quit");
        GameManager.Instance.launchStopGame();
    }
}
