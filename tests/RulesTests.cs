/*
 * Checks the game's rules one at a time against the shared servers of the engine collection. Tests
 * that touch files, events or singletons first call Game.Setup, which ends any earlier run and
 * gives a fresh device folder. They finish with Game.End, or with EndDestroying where a singleton
 * was made with no scene loaded. Strike stages are traced through their side effects on the
 * spawner and on a timer made beforehand.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Difficulty = GameDifficulty.Difficulty;
using USM = UnityEngine.SceneManagement.SceneManager;

[Collection("engine")]
public class RulesTests
{
    readonly Servers servers;
    public RulesTests(Servers servers) => this.servers = servers;

    // Singletons made with no scene loaded are inert strays that later tests would find: destroyed here.
    static void EndDestroying(params Component[] strays)
    {
        // The whole GameObject goes, not only the component, so no stray object is left for the
        // next test to find.
        foreach (var stray in strays) Object.DestroyImmediate(stray.gameObject);
        Game.End();
    }

    // A component of the scene that asks for two managers in its Awake, before theirs has run.
    class EarlyReader : MonoBehaviour
    {
        /// <summary>
        /// The values are discarded: reading Instance from this Awake is the test, as it runs
        /// before the managers' own Awake.
        /// </summary>
        void Awake() { _ = NetworkStateManager.Instance; _ = WasteManager.Instance; }
    }

    [Fact]
    public void ManagersAskedForBeforeTheirAwakeStayTheInstance()
    {
        Game.Setup(servers);
        NetworkStateManager network = null;
        WasteManager wastes = null;
        USM.BuildIn("Managers", () =>
        {
            Host.Add<EarlyReader>("Reader");
            network = Host.Add<NetworkStateManager>("NetworkStateManager");
            wastes = Host.Add<WasteManager>("WasteManager");
        });
        Game.Frame();
        // Both managers must exist and be the same objects that Instance returns, not ones the
        // early reader caused to be made.
        Assert.True(network != null && wastes != null);
        Assert.Same(network, NetworkStateManager.Instance);
        Assert.Same(wastes, WasteManager.Instance);
        Game.End();
    }

    [Fact]
    public void StrikeStagesRaiseValueColourIntervalAndTimeAndTheBestStreakSpansThem()
    {
        Game.Setup(servers);
        var strike = new StrikeData();
        var timer = new TimerUtils(90);
        // Three strikes fill half the stage (ToProgression 0.5), and six reach checkpoint 1, with
        // the strike count and progression back at 0.
        for (int i = 0; i < 3; i++) strike.addStrike();
        Assert.Equal(0.5f, strike.ToProgression);
        for (int i = 0; i < 3; i++) strike.addStrike();
        Assert.Equal((1, 0, 15, 0f), (strike.CheckpointID, strike.Strike, strike.CurrentWasteValue, strike.ToProgression));
        Assert.Equal((Color)new Color32(238, 238, 116, 255), strike.CurrentDifficultyColor);
        // Reaching the stage also changes the spawner's interval to 1.75 s. The timer made with 90
        // s now reads 01:50, so the stage adds 20 s to a timer that already exists.
        Assert.Equal(1.75f, AutoCleanupSingleton<SpawnerManager>.Instance.spawnInterval);
        Assert.Equal("01:50", timer.getDigital());
        for (int i = 0; i < 3; i++) strike.addStrike();
        strike.resetStrike();
        // Six strikes to reach the stage plus three more, then a reset, leave a best streak of 9
        // spanning both stages.
        Assert.Equal((9, 0f), (strike.MaxStrike, strike.ToProgression));
        for (int i = 0; i < 6 + 8 + 8 + 30 + 2; i++) strike.addStrike();
        strike.resetStrike();
        Assert.Equal((5, 60), (strike.CheckpointID, strike.MaxStrike));
        // The SpawnerManager instance was made with no scene loaded, so it is destroyed here.
        EndDestroying(AutoCleanupSingleton<SpawnerManager>.Instance);
    }

    [Theory]
    [InlineData(90, "01:30", "01m30")]
    [InlineData(95.2f, "01:35", "01m35")]
    [InlineData(59.7f, "00:59", "00m59")]
    [InlineData(0, "00:00", "00m00")]
    [InlineData(-0.5f, "Fin", "Fin")]
    public void TimerShowsMinutesAndWholeSecondsLeftThenTheEnd(float seconds, string digital, string hud)
    {
        var timer = new TimerUtils(seconds);
        Assert.Equal((digital, hud), (timer.getDigital(), timer.getCompteAReboursHUD()));
    }

    [Fact]
    public void PlayerScoreAddsUpLivesChangeAndOnlyWrongSortsAreErrors()
    {
        Game.Setup(servers);
        var seen = new List<int>();
        // Lives are stored negated, so both events can share one list and still be told apart.
        Action<int> onScore = seen.Add, onLife = life => seen.Add(-life);
        PlayerData.onScoreChange += onScore;
        PlayerData.onLifeChange += onLife;
        var player = new PlayerData(3);
        player.addScore(10);
        player.addScore(15);
        player.addLife(-1);
        player.initLife(3);
        // The handlers are removed because the events are static and would outlive the test.
        PlayerData.onScoreChange -= onScore;
        PlayerData.onLifeChange -= onLife;
        // The constructor reports its 3 lives first, then a score of 0. Scores add up to 10 and
        // then 25, and lives go to 2 and then back to 3.
        Assert.Equal(new[] { -3, 0, 10, 25, -2, -3 }, seen);
        foreach (bool error in new[] { true, false, true }) player.addAction(new ActionPlayer(null, null, error));
        Assert.Equal(2, player.getAllErrorPlayer().Count);
        EndDestroying(AutoCleanupSingleton<SpawnerManager>.Instance);
    }

    [Theory]
    [InlineData(Difficulty.Easy, true)]
    [InlineData(Difficulty.Medium, false)]
    [InlineData(Difficulty.NONE, true)]
    public void BinIsLeftOutOnlyWhereItsSlotIsMinusOne(Difficulty difficulty, bool included)
    {
        // With slots {2, -1, 3}, only Medium meets a -1 and leaves the bin out. NONE keeps it.
        var bin = new GarbageData(null, "verre", new[] { 2, -1, 3 }, new WasteCategory("Verre", "0.2,0.7,0.3,1"), "");
        Assert.Equal(included, bin.isInDifficulty(difficulty));
        // A bin with no slots at all is in every difficulty.
        Assert.True(new GarbageData(null, "verre", null, null, "").isInDifficulty(difficulty));
    }

    [Fact]
    public void RankingKeepsTheTenBestHighestFirst()
    {
        Game.Setup(servers);
        // Twelve scores from 10 to 120 are saved. Only ten remain, p120 down to p30.
        for (int score = 10; score <= 120; score += 10) PersistanceData.saveNewRank("p" + score, score);
        Assert.Equal("[p120] 120", PersistanceData.getHighScore().ToString());
        string[] all = PersistanceData.getRankingsDisplay(true).Split('\n', StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal((10, "[p120] 120", "[p30] 30"), (all.Length, all[0], all[^1]));
        // With false, the display starts one place lower, at p110, and every entry ends with a
        // line break.
        Assert.StartsWith("[p110] 110\n", PersistanceData.getRankingsDisplay(false));
        Game.End();
    }

    [Theory]
    [InlineData(null)]
    [InlineData("")]
    [InlineData("{corrupt")]
    public void MissingEmptyOrCorruptRankingReadsAsNoScoresAndTakesTheNext(string content)
    {
        var dir = Game.Setup(servers);
        // With null content, no ranking file is written at all.
        if (content != null) File.WriteAllText(Path.Combine(dir, PersistanceData.nomFichierRanking), content);
        Assert.Equal((0, "", ""), (PersistanceData.getHighScore().score, PersistanceData.getHighScore().ToString(), PersistanceData.getRankingsDisplay(true)));
        PersistanceData.saveNewRank("Ana", 40);
        Assert.Equal("[Ana] 40\n", PersistanceData.getRankingsDisplay(true));
        Game.End();
    }

    [Fact]
    public void DifficultiesListInTheirOwnOrderWhateverTheConfig()
    {
        var dir = Game.Setup(servers);
        // The keys are out of order and in mixed case. Only Easy and Hard come back, in enum
        // order.
        File.WriteAllText(Path.Combine(dir, "gameConfig.json"), "{\"game_config\":{\"difficulties\":{\"hard\":true,\"Medium\":true,\"easy\":true}}}");
        Assert.Equal(new[] { Difficulty.Easy, Difficulty.Hard }, GameDifficulty.jsonToListDifficulty());
        // A JSON object holding only "hard" still yields all three difficulties.
        Assert.Equal(new[] { Difficulty.Easy, Difficulty.Medium, Difficulty.Hard }, GameDifficulty.jsonToDifficulty(new JSONObject("{\"hard\":1}")));
        EndDestroying(GameConfigFileSingleton.Instance);
    }

    [Fact]
    public void ColourPartsReadWithADotUnreadableOnesGiveZeroAndFewerThanFourThrow()
    {
        // Parts are read with a dot as the decimal point. An unreadable part such as "x" becomes
        // 0, and fewer than four parts throw.
        Assert.Equal(new Color(1, 0.84f, 0, 1), HelperDebug.getColor("1,0.84,0,1", ','));
        Assert.Equal(new Color(0.2f, 0, 0.3f, 0.5f), HelperDebug.getColor("0.2;x;0.3;0.5", ';'));
        Assert.Throws<IndexOutOfRangeException>(() => HelperDebug.getColor("1,0,0", ','));
    }
}
