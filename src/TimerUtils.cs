/*
 * Counts down a game time: totalTime is the allowance, timeSpawn the elapsed seconds, and their
 * difference is the time left. updateTimer must be called every frame. It adds Time.deltaTime
 * unless the game is paused, raises the static onTimerChange, sends the getDigital text to the
 * room, and raises onTimerFinish once time is up. The constructor subscribes to pause and
 * checkpoint events, which releaseTimer must undo.
 */
using System;
using UnityEngine;

public class TimerUtils
{
    public bool isTimerLaunch;
    public float totalTime;
    public float timeLeft;
    private float timeSpawn;
    private bool isTimerPause;

    public TimerUtils(float nbSecondes)
    {
        GameManager.onPauseGame += handlePauseGame;

        StrikeData.onCheckPointStrikeChange += handleCheckPointStrikeChange;

        timeSpawn = 0;
        totalTime = nbSecondes;
        timerChanged(this);
        GameRoomManager.NetSend("playerTimer", getDigital());
    }

    private void handlePauseGame(GameData gameData)
    {
        isTimerPause = gameData.isPause();
    }

    private void handleCheckPointStrikeChange(StrikeData strikeData)
    {
        increaseTimer(20);
    }

    /// <summary>
    /// Called when the game that owns this timer is replaced: the timer stops following the
    /// events, so it no longer sends its time to the room.
    /// </summary>
    public void releaseTimer()
    {
        GameManager.onPauseGame -= handlePauseGame;
        StrikeData.onCheckPointStrikeChange -= handleCheckPointStrikeChange;
    }

    /// <summary>
    /// C# % keeps the sign of the dividend, so with 125.4 seconds left Seconde is 5 and Minutes is
    /// 2, while with −3 left they are −3 and −1.
    /// </summary>
    public float Seconde => Mathf.Floor((totalTime - timeSpawn) % 60);

    public float Minutes => Mathf.Floor((totalTime - timeSpawn) / 60);

    //augmentation du timer de X sec
    public void increaseTimer(float increaseTime)
    {
        // Unlike decreaseTimer, this does not raise onTimerChange, so listeners see the new time
        // on the next updateTimer.
        totalTime += increaseTime;
        GameRoomManager.NetSend("playerTimer", getDigital());
    }

    public void decreaseTimer(float decreaseTime)
    {
        totalTime -= decreaseTime;
        timerChanged(this);
        GameRoomManager.NetSend("playerTimer", getDigital());
    }

    public void modifyTimeLeft(float seconds)
    {
        // Adds to the elapsed time, so a positive value shortens the time left.
        timeSpawn += seconds;
    }

    public bool isTimerEnded()
    {
        return totalTime - timeSpawn <= 0;
    }

    public void stopTimer()
    {
        // Time left becomes −timeSpawn, so with non-negative elapsed time the next unpaused
        // updateTimer ends the timer.
        totalTime = 0;
    }

    [HideInInspector]
    public static event Action<TimerUtils> onTimerChange;
    private void timerChanged(TimerUtils timer)
    {
        if (onTimerChange != null)
            onTimerChange.Invoke(timer);
    }

    [HideInInspector]
    public static event Action onTimerFinish;
    private void timerFinished()
    {
        if (onTimerFinish != null)
            onTimerFinish.Invoke();
    }

    public void initTimer(float initTimer)
    {
        // timeSpawn is kept, so the time left is initTimer minus the seconds already elapsed.
        totalTime = initTimer;
        GameRoomManager.NetSend("playerTimer", getDigital());
    }

    //retourn un String avec le Compte à rebours de la game
    public string getCompteARebours()
    {
        float minute = Minutes;
        float seconde = Seconde;
        var compte = "";
        // Both parts are non-negative only while the time left is at least 0, so exactly 0 shows
        // "00 min 00 sec". Any negative time left, e.g. −0.5 giving Minutes −1, shows the end text
        // and sets timeLeft to 0.
        if (Minutes >= 0 && Seconde >= 0)
        {
            compte = string.Format("{0} min {1} sec", minute.ToString("00"), seconde.ToString("00"));
        }
        else if (totalTime - timeSpawn <= 0)
        {
            timeLeft = 0;
            compte = "Partie terminée !";
        }

        return compte;
    }

    public string getDigital()
    {
        float minute = Minutes;
        float seconde = Seconde;
        var compte = "";
        if (Minutes >= 0 && Seconde >= 0)
        {
            compte = $"{minute.ToString("00")}:{seconde.ToString("00")}";
        }
        else if (totalTime - timeSpawn <= 0)
        {
            timeLeft = 0;
            compte = "Fin";
        }

        return compte;
    }

    //retourn un String avec le Compte à rebours de la game
    public string getCompteAReboursHUD()
    {
        float minute = Minutes;
        float seconde = Seconde;
        var compte = "";
        if (Minutes >= 0 && Seconde >= 0)
        {
            compte = $"{minute.ToString("00")}m{seconde.ToString("00")}";
        }
        else if (totalTime - timeSpawn <= 0)
        {
            timeLeft = 0;
            compte = "Fin";
        }

        return compte;
    }

    public void updateTimer()
    {
        if (!isTimerPause)
        {
            timeSpawn += Time.deltaTime;
            timeLeft = totalTime - timeSpawn;
            timerChanged(this);
            GameRoomManager.NetSend("playerTimer", getDigital());

            // There is no guard, so onTimerFinish is raised on every unpaused call once time is
            // up.
            if (isTimerEnded())
            {
                timerFinished();
            }
        }
    }
}
