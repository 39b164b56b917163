/*
 * End-to-end tests of a round, played through simulated mouse and touch commands sent with
 * Terminal.Run. Helpers find the wastes and bins in the scene and drag the topmost waste onto a
 * bin, then wait until the waste is destroyed. ToChallenge starts a game and sorts two rounds of
 * three wastes each, tutorial then initiation, to reach the challenge phase. Its returned
 * directory is where the tests then read the ranking and statistics files. Handlers added to
 * static events are removed after use, and Dispose ends the game after every test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using USM = UnityEngine.SceneManagement.SceneManager;

[Collection("engine")]
public class RoundTests : IDisposable
{
    readonly Servers servers;
    public RoundTests(Servers servers) => this.servers = servers;

    /// <summary>
    /// Null until a game has started.
    /// </summary>
    static GameData Current => Object.FindObjectOfType<GameManager>().CurrentGame;
    static string Text(string name) => Game.Find(name).GetComponent<TMP_Text>().text;
    static bool Shown(string panel) => Game.Find(panel).GetComponent<CanvasGroup>().alpha == 1;
    static Waste[] Wastes() => Object.FindObjectsOfType<Waste>();
    /// <summary>
    /// The highest waste by world y, or null when no waste exists.
    /// </summary>
    static Waste Top() => Wastes().OrderByDescending(w => w.transform.position.y).FirstOrDefault();
    /// <summary>
    /// Bins sorted left to right by x, so indexes 1 and 2 are the two middle neighbours.
    /// </summary>
    static Garbage[] Bins() => Object.FindObjectsOfType<Garbage>().OrderBy(g => g.transform.position.x).ToArray();
    /// <summary>
    /// Only the waste's first category is compared here.
    /// </summary>
    static bool IsRight(Waste waste, Garbage bin) => waste.WasteGameData.WasteCategories[0].name == bin.GarbageData.Category.name;
    static string BinPoint(Garbage bin) => Game.ScreenPoint(bin.transform.position);
    /// <summary>
    /// Parses "mm:ss"; "01:30" gives 1 × 60 + 30 = 90.
    /// </summary>
    static int Seconds(string chrono) => int.Parse(chrono[..2]) * 60 + int.Parse(chrono[3..]);

    static void Drag(string from, string to, bool touch = false)
    {
        // Touch uses finger 1 with the phases began, moved and ended; the mouse uses down, move
        // and up. The same points are used for either input.
        var verbs = touch ? new[] { "touch 1 {0} began", "touch 1 {0} moved", "touch 1 {0} ended" } : new[] { "mouse {0} down", "mouse {0} move", "mouse {0} up" };
        Terminal.Run(string.Format(verbs[0], from));
        // The pause after the press lets the hand catch the waste before the pointer moves.
        Game.Frames(0.3f, 1 / 60f);
        Terminal.Run(string.Format(verbs[1], to));
        Game.Frames(0.3f);
        Terminal.Run(string.Format(verbs[2], to));
    }

    // Drags the highest waste with the mouse onto its right bin (a wrong one, or the point given) and waits until it is gone.
    static (Waste waste, Garbage bin) Throw(bool right = true, string to = null)
    {
        Game.Until(() => Top() != null, 10);
        var waste = Top();
        // The bin is chosen even when `to` overrides the drop point, so the caller still gets the
        // bin that would have been right or wrong.
        var bin = Bins().First(g => IsRight(waste, g) == right);
        Drag(Game.ScreenPoint(waste.transform.position), to ?? BinPoint(bin));
        // `!waste` relies on Unity's object truth test, which becomes true once the waste has been
        // destroyed.
        Game.Until(() => !waste, 5);
        return (waste, bin);
    }

    static string ToChallenge(Servers servers, params string[] toggles)
    {
        var dir = Game.ToConfiguration(servers);
        // The toggles are clicked on the configuration screen before play, so they shape the
        // game's settings.
        foreach (var toggle in toggles) Game.Click(toggle);
        Game.Click("PlayButton");
        // Two rounds of three right throws finish the tutorial and the initiation, leaving the
        // game at the start of the challenge.
        for (int round = 0; round < 2; round++)
        {
            Game.Until(() => Wastes().Length == 3);
            Game.Frames(1);
            for (int i = 0; i < 3; i++) Throw();
        }
        return dir;
    }

    [Fact]
    public void PlayAfterTheButtonAnimationStartsAGameWithTheToggledSettingsAndBinsOnTheirSpots()
    {
        Game.ToConfiguration(servers);
        foreach (var toggle in new[] { "ToggleAdults", "ToggleHard", "LivesToggle" }) Game.Click(toggle);
        Game.Click("PlayButton");
        // Right after the click no game exists yet: it starts only once the button's animation has
        // run.
        Assert.Null(Current);
        Game.Frames(1);
        // Hard difficulty, adults (isKid false) and nbLives -1 from the lives toggle, which the
        // lives text shows as "∞".
        Assert.Equal((GameDifficulty.Difficulty.Hard, false, -1), (Current.CurrentSettings.difficulty, Current.CurrentSettings.isKid, Current.CurrentSettings.nbLives));
        Assert.Equal("∞", Text("LivesText"));
        Assert.True(Shown("GameOverlay") && !Shown("Configuration"));
        // Garbage i sits exactly on Spot i, for i from 1 to 4.
        for (int i = 1; i <= 4; i++) Assert.Equal(Game.Find("Spot" + i).transform.position, Game.Find("Garbage" + i).transform.position);
        // The demo config gives the hard difficulty to this waste alone.
        Game.Until(() => Wastes().Length == 3);
        Assert.All(Wastes(), w => Assert.Equal("trognon_pomme", w.WasteData.WasteID));
    }

    [Fact]
    public void TutoShowsArrowsInitiationDoesNotAndEachEndsWhenItsThreeWastesAreSorted()
    {
        Game.ToConfiguration(servers);
        Game.Click("PlayButton");
        foreach (var (phase, arrows) in new[] { ("Tutoriel", true), ("Initiation", false) })
        {
            Game.Until(() => Wastes().Length == 3);
            Game.Frames(1);
            Assert.Equal(phase, Text("PhaseText"));
            // Single also checks that each waste has exactly one arrow.
            Assert.All(Wastes(), w => Assert.Equal(arrows, w.arrows.Single().gameObject.activeSelf));
            if (!arrows)
            {
                // An analyzed waste shows its arrows while held.
                var analyzed = Top();
                // The flag is set directly, so that the held-arrow rule can be tested without
                // going through an analysis.
                analyzed.IsAnalyzed = true;
                Terminal.Run($"mouse {Game.ScreenPoint(analyzed.transform.position)} down");
                Game.Frames(0.3f);
                Assert.True(analyzed.arrows.Single().gameObject.activeSelf);
                Terminal.Run("mouse 0 0 up");
            }
            for (int i = 0; i < 3; i++) Throw();
        }
        // One frame after the last initiation waste, the phase has become Challenge.
        Game.Frame();
        Assert.Equal("Challenge", Text("PhaseText"));
    }

    // Each bin in turn gets a waste dropped on its screen point (as `list` prints it): each drop is scored once, in that bin;
    // a waste dropped between two bins enters both collectors at once and is still scored once.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void APressCatchesAWasteThePointerDragsItAndReleaseDropsItInThatBinAlone(bool touch)
    {
        var scored = new List<(Garbage, Waste)>();
        // One handler on both events, so any entry into a bin is recorded, whether good or wrong.
        Action<Garbage, Waste> score = (bin, waste) => scored.Add((bin, waste));
        Garbage.onGoodWasteEnter += score;
        Garbage.onWrongWasteEnter += score;
        Waste Drop(Vector3 point)
        {
            Game.Until(() => Top() != null, 10);
            var waste = Top();
            // Cleared before each drag, so scored then holds only the entries caused by this drop.
            scored.Clear();
            Drag(Game.ScreenPoint(waste.transform.position), Game.ScreenPoint(point), touch);
            // While dragged, the waste is held and lifted above z 0.3; a trail exists only for the
            // mouse.
            Assert.True(waste.IsCatched && waste.transform.position.z > 0.3f);
            Assert.Equal(!touch, GameObject.Find("Trail") != null);
            Game.Until(() => !waste, 5);
            Game.Frames(0.5f);
            return waste;
        }
        try
        {
            Game.ToConfiguration(servers);
            Game.Click("PlayButton");
            Game.Until(() => Wastes().Length == 3);
            Game.Frames(1);
            // Each bin, from left to right, must record exactly one entry: itself with the waste
            // just dropped.
            foreach (var bin in Bins()) Assert.Equal(new[] { (bin, Drop(bin.transform.position)) }, scored);
            // The midpoint between the second and third bins from the left, where the waste is
            // meant to enter both collectors.
            Drop((Bins()[1].transform.position + Bins()[2].transform.position) / 2);
            Assert.Single(scored);
        }
        finally
        {
            // Runs even when an assertion fails, so the static events do not keep handlers into
            // later tests.
            Garbage.onGoodWasteEnter -= score;
            Garbage.onWrongWasteEnter -= score;
        }
    }

    // The ground stops short of the screen's right edge: a finger lifted there lets go of its waste, and its next touch catches again.
    [Fact]
    public void AFingerLiftedWhereNoGroundIsUnderItLetsGoAndItsNextTouchCatches()
    {
        Game.ToConfiguration(servers);
        Game.Click("PlayButton");
        Game.Until(() => Wastes().Length == 3);
        Game.Frames(1);
        // Shrinks the ground collider to 4 units wide, so the point at x 2.6 used below is meant
        // to lie past its edge.
        Game.Find("Ground").GetComponent<BoxCollider>().size = new Vector3(4, 0.2f, 20);
        var (waste, edge) = (Top(), Game.ScreenPoint(new Vector3(2.6f, 0, 0)));
        Terminal.Run($"touch 1 {Game.ScreenPoint(waste.transform.position)} began");
        Game.Frames(0.3f);
        Terminal.Run($"touch 1 {edge} moved");
        Game.Frame();
        Terminal.Run($"touch 1 {edge} ended");
        Game.Frames(0.3f);
        Assert.False(waste.IsCatched);
        // Letting go there leaves no hand behind.
        Assert.Empty(Object.FindObjectsOfType<TactileHand>());
        var next = Wastes().First(w => w != waste);
        Terminal.Run($"touch 1 {Game.ScreenPoint(next.transform.position)} began");
        Game.Frames(0.3f);
        // A new touch with the same finger must still catch a waste.
        Assert.True(next.IsCatched);
    }

    // A waste dropped at the far edge of the vacuum above a bin falls just beyond the collector's reach; the vacuum pulls it in.
    [Fact]
    public void TheVacuumPullsAWasteDroppedAtItsEdgeIntoTheBin()
    {
        Game.ToConfiguration(servers);
        Game.Click("PlayButton");
        Game.Until(() => Wastes().Length == 3);
        Game.Frames(1);
        var (waste, bin) = (Top(), Bins()[1]);
        // Adding the bin's category makes the drop count as right for any waste type.
        waste.WasteGameData.WasteCategories.Add(bin.GarbageData.Category);
        // The drop point is 1 unit up and 0.55 deep from the bin's centre, which this test treats
        // as the edge of the vacuum.
        Drag(Game.ScreenPoint(waste.transform.position), Game.ScreenPoint(bin.transform.position + new Vector3(0, 1, 0.55f)));
        Game.Until(() => !waste, 5);
        // The bin's "+10" label shows that the waste reached it and was scored as right.
        Assert.Equal("+10", bin.GetComponentInChildren<TMP_Text>().text);
    }

    // An interactable that counts the hand moves it hears.
    class Knob : Interactable
    {
        public int moves;
        protected override void handMoved(Transform hand) => moves++;
    }

    // A hand snaps what it catches to its bone and holds one object at a time; an interactable hears the hand until released or destroyed.
    [Fact]
    public void AHandHoldsOneObjectOnItsBoneAndAnInteractableHearsItUntilReleasedOrDestroyed()
    {
        Game.Setup(servers);
        TactileHand hand = null;
        Grabbable box = null;
        Knob knob = null;
        // Builds a "Hands" scene: a hand prefab whose objectSnap is a child named "Bone", plus a
        // grabbable box and a Knob.
        USM.BuildIn("Hands", () =>
        {
            hand = Object.Instantiate(USM.BuildPrefab(() =>
            {
                var h = Host.Add<TactileHand>("Hand");
                Host.Set(h, "objectSnap", Host.Node("Bone", h.transform).transform);
                return h;
            }));
            box = Host.Add<BoxCollider>("Box").gameObject.AddComponent<Grabbable>();
            knob = Host.Add<Knob>("Knob");
        });
        Game.Frame();
        hand.catchObject(box);
        Game.Frames(0.5f);
        // After the snap time, the caught box is parented to the bone.
        Assert.Equal("Bone", box.transform.parent.name);
        hand.catchObject(knob);
        // Catching the knob makes the hand let go of the box.
        Assert.False(box.IsCatched);
        Game.Frame();
        hand.releaseObject();
        int moves = knob.moves;
        Game.Frame();
        // The count grew while the knob was held and stops growing after the release.
        Assert.True(moves > 0 && knob.moves == moves && !knob.IsCatched);
        hand.catchObject(knob);
        // Destroying the knob component while it is held must also stop its updates; one frame
        // lets the destroy take effect before the count is read.
        Object.Destroy(knob);
        Game.Frame();
        moves = knob.moves;
        Game.Frame();
        Assert.Equal(moves, knob.moves);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void SortingScoresCostsALifePointsArrowsAndBringsGroundWastesBackFirst(bool unlimitedLives)
    {
        // The lives toggle turns on unlimited lives for the second case.
        ToChallenge(servers, unlimitedLives ? new[] { "LivesToggle" } : new string[0]);
        Throw();
        // A right sort in the challenge is worth 10 points.
        Assert.Equal("10", Text("ScoreText"));
        var events = new List<string>();
        Action<Waste> spawned = w => events.Add(w.name), grounded = w => events.Add("ground");
        Waste.onWasteSpawnEvent += spawned;
        Ground.onWasteEnterGroundEvent += grounded;
        // "1850 540" lies off every bin, so the waste falls to the ground. Events records the
        // names of spawned wastes and each ground entry, and the test waits until a spawn follows
        // the last ground entry.
        var name = Throw(to: "1850 540").waste.name;
        Game.Until(() => events.Last() != "ground");
        Waste.onWasteSpawnEvent -= spawned;
        Ground.onWasteEnterGroundEvent -= grounded;
        // The first waste spawned after the ground entry is the one that fell, so ground wastes
        // come back first.
        Assert.Equal(name, events[events.IndexOf("ground") + 1]);
        // A waste that falls to the ground leaves the strike count at 0.
        Assert.Equal(0, Current.PlayerData.StrikeData.Strike);

        var (wrong, bin) = Throw(false);
        // A wrong sort takes one of the 3 lives, which drops to 2; with unlimited lives the count
        // stays at 3.
        Assert.Equal(unlimitedLives ? 3 : 2, Current.PlayerData.Life);
        Assert.Equal(wrong.WasteData.Name, Text("WasteErrorText"));
        // An arrow points from the wrong bin to the bin of the waste's first category.
        Assert.Contains(Object.FindObjectsOfType<Arrow>(), a => a.origin == bin.transform && a.target.GetComponent<Garbage>().GarbageData.Category.name == wrong.WasteGameData.WasteCategories[0].name);

        Game.Until(() => Top() != null);
        var other = Bins().First(g => !IsRight(Top(), g));
        // Adding the other bin's category makes that bin right for this waste, so the score goes
        // from 10 to 20.
        Top().WasteGameData.WasteCategories.Add(other.GarbageData.Category);
        Throw(to: BinPoint(other));
        Assert.Equal("20", Text("ScoreText"));
    }

    [Fact]
    public void ChallengeTimerWaitsForSpawningStagesAdd20SecondsBinsReshuffleAt300AndTimeEndsIt()
    {
        ToChallenge(servers);
        var chrono = Text("ChronoText");
        Game.Frames(5);
        // When the challenge starts, no waste is present and the chrono does not move.
        Assert.Equal((chrono, 0), (Text("ChronoText"), Wastes().Length));
        for (int i = 0; i < 5; i++) Throw();
        int left = Seconds(Text("ChronoText"));
        Throw();
        // The sixth right throw ends a stage and adds 20 s. The check allows 15 to 20, because
        // time also passes during the throw.
        Assert.InRange(Seconds(Text("ChronoText")) - left, 15, 20);
        // The combo border and both rings turn the colour (238, 238, 116).
        Assert.Equal(new Color32(238, 238, 116, 255), (Color32)Game.Find("ComboBorder").GetComponent<Image>().color);
        Assert.All(new[] { "ComboRing3D", "ComboTorus" }, ring => Assert.Equal(new Color32(238, 238, 116, 255), (Color32)Game.Find(ring).GetComponent<MeshRenderer>().material.GetColor("_LoadedColor")));
        while (Current.PlayerData.Score < 300) Throw();
        Game.Frame();
        // Reaching 300 points sets every bin to its warning animation; after the next throw they
        // go back to idle.
        Assert.All(Bins(), b => Assert.True(b.ApparitionAnimator.GetCurrentAnimatorStateInfo(0).IsName("Warning_Anim_Garbage")));
        Game.Frames(3);
        Throw();
        Game.Frame();
        Assert.All(Bins(), b => Assert.True(b.ApparitionAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle_Garbage")));
        // Up to 30 s at 0.25 s steps for ten wastes, then five more seconds to check that the
        // count stays at ten.
        Game.Until(() => Wastes().Length == 10, 30, 0.25f);
        Game.Frames(5, 0.25f);
        Assert.Equal(10, Wastes().Length);
        // Moving the time left this way ends the challenge, and remediation follows within 10 s.
        Current.GameTimer.modifyTimeLeft(Current.GameTimer.timeLeft - 1);
        Game.Until(() => Text("PhaseText") == "Remediation", 10);
    }

    [Theory]
    [InlineData(0, "HighScore", "")]
    [InlineData(500, "Felicitation", "Fin de partie")]
    public void RemediationReplaysTheMistakesAndFelicitationSavesRankAndStatisticsThenConfigurationShows(int best, string panel, string endText)
    {
        var dir = ToChallenge(servers);
        // A saved best of 500 beats the final score of 10, so the Felicitation panel shows with
        // "Fin de partie". With 0, the HighScore panel shows and EndText stays as cleared below.
        if (best > 0) PersistanceData.saveNewRank("best", best);
        Game.Find("EndText").GetComponent<TMP_Text>().text = "";
        Throw();
        // Three wrong throws use up the 3 lives and end the game; their names give the mistakes,
        // in order.
        var mistakes = Enumerable.Range(0, 3).Select(_ => Throw(false).waste.name).ToList();
        Game.Until(() => Wastes().Length == 3, 10);
        Assert.Equal("Remediation", Text("PhaseText"));
        // The remediation wastes, read left to right, come back in the order of the mistakes.
        Assert.Equal(mistakes, Wastes().OrderBy(w => w.transform.position.x).Select(w => w.name));
        Assert.Equal(3, Object.FindObjectsOfType<ContourRemediation>().Length);
        for (int i = 0; i < 3; i++) Throw();
        Assert.Empty(Object.FindObjectsOfType<ContourRemediation>());
        Game.Until(() => Shown(panel), 3);
        Assert.Equal(endText, Text("EndText"));
        Game.Until(() => Shown("Configuration"), 10);
        Game.Frames(1);
        Assert.Equal("Configuration", Text("PhaseText"));
        // Previous score 10, and top score max(best, 10): "500" in one case, "10" in the other.
        Assert.Equal(("10", Math.Max(best, 10).ToString()), (Text("ScorePrecedentSolo"), Text("TopScoreSolo")));
        Assert.Contains("{\"pseudo\":\"----\",\"score\":10}", File.ReadAllText(Path.Combine(dir, "ranking.txt")));
        // Four sorts in all, one right and three wrong, with an end type of Errors.
        Assert.Contains("\"score\":10,\"max_strike\":1,\"type_end\":\"Errors\",\"nbr_waste_sorting\":4", File.ReadAllText(Directory.GetFiles(dir, "gameStatistique_*").Single()));
        Game.Click("PlayButton");
        Game.Frames(1);
        Assert.Equal("Tutoriel", Text("PhaseText"));
    }

    [Fact]
    public void RemediationReplaysAtMostFiveMistakes()
    {
        ToChallenge(servers);
        Game.Until(() => Top() != null, 10);
        Game.Frame();
        // Records seven actions directly in the player data; remediation replays only five of
        // them.
        for (int i = 0; i < 7; i++) Current.PlayerData.addAction(new ActionPlayer(Top(), Bins()[0], true));
        Current.GameTimer.modifyTimeLeft(Current.GameTimer.timeLeft - 1);
        Game.Until(() => Text("PhaseText") == "Remediation", 10);
        Game.Frames(5);
        Assert.Equal(5, Wastes().Length);
    }

    [Fact]
    public void PauseHoldsTimerSpawnsGrabsAndAnimationsUntilResume()
    {
        ToChallenge(servers);
        Game.Until(() => Top() != null, 10);
        Game.Click("PauseButton");
        var (chrono, count) = (Text("ChronoText"), Wastes().Length);
        Terminal.Run($"mouse {Game.ScreenPoint(Top().transform.position)} down");
        Game.Frames(5);
        Assert.True(Shown("Pause"));
        // While paused, the chrono, the waste count and the held state are frozen, and the
        // InGameUI animator's speed is 0.
        Assert.Equal((chrono, count, false, 0f), (Text("ChronoText"), Wastes().Length, Top().IsCatched, Game.Find("InGameUI").GetComponent<Animator>().speed));
        Terminal.Run("mouse 0 0 up");
        Game.Click("ResumeButton");
        Game.Frames(2);
        Assert.False(Shown("Pause"));
        Assert.NotEqual(chrono, Text("ChronoText"));

        // A waste held at the pause and let go during it is dropped (by the mouse at resume, by a finger at its next touch);
        // the next press catches it with a single hand.
        foreach (var (down, up) in new[] { ("mouse {0} down", "mouse 0 0 up"), ("touch 1 {0} began", "touch 1 0 0 ended") })
        {
            var held = Top();
            Terminal.Run(string.Format(down, Game.ScreenPoint(held.transform.position)));
            Game.Frames(0.3f);
            Game.Click("PauseButton");
            Terminal.Run(up);
            Game.Frames(0.5f);
            Game.Click("ResumeButton");
            Game.Frames(0.3f);
            // With the mouse, the waste is already let go after resume; the touch case skips this
            // check, since a finger drops it only at its next touch.
            Assert.True(down.StartsWith("touch") || !held.IsCatched);
            Terminal.Run(string.Format(down, Game.ScreenPoint(held.transform.position)));
            Game.Frames(0.3f);
            Assert.True(held.IsCatched);
            // The new press catches the waste with one hand, not an extra one.
            Assert.Single(Object.FindObjectsOfType<TactileHand>());
            Terminal.Run(up);
            Game.Frames(0.3f);
        }
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void StopGoesBackToConfigurationAndSavesRankAndStatisticsOnlyAfterASort(bool sorted)
    {
        var dir = ToChallenge(servers);
        if (sorted) Throw();
        else Game.Until(() => Top() != null, 10);
        Game.Click("PauseButton");
        Game.Click("StopButton");
        Assert.True(Shown("Configuration") && !Shown("Pause"));
        // The rank and a statistics file with the Stop end type are written only when a waste has
        // been sorted.
        Assert.Equal(sorted, File.ReadAllText(Path.Combine(dir, "ranking.txt")).Contains("\"score\":10"));
        Assert.Equal(sorted, Directory.GetFiles(dir, "gameStatistique_*").Any(f => File.ReadAllText(f).Contains("\"type_end\":\"Stop\"")));
    }

    [Fact]
    public void HoldingTwoSecondsOpensTheQuitMenuWhoseConfirmQuitsTheProgram()
    {
        Game.ToConfiguration(servers);
        Terminal.Run("press QuitHold");
        // A 1.5 s hold and release does not open the menu, and the next hold starts from zero: 1.5
        // s later the menu is still hidden, while 2.1 s in total shows it.
        Game.Frames(1.5f);
        Terminal.Run("release QuitHold");
        Terminal.Run("press QuitHold");
        Game.Frames(1.5f);
        Assert.False(Shown("QuitMenu"));
        Game.Frames(0.6f);
        Assert.True(Shown("QuitMenu"));
        Terminal.Run("release QuitHold");
        Game.Click("QuitButton");
        Assert.True(Shown("VerifPanel"));
        Game.Click("CancelQuitButton");
        // Cancelling closes the verify panel without quitting.
        Assert.False(Shown("VerifPanel") || Loop.HasQuit);
        Game.Click("QuitButton");
        Game.Click("ConfirmQuitButton");
        Assert.True(Loop.HasQuit);
    }

    /// <summary>
    /// Ends the game after every test, including the ones that fail.
    /// </summary>
    public void Dispose() => Game.End();
}
