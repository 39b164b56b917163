/*
 * Tracks the player's combo through five difficulty tiers. Each addStrike fills the current tier's
 * bar by one segment. A full bar moves to the next tier, which changes points per waste, colour
 * and the spawner's interval. resetStrike empties the current bar without losing the tier, after
 * recording the best total as maxStrike. Every change raises a static event for the HUD and torus
 * views and, when anyone listens, sends the values over the network through GameRoomManager.
 */
using System;
using UnityEngine;
using Colyseus;

public class StrikeData {
    [SerializeField]
    private int checkpointID;
    [SerializeField]
    private int strike;
    [SerializeField]
    private int maxStrike;
    [SerializeField]
    private int currentWasteValue;
    [SerializeField]
    private Color currentDifficultyColor;
    [SerializeField]
    private float fromProgression;
    [SerializeField]
    private float toProgression;

    public int CheckpointID { get => checkpointID; }
    public int Strike { get => strike; }
    public int MaxStrike { get => maxStrike; }
    public int CurrentWasteValue { get => currentWasteValue; }
    public Color CurrentDifficultyColor { get => currentDifficultyColor; }
    public float FromProgression { get => fromProgression; }
    public float ToProgression { get => toProgression; }

    [HideInInspector]
    public static event Action<StrikeData> onStrikeChange;
     [HideInInspector]
    public static event Action<StrikeData> onCheckPointStrikeChange;

    private void changeStrikeEvent()
    {
        // The network message is sent only when at least one listener is subscribed.
        if (onStrikeChange != null) {
            onStrikeChange(this);
            GameRoomManager.NetSend("playerChangeStrike", strike);
        }
    }
    private void changeCheckPointStrikeEvent()
    {
        if (onCheckPointStrikeChange != null){
            onCheckPointStrikeChange(this);
            GameRoomManager.NetSend("playerChangeCheckpoint", new { currentStrikeSegments = checkpoints[checkpointID].nbOfSegmentation, currentDifficultColor = checkpoints[checkpointID].difficultyColor.parseForNet() });
        }
    }

    /// <summary>
    /// Tiers in order: the spawn interval falls from 2 s to 1 s, the points rise from 10 to 40, and
    /// the bar needs 6, 6, 8, 8 and then 30 strikes.
    /// </summary>
    private Checkpoint[] checkpoints = {
        new Checkpoint(2f, 10, 6, new Color32(38, 197, 98, 255)),
        new Checkpoint(1.75f, 15, 6, new Color32(238, 238, 116, 255)),
        new Checkpoint(1.5f, 20, 8, new Color32(224, 85, 52, 255)),
        new Checkpoint(1.25f, 30, 8, new Color32(153, 78, 154, 255)),
        new Checkpoint(1f, 40, 30, new Color32(88, 168, 224, 255)),
    };

    public StrikeData() {
        strike = 0;
        maxStrike = 0;
        checkpointID = 0;
        fromProgression = 0;
        toProgression = 0;
        currentWasteValue = checkpoints[0].pointsPerWaste;
        currentDifficultyColor = checkpoints[0].difficultyColor;
        // Needs SpawnerManager.Instance to exist when a StrikeData is built.
        SpawnerManager.Instance.spawnInterval = checkpoints[0].spawnInterval;
        // The checkpoint event comes before the strike event here, so views get the tier colour
        // before the first progression.
        changeCheckPointStrikeEvent();
        changeStrikeEvent();
    }

    public void addStrike() {
        strike++;
        computeStrikeProgression();
        // Progression is computed before the tier check: the 6th strike in tier 0 gives 6/6 = 1,
        // stored as 0, so the bar reads empty as the tier advances.
        if (checkpointID < checkpoints.Length && strike >= checkpoints[checkpointID].nbOfSegmentation) {
            passCheckpoint();
        }
    }

    /// <summary>
    /// Moving past the last index leaves values and colour as they were and sends no event.
    /// </summary>
    private void passCheckpoint() {
        checkpointID++;
        // The strike count starts over in each new tier.
        strike = 0;
        if (checkpointID < checkpoints.Length) {
            currentWasteValue = checkpoints[checkpointID].pointsPerWaste;
            currentDifficultyColor = checkpoints[checkpointID].difficultyColor;
            SpawnerManager.Instance.spawnInterval = checkpoints[checkpointID].spawnInterval;
            changeCheckPointStrikeEvent();
        }
    }

    public void resetStrike() {
        // Total strikes across tiers: tier index 2 with 3 strikes gives 6 + 6 + 3 = 15.
        int strikesPassed = getStrikesPassed(checkpointID, strike);
        if (strikesPassed > maxStrike) {
            maxStrike = strikesPassed;
        }
        strike = 0;
        computeStrikeProgression();
    }

    private void computeStrikeProgression() {
        if (checkpointID < checkpoints.Length) {
            // fromProgression keeps the previous target so listeners know where the last change
            // started.
            fromProgression = toProgression;
            // For example, 3 strikes in an 8-segment tier gives 0.375.
            toProgression = (float)strike / checkpoints[checkpointID].nbOfSegmentation;
            // A full bar is reported as 0, the start of the next tier.
            if (toProgression == 1) {
                toProgression = 0;
            }
            changeStrikeEvent();
        }
    }

    private int getStrikesPassed(int checkpointReached, int strikeProgression) {
        int strikesPassed = strikeProgression;
        for (int i = 0; i < checkpointReached; i++) {
            strikesPassed += checkpoints[i].nbOfSegmentation;
        }
        return strikesPassed;
    }

    public Checkpoint getCheckpoint() {
        return checkpoints[checkpointID];
    }
}
