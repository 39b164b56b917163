/*
 * Timed challenge mode. init sets the linear conveyor to 0.5, subscribes to timer, life, bin and
 * ground events, clears wastes and hands, and starts spawning after 6 seconds. A good sort records
 * an action, adds a strike and adds the waste's points. A wrong sort resets the strike and costs a
 * life unless lives are unlimited (-1). The mode finishes when the timer ends or lives reach zero,
 * and stopAndNext hands over to ModeFixe after a 3.5-second break.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class ModeArcade : Mode
{
    public override void play()
    {
        // The timer only advances once it has been launched and while the game is not over; init
        // leaves it unlaunched.
        if (GameManager.Instance.CurrentGame.GameTimer.isTimerLaunch && !GameManager.Instance.CurrentGame.isGameFinish())
        {
            GameManager.Instance.CurrentGame.GameTimer.updateTimer();
        }
    }

    public override void stopAndNext()
    {
        stop();
        //MAKE THE PLAYER TAKE A PAUSE
        ModeManager.Instance.setModeAfterDelay(new ModeFixe(), 3.5f);
    }

    public override void init()
    {
        Debug.Log("Mode Arcade");
        setSpeedLinearConveyor(0.5f);

        TimerUtils.onTimerFinish += handleTimerFinish;
        PlayerData.onLifeChange += handleLifeFinish;

        Garbage.onGoodWasteEnter += wasteEnterOnGoodGarbage;
        Garbage.onWrongWasteEnter += wasteEnterOnBadGarbage;
        Ground.onWasteEnterGroundEvent += wasteEnterOnGround;
        SpawnerManager.Instance.cleanAllWastesInScene();
        GameManager.Instance.CurrentGame.GameTimer.isTimerLaunch = false;
        GameManager.Instance.CurrentGame.CurrentSettings.difficulty.ToString().ToLower();
        RaycastManager.Instance.clearHands();
        SpawnerManager.Instance.ClearDifficultyData();
        SpawnerManager.Instance.startWastesSpawnsAfterSeconds(6);

        ModeUIManager.Instance.showScreen(this);

        // base.init raises onModeStarted only after every subscription and the spawn start are in
        // place.
        base.init();
    }

    /// <summary>
    /// Removes every subscription made in init. Without this, the handlers would stay attached to
    /// the static events and keep scoring after the mode is replaced.
    /// </summary>
    public override void stop()
    {
        TimerUtils.onTimerFinish -= handleTimerFinish;
        PlayerData.onLifeChange -= handleLifeFinish;
        Garbage.onGoodWasteEnter -= wasteEnterOnGoodGarbage;
        Garbage.onWrongWasteEnter -= wasteEnterOnBadGarbage;
        Ground.onWasteEnterGroundEvent -= wasteEnterOnGround;
        SpawnerManager.Instance.cleanAllWastesAndStopSpawn();
        SpawnerManager.Instance.UnsuscribeExceptionSpawn();
        RaycastManager.Instance.clearHands();
    }

    void handleLifeFinish(int life)
    {
        if (life <= 0)
        {
            modeFinished();
        }
    }

    void handleTimerFinish()
    {
        modeFinished();
    }

    public void wasteEnterOnGoodGarbage(Garbage garbage, Waste waste)
    {
        int lastScore = GameManager.Instance.CurrentGame.PlayerData.Score;
        GameManager.Instance.CurrentGame.PlayerData.addAction(new ActionPlayer(waste, garbage, false));
        GameManager.Instance.CurrentGame.PlayerData.StrikeData.addStrike();
        GameManager.Instance.CurrentGame.PlayerData.addScore(waste.ScorePoint);

        // Bin places are reshuffled each time the score crosses a multiple of 300. For example,
        // 280 + 40 = 320 gives ScoreOn300 = 1; since 320 ≥ 300 and 280 < 300, the reshuffle fires.
        // A further 320 + 10 = 330 does not fire, because lastScore is already 320.
        int ScoreOn300 =(int)(GameManager.Instance.CurrentGame.PlayerData.Score/300f);
        if (ScoreOn300 > 0 && GameManager.Instance.CurrentGame.PlayerData.Score >= 300*ScoreOn300 && lastScore < 300*ScoreOn300)
        {
            GarbageGameManager.Instance.HandleRandomGarbagesPlaces();
        }
    }

    public void wasteEnterOnBadGarbage(Garbage garbage, Waste waste)
    {
        GameManager.Instance.CurrentGame.PlayerData.addAction(new ActionPlayer(waste, garbage, true));
        GameManager.Instance.CurrentGame.PlayerData.StrikeData.resetStrike();

        if (GameManager.Instance.CurrentGame.CurrentSettings.nbLives != -1)
        {
            GameManager.Instance.CurrentGame.PlayerData.addLife(-1);
        }
    }

    public void wasteEnterOnGround(Waste waste)
    {
        GameManager.Instance.CurrentGame.PlayerData.StrikeData.resetStrike();
    }

    public override string ToString()
    {
        return "Challenge";
    }
}
