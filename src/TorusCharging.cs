using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Animates a combo ring toward the latest streak progression over lerpDuration seconds.
/// </summary>
public abstract class TorusCharging : MonoBehaviour
{
    private float lerpDuration = 0.5f;
    private float time;
    private float progressionToReach;
    private float actualProgression;
    private bool isCharging;

    protected abstract void setProgression(float progression);
    protected abstract void setColor(Color color);

    protected virtual void Awake()
    {
        StrikeData.onStrikeChange += handleStrikeChange;
        StrikeData.onCheckPointStrikeChange += handleCheckPointStrikeChange;
    }

    protected virtual void OnDestroy()
    {
        StrikeData.onStrikeChange -= handleStrikeChange;
        StrikeData.onCheckPointStrikeChange -= handleCheckPointStrikeChange;
    }

    /// <summary>
    /// Resets the lerp start to 0 because the ring restarts empty for the new stage.
    /// </summary>
    protected virtual void handleCheckPointStrikeChange(StrikeData strikeData)
    {
        setColor(strikeData.CurrentDifficultyColor);
        actualProgression = 0;
    }

    /// <summary>
    /// Restarts the lerp from the value drawn so far, so a lerp still running goes on from there.
    /// </summary>
    private void handleStrikeChange(StrikeData strikeData)
    {
        if (isCharging)
        {
            actualProgression = Mathf.Lerp(actualProgression, progressionToReach, time / lerpDuration);
        }
        isCharging = true;
        progressionToReach = strikeData.ToProgression;
        time = 0;
    }

    /// <summary>
    /// The final frame before the else may not reach the target exactly; the else snaps the stored
    /// value and draws it.
    /// </summary>
    void Update()
    {
        if (isCharging) {
            if (time < lerpDuration)
            {
                setProgression(Mathf.Lerp(actualProgression, progressionToReach, time / lerpDuration));
                time += Time.deltaTime;
            }
            else
            {
                actualProgression = progressionToReach;
                setProgression(actualProgression);
                isCharging = false;
            }   
        }
    }
}
