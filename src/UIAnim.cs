using System.Collections;
using System.Collections.Generic;
using UnityEngine;


// Parent abstract class for any UI animation
public abstract class UIAnim : MonoBehaviour
{
    private void Awake()
    {
        PanelConfiguration.onPlayClicked += Trigger;
        ModeManager.onModeChange += resetOnGameFinished;

    }


    private void OnDestroy()
    {
        PanelConfiguration.onPlayClicked -= Trigger;
        ModeManager.onModeChange -= resetOnGameFinished;

    }
    /// <summary>
    /// Reset animation to its original state
    /// </summary>
    public abstract void Reset();

    /// <summary>
    /// Play animation
    /// </summary>
    public abstract void Trigger();

    private void resetOnGameFinished(Mode mode)
    {
        // Animations are reset only when the mode switches to configuration, not on every mode
        // change.
        if(mode is ModeConfiguration)
        {
            Reset();
        }
    }
    /// <summary>
    /// Wait for seconds and callback
    /// </summary>
    /// <param name="t"></param>
    /// <param name="callback"></param>
    /// <returns></returns>
    public IEnumerator WaitForFunction(float t, System.Action callback)
    {
        // WaitForSeconds uses scaled time, so a zero timeScale holds the callback back.
        yield return new WaitForSeconds(t);
        callback();
        yield return null;
    }
}
