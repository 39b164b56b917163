/*
 * Plays the game end to end through the host helpers and checks what the player sees, what the
 * game keeps on disk and what it sends out. Each test prepares a work directory with Game.Setup or
 * a Game.Start variant and starts the host. Most then wait until the mode manager reaches the
 * configuration mode, drive input with Terminal commands or Game.Click, and assert on HUD texts,
 * images and transforms. Files the game writes are checked in the work directory, and what reached
 * the web service is read back from the received folder of the shared Servers. Every test ends
 * with Game.End.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// xUnit never runs two test classes of the same collection in parallel, so these tests, which
/// share the engine's static state (Game, Host, Loop), run one after another.
/// </summary>
[Collection("engine")]
public class HudAndRecordsTests
{
    readonly Servers servers;
    /// <summary>
    /// Servers arrives through the constructor, and the tests use its Work folder and web service.
    /// </summary>
    public HudAndRecordsTests(Servers servers) => this.servers = servers;

    static string Text(string name) => Game.Find(name).GetComponent<TMP_Text>().text;
    static Image Image(string name) => Game.Find(name).GetComponent<Image>();
    /// <summary>
    /// This is null while no ModeManager exists, so an `is ModeConfiguration` check stays false
    /// until one does.
    /// </summary>
    static Mode CurrentMode => Object.FindObjectOfType<ModeManager>()?.CurrentMode;
    /// <summary>
    /// These are the contents of every file under received in the servers' work folder, which is
    /// what has reached the service so far. Tests that need only new posts subtract an earlier
    /// snapshot with Except.
    /// </summary>
    string[] Received() => Directory.GetFiles(Path.Combine(servers.Work, "received")).Select(File.ReadAllText).ToArray();

    // A waste on the belt with no other waste above or beside it, so that a press catches this one.
    static Waste SettledWaste()
    {
        var wastes = Object.FindObjectsOfType<Waste>();
        // A waste qualifies when it has at least one good bin, sits below y 0.8, and lies more
        // than 0.4 away in x from every other waste. A null list fails the ?.Count > 0 test. With
        // two wastes at x 0.0 and 0.3, neither qualifies, and when none qualifies the result is
        // null.
        return wastes.FirstOrDefault(w => w.GoodGarbages?.Count > 0 && w.transform.position.y < 0.8f
            && wastes.All(other => other == w || Mathf.Abs(other.transform.position.x - w.transform.position.x) > 0.4f));
    }

    static void Throw(Waste waste, Garbage bin)
    {
        // The drop point is 0.9 units above the bin's position, turned into screen coordinates
        // like the waste's own point.
        string drop = Game.ScreenPoint(bin.transform.position + Vector3.up * 0.9f);
        Terminal.Run($"mouse {Game.ScreenPoint(waste.transform.position)} down");
        // Frame time passes between press, move and release, so each mouse step is handled in its
        // own frames.
        Game.Frames(0.2f);
        Terminal.Run($"mouse {drop} move");
        Game.Frames(0.4f);
        Terminal.Run($"mouse {drop} up");
    }

    [Fact]
    public void QuitMenuRankingShowsTheHighScoreThenTheOthersAndResets()
    {
        var dir = Game.Setup(servers);
        // The ranks are saved in the order Bob, Ana, Cid before the host starts. The expected
        // Ana-first, then Bob, then Cid listing therefore shows that the ranking is sorted by
        // score, not by insertion.
        foreach (var (pseudo, score) in new[] { ("Bob", 300), ("Ana", 500), ("Cid", 200) }) PersistanceData.saveNewRank(pseudo, score);
        Host.Start();
        Game.Until(() => CurrentMode is ModeConfiguration, 120);
        Terminal.Run("press QuitHold");
        // The button is held across 2.1 of frame time before release, and the next assert expects
        // the quit menu fully shown.
        Game.Frames(2.1f);
        Terminal.Run("release QuitHold");
        Assert.Equal(1, Game.Find("QuitMenu").GetComponent<CanvasGroup>().alpha);
        Assert.Equal("[Ana] 500", Text("ScoreMax"));
        // The top score stands apart in ScoreMax, and the remaining ranks follow in descending
        // order, each ending with a newline.
        Assert.Equal("[Bob] 300\n[Cid] 200\n", Text("RankingScore"));
        Game.Click("ResetRankingButton");
        // After the reset both texts are empty and the ranking file is gone.
        Assert.Equal("", Text("ScoreMax") + Text("RankingScore"));
        Assert.False(File.Exists(Path.Combine(dir, "ranking.txt")));
        Game.End();
    }

    [Fact]
    public void StatisticsFilesArePostedAtStartAndAtQuitThenDeleted()
    {
        var dir = Game.Setup(servers);
        // The two statistics files carry distinct pseudos. The first exists before start and the
        // second is written only after start, so each Received check tells which upload carried
        // which file.
        string earlier = Path.Combine(dir, PersistanceData.PREFIX_GAMESTAT + "InGame_01-01-2024.json");
        string today = Path.Combine(dir, PersistanceData.PREFIX_GAMESTAT + "InGame_02-01-2024.json");
        File.WriteAllText(earlier, "{\"games\":[{\"pseudo\":\"played-before-start\"}]}");
        Host.Start();
        Game.Until(() => CurrentMode is ModeConfiguration, 120);
        // By the time configuration mode is reached, the earlier file has been posted and deleted.
        Assert.False(File.Exists(earlier));
        Assert.Contains(Received(), r => r.Contains("played-before-start"));
        File.WriteAllText(today, "{\"games\":[{\"pseudo\":\"played-before-quit\"}]}");
        // Quitting must post the file written mid-run before the loop reports that it has quit.
        Object.FindObjectOfType<AppManager>().QuitApplication();
        Game.Until(() => Loop.HasQuit, 10);
        Assert.False(File.Exists(today));
        Assert.Contains(Received(), r => r.Contains("played-before-quit"));
        Game.End();
    }

    // Kept while the web service is unreachable; at quit, posted if it is back, else kept as the app quits.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void StatisticsAndLogsStayOnTheDeviceWhenTheWebServiceIsUnreachable(bool backAtQuit)
    {
        var dir = Game.Setup(servers, online: false);
        string statistics = Path.Combine(dir, PersistanceData.PREFIX_GAMESTAT + "InGame_01-01-2024.json"), logs = Path.Combine(dir, "logs.json");
        File.WriteAllText(statistics, "{\"games\":[]}");
        File.WriteAllText(logs, "[{\"type\":\"Error\",\"message\":\"earlier run\"}]");
        Host.Start();
        Game.Frames(3);
        // Three frames after start, with the service unreachable, both files are still on disk.
        Assert.True(File.Exists(statistics) && File.Exists(logs));
        // When backAtQuit is false the using statement gets null, which C# allows: it skips
        // disposing, so the service stays unreachable through the quit.
        using (backAtQuit ? Game.WebServiceBack(servers) : null)
        {
            Object.FindObjectOfType<AppManager>().QuitApplication();
            Game.Until(() => Loop.HasQuit, 10);
        }
        // The statistics file remains exactly when the service was still unreachable at quit.
        Assert.Equal(!backAtQuit, File.Exists(statistics));
        Game.End();
    }

    // The minute between two uploads is real time (Task.Delay in LogsManager): this test waits for it.
    [Fact]
    public void ErrorLogsAreKeptThenPostedAtStartAndEveryMinute()
    {
        var dir = Game.Setup(servers);
        string logs = Path.Combine(dir, "logs.json");
        File.WriteAllText(logs, "[{\"type\":\"Error\",\"message\":\"error of the earlier run\"}]");
        // A corrupt ranking file makes the game log an error during start, and this test then
        // follows that error to the service.
        File.WriteAllText(Path.Combine(dir, "ranking.txt"), "{corrupt");
        // This snapshot of what the service already holds lets the later checks see only this
        // run's posts.
        var before = Received();
        Host.Start();
        Game.Until(() => CurrentMode is ModeConfiguration, 120);
        Assert.Contains(Received().Except(before), r => r.Contains("error of the earlier run"));
        // The corrupt ranking's message is first kept in the local log file.
        Assert.Contains("corrompu", File.ReadAllText(logs));
        // This polls with a 25 ms sleep per check until the log file is gone, which means the next
        // upload has taken it.
        Game.Until(() => { Thread.Sleep(25); return !File.Exists(logs); }, 250);
        Assert.Contains(Received().Except(before), r => r.Contains("corrompu"));
        Game.End();
    }

    [Fact]
    public void PlayShowsTheChosenSettingsOnTheHud()
    {
        Game.ToConfiguration(servers);
        // Medium difficulty and the lives switch are chosen before play. The switch turns infinite
        // lives on, saved as 1 under InfiniteLives.
        Game.Click("ToggleMedium");
        Game.Click("LivesToggle");
        Game.Frame();
        Assert.True(Game.Find("LivesToggle").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Switch_On"));
        Assert.Equal(1, PlayerPrefs.GetInt("InfiniteLives"));
        Game.Click("PlayButton");
        Game.Frames(0.8f);
        // The play button has shrunk to zero scale 0.8 into the launch.
        Assert.Equal(Vector3.zero, Game.Find("PlayButton").transform.localScale);
        Game.Until(() => CurrentMode is ModeTuto, 10);
        Assert.Equal("Tutoriel", Text("PhaseText"));
        Assert.Equal("∞", Text("LivesText"));
        // With infinite lives, the lives text shows ∞ and the life icons no longer exist.
        Assert.Null(GameObject.Find("LifeIcons"));
        // Medium lights the first two of three difficulty bars white and leaves the third another
        // colour.
        Assert.Equal(new[] { true, true, false }, new[] { 1, 2, 3 }.Select(i => Image("DifficultyBar" + i).color == Color.white));
        Game.End();
    }

    // A switch whose key is left unset (Unity serializes it as "") neither reads nor saves a setting.
    [Fact]
    public void ASwitchWithNoKeyKeepsNoSetting()
    {
        Game.Start(servers);
        var toggle = new GameObject("KeylessSwitch").AddComponent<Toggle>();
        var keyless = toggle.gameObject.AddComponent<SwitchAnim>();
        Host.Set(keyless, "keyName", "");
        // The switch's Anim is wired as the toggle's listener, as a scene would wire it, so the
        // click below runs it.
        toggle.onValueChanged.AddListener(keyless.Anim);
        Game.Frame();
        Game.Click("KeylessSwitch");
        Assert.False(PlayerPrefs.HasKey(""));
        Game.End();
    }

    [Fact]
    public void ChallengeHudFollowsSortsLivesAndTime()
    {
        Game.ToConfiguration(servers);
        Game.Click("PlayButton");
        // This plays through the tutorial by throwing each settled waste into its first good bin,
        // until the arcade mode starts.
        Game.Until(() =>
        {
            if (SettledWaste() is Waste waste) Throw(waste, waste.GoodGarbages[0]);
            return CurrentMode is ModeArcade;
        }, 60);
        Game.Until(() => SettledWaste() != null, 15);
        var good = SettledWaste();
        // GoodGarbages[0] is one bin that accepts this waste, and the halo under it is hidden at
        // zero scale before the throw.
        var bin = good.GoodGarbages[0];
        var halo = bin.GetComponentInChildren<HaloGarbage>();
        Assert.Equal(Vector3.zero, halo.transform.localScale);
        Throw(good, bin);
        // A right sort scores 10 and spawns exactly one destruction particle system.
        Game.Until(() => Text("ScoreText") == "10", 3);
        Assert.Single(Object.FindObjectsOfType<ParticleSystem>(), p => p.name.StartsWith("ParticlesDestruction"));
        Game.Frame();
        var flash = halo.GetComponent<Renderer>().material.color;
        // A frame later the halo is shown with some opacity in the bin category's colour. Alpha is
        // set to 1 before comparing, since only the hue must match.
        Assert.True(halo.transform.localScale != Vector3.zero && flash.a > 0);
        Assert.Equal(bin.GarbageData.Category.getColor(), new Color(flash.r, flash.g, flash.b, 1));
        Game.Frames(0.6f);
        // After 0.6 more, the halo is hidden again.
        Assert.Equal(Vector3.zero, halo.transform.localScale);
        Assert.InRange(Image("ComboBorder").fillAmount, 0.16f, 0.18f);
        Assert.InRange(Image("ComboRing").fillAmount, 0.14f, 0.17f);
        Assert.All(new[] { "ComboRing3D", "ComboTorus" }, ring => Assert.InRange(Game.Find(ring).GetComponent<MeshRenderer>().material.GetFloat("_LoadingProgression"), 0.14f, 0.17f));
        Game.Until(() => SettledWaste() != null, 10);
        var wrong = SettledWaste();
        string name = wrong.WasteData.Name;
        // Throwing at the first bin that is not among the waste's good bins makes this a wrong
        // sort.
        Throw(wrong, Object.FindObjectsOfType<Garbage>().First(b => !wrong.GoodGarbages.Contains(b)));
        Game.Until(() => GameObject.Find("Life3") == null, 3);
        // A wrong sort removes the third life icon and leaves the heart two-thirds full, compared
        // to three decimals.
        Assert.Equal(2 / 3f, Image("HeartFilling").fillAmount, 3);
        Assert.Equal(name, Text("WasteErrorText"));
        var timer = Object.FindObjectOfType<GameManager>().CurrentGame.GameTimer;
        // The chrono shows "01m" followed by the seconds beyond the minute as two digits. With
        // 75.4 left, Floor(15.4) gives "01m15". This form holds only while more than a minute
        // remains.
        Assert.Equal($"01m{Mathf.Floor(timer.timeLeft - 60):00}", Text("ChronoText"));
        // The timer ring is the time left divided by 90, so 75.4 left gives about 0.84, compared
        // to two decimals.
        Assert.Equal(timer.timeLeft / 90, Image("TimerRing").fillAmount, 2);
        float needle = Game.Find("Needle").transform.rotation.eulerAngles.z;
        Game.Frames(0.3f);
        // The needle keeps turning while the round runs.
        Assert.NotEqual(needle, Game.Find("Needle").transform.rotation.eulerAngles.z);
        Game.Click("PauseButton");
        Game.Click("StopButton");
        // Stopping from the pause menu resets the needle and brings the play button back to full
        // scale.
        Assert.Equal(Quaternion.identity, Game.Find("Needle").transform.rotation);
        Assert.Equal(Vector3.one, Game.Find("PlayButton").transform.localScale);
        Game.End();
    }
}
