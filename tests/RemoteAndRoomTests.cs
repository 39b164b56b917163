/*
 * Integration tests that drive the game against two server processes, a remote and a rooms server,
 * and check both sides. Each server prints lines that the tests read; each scenario records how
 * many lines each server had printed before it began, so that it only reads its own traffic.
 * Commands are typed into a server's console, and Wait runs real-time frames until the game or the
 * log shows the expected effect. Handlers added to static events are removed again before the
 * assertions that follow them, and each test ends its game with Game.End.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;
using USM = UnityEngine.SceneManagement.SceneManager;
using Xunit;

[Collection("engine")]
public class RemoteAndRoomTests
{
    /// <summary>
    /// Shared fixture that gives access to both server processes: their printed Lines, their
    /// console (Type) and, for rooms, its Port.
    /// </summary>
    readonly Servers servers;
    /// <summary>
    /// Line counts of each server's log when the current scenario began. Remote and Rooms skip
    /// these lines, so earlier tests' traffic is never matched.
    /// </summary>
    int remoteMark, roomsMark;
    public RemoteAndRoomTests(Servers servers) => this.servers = servers;

    // Frames while real time passes (socket traffic, the rooms' 5 s retries).
    static void Wait(Func<bool> done, double seconds = 20)
    {
        // The deadline is fixed once, and the condition is tested before any frame runs, so a
        // condition that already holds returns at once.
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (!done())
        {
            if (DateTime.UtcNow > end) throw new TimeoutException("condition not met in " + seconds + " s");
            // Each pass sleeps at least 10 ms of real time, so the 20 s default allows at most
            // about 2000 frames before the timeout.
            Thread.Sleep(10);
            Game.Frame();
        }
    }

    /// <summary>
    /// Counts over the whole log, ignoring the marks; ToConfiguration needs that to pair every
    /// connect with its disconnect.
    /// </summary>
    static int Count(ServerProcess server, Func<string, bool> match) => server.Lines.Count(match);

    /// <summary>
    /// Builds a fresh array on each read, so a predicate passed to Wait sees lines printed since
    /// the last frame.
    /// </summary>
    string[] Remote => servers.Remote.Lines.Skip(remoteMark).ToArray();
    string[] Rooms => servers.Rooms.Lines.Skip(roomsMark).ToArray();

    // Once the previous test's device has left the remote, starts a configured device to Configuration, in the lobby and connected to the remote.
    void ToConfiguration()
    {
        Game.End();
        // Every "connected " line needs a matching "disconnected " line, meaning the previous
        // device has fully left. The marks are taken only after this, so its late lines stay
        // before them.
        Wait(() => Count(servers.Remote, l => l.StartsWith("connected ")) == Count(servers.Remote, l => l.StartsWith("disconnected ")));
        remoteMark = servers.Remote.Lines.Length;
        roomsMark = servers.Rooms.Lines.Length;
        Game.ToConfiguration(servers);
        // The device counts as ready once the remote has logged its hardware_connect after the
        // mark and the lobby manager reports that it is in its room.
        Wait(() => Remote.Any(l => l.Contains(" hardware_connect ")) && Object.FindObjectOfType<LobbyRoomManager>().isInRoom());
    }

    static void Play()
    {
        Game.Click("PlayButton");
        // Returns when the tutorial mode is current; it does not wait for the rooms server.
        Game.Until(Mode<ModeTuto>());
    }

    void PlayInGameRoom()
    {
        Play();
        // Also waits until the rooms server logs the new game room, so later checks can parse its
        // id.
        Wait(() => Rooms.Any(l => l.Contains("gameRoomCreated")));
    }

    void Command(ServerProcess server, string line, Func<bool> done)
    {
        server.Type(line);
        Wait(done);
    }

    /// <summary>
    /// Returns a predicate that reads CurrentMode each time it is called, so it can be passed to
    /// Wait or Game.Until.
    /// </summary>
    static Func<bool> Mode<T>() => () => Object.FindObjectOfType<ModeManager>().CurrentMode is T;
    /// <summary>
    /// A panel counts as shown only at an alpha of exactly 1, so a panel that is still fading
    /// counts as hidden.
    /// </summary>
    static bool Shown(string panel) => Game.Find(panel).GetComponent<CanvasGroup>().alpha == 1;
    /// <summary>
    /// Bin positions, ordered by name and joined into one string, so a plain string comparison
    /// detects any bin that moved.
    /// </summary>
    static string Bins() => string.Join(" ", Object.FindObjectsOfType<Garbage>().OrderBy(g => g.name).Select(g => g.transform.position));

    static Waste Grab()
    {
        Game.Until(() => Object.FindObjectOfType<Waste>() != null);
        Game.Frames(1);
        var waste = Object.FindObjectOfType<Waste>();
        // Leaves the mouse button down, so the waste stays held. Callers must release it later, as
        // the tests do with "mouse 0 0 up".
        Terminal.Run($"mouse {Game.ScreenPoint(waste.transform.position)} down");
        Game.Frames(0.2f);
        return waste;
    }

    // Throws a waste into its right bin, or into a wrong one.
    static void Throw(bool right)
    {
        var waste = Grab();
        // With right set, picks the first bin whose category matches any category of the waste;
        // otherwise, the first bin that matches none of them.
        var bin = Object.FindObjectsOfType<Garbage>().First(g => waste.WasteGameData.WasteCategories.Any(c => c.name == g.GarbageData.Category.name) == right);
        Terminal.Run($"mouse {Game.ScreenPoint(bin.transform.position)} move");
        Game.Frames(0.4f);
        Terminal.Run($"mouse {Game.ScreenPoint(bin.transform.position)} up");
        Game.Frames(1);
    }

    [Fact]
    public void RemoteIdentifiesTheDeviceOnConnectAndGetsTheWholeGameStateAtEachChange()
    {
        ToConfiguration();
        // Ends the game that ToConfiguration started and marks the remote log again, so the
        // following start must log a fresh connect with the device's IMEI and associate.
        Game.End();
        remoteMark = servers.Remote.Lines.Length;
        Host.Start();
        Wait(() => Remote.Any(l => l.EndsWith(" hardware_connect {\"IMEI\":\"table-demo-01\",\"associate\":\"tier-demo\"}"))
            && Object.FindObjectOfType<ModeManager>()?.CurrentMode is ModeConfiguration);
        Game.Click("PlayButton");
        // A single waste_sort message carries the whole state: the stop state, tutorial mode, easy
        // difficulty, zero score and lives, and an empty sorting list.
        Wait(() => Remote.Any(l => l.Contains("waste_sort {\"waste_sort\":{\"state\":\"Stop\"") && l.Contains("\"difficulty\":\"Easy\",\"mode\":\"Tutoriel\",\"score\":0,\"life\":0,\"IMEI\":\"table-demo-01\",\"waste_sorting\":[]}}")));
        Game.End();
    }

    [Fact]
    public void RemoteGameCommandsStartPauseStopShuffleCleanAndMoveOn()
    {
        ToConfiguration();
        Play();
        Command(servers.Remote, "start 2", Mode<ModeArcade>());
        // The argument 2 of the remote start command gives the Hard difficulty.
        Assert.Equal(GameDifficulty.Difficulty.Hard, GameManager.Instance.CurrentGame.CurrentSettings.difficulty);
        Grab();
        Assert.NotEmpty(Object.FindObjectsOfType<TactileHand>());
        // Grab left a hand holding a waste; clean must remove both the wastes and the hands. The
        // mouse is released afterwards, because Grab left it pressed.
        Command(servers.Remote, "clean", () => Object.FindObjectsOfType<Waste>().Length == 0 && Object.FindObjectsOfType<TactileHand>().Length == 0);
        Terminal.Run("mouse 0 0 up");
        Command(servers.Remote, "pause", () => Shown("Pause"));
        Command(servers.Remote, "stop", Mode<ModeConfiguration>());
        Command(servers.Remote, "start 0", Mode<ModeArcade>());
        Command(servers.Remote, "pause", () => Shown("Pause"));
        // A second pause command toggles the pause panel off again.
        Command(servers.Remote, "pause", () => !Shown("Pause"));
        Game.Frames(1);
        var before = Bins();
        // A shuffle may leave every bin where it was, so it is tried up to three times. Attempt i
        // waits until the remote has logged its i-th "sent random", then lets frames run so the
        // bins can move.
        for (int i = 1; i <= 3 && Bins() == before; i++)
        {
            Command(servers.Remote, "random", () => Remote.Count(l => l.StartsWith("sent random")) == i);
            Game.Frames(3);
        }
        Assert.NotEqual(before, Bins());
        // From the arcade mode, nextMode leads to the fixed mode.
        Command(servers.Remote, "nextMode", Mode<ModeFixe>());
        Game.End();
    }

    [Fact]
    public void RemoteSceneCommandsLoadTheirScene()
    {
        ToConfiguration();
        // Loading the download manager replaces the InGame scene with Host.DownloadScene;
        // change_scene then swaps that one for InGameUI.
        Command(servers.Remote, "loadDownloadManager", () => USM.GetSceneByName(Host.DownloadScene).isLoaded && !USM.GetSceneByName("InGame").isLoaded);
        Command(servers.Remote, "change_scene InGameUI", () => USM.GetSceneByName("InGameUI").isLoaded && !USM.GetSceneByName(Host.DownloadScene).isLoaded);
        Game.End();
    }

    [Fact]
    public void RemoteUpDownAndCenterRaiseTheirEvents()
    {
        var seen = new List<string>();
        Action up = () => seen.Add("up"), down = () => seen.Add("down"), center = () => seen.Add("center");
        // Subscribed before the device starts, so no event is missed. These are static events, so
        // they are removed before the assertion runs.
        NetworkManager.onUpPlayer += up; NetworkManager.onDownPlayer += down; NetworkManager.onCenterPlayer += center;
        ToConfiguration();
        // Each command waits until its own event is the latest one seen, which keeps the three
        // events in order.
        foreach (var command in new[] { "up", "down", "center" }) Command(servers.Remote, command, () => seen.LastOrDefault() == command);
        NetworkManager.onUpPlayer -= up; NetworkManager.onDownPlayer -= down; NetworkManager.onCenterPlayer -= center;
        Assert.Equal(new[] { "up", "down", "center" }, seen);
        Game.End();
    }

    [Fact]
    public void LobbyIsJoinedWithTheDeviceDataAndHardwareComingLeavingAndMovingRaiseEvents()
    {
        var seen = new List<string>();
        Action<Hardware> add = h => seen.Add("add " + h.imei), remove = h => seen.Add("remove " + h.imei), moved = h => seen.Add($"moved {h.imei} {h.gameRoomID}");
        LobbyRoomManager.OnHardwareAdd += add; LobbyRoomManager.OnHardwareRemove += remove; LobbyRoomManager.OnHardwareChangesGameRoom += moved;
        ToConfiguration();
        // The rooms server logs the options the device joined the lobby with; the literal must
        // match that log line exactly.
        Wait(() => Rooms.Any(l => l.StartsWith("[lobby_room ") && l.EndsWith(" options={\"clientType\":\"HARDWARE\",\"harwareType\":\"Tablette\",\"imei\":\"table-demo-01\"}")));
        using (var other = new ClientWebSocket())
        {
            // A second raw WebSocket client joins the lobby under imei "other", so the device
            // should raise an add event; closing the client should raise a remove event.
            other.ConnectAsync(new Uri($"ws://127.0.0.1:{servers.Rooms.Port}"), default).Wait();
            other.SendAsync(Encoding.UTF8.GetBytes("{\"op\":\"join\",\"room\":\"lobby_room\",\"options\":{\"imei\":\"other\"}}"), WebSocketMessageType.Text, true, default).Wait();
            Wait(() => seen.Contains("add other"));
            other.CloseAsync(WebSocketCloseStatus.NormalClosure, "", default).Wait();
        }
        Wait(() => seen.Contains("remove other"));
        PlayInGameRoom();
        // For a line such as "[game_room abc] create ...", splitting on space and ']' gives
        // "[game_room", "abc", ... so element 1 is the room id "abc".
        string room = Rooms.First(l => l.StartsWith("[game_room ")).Split(' ', ']')[1];
        Wait(() => seen.Contains("moved table-demo-01 " + room));
        LobbyRoomManager.OnHardwareAdd -= add; LobbyRoomManager.OnHardwareRemove -= remove; LobbyRoomManager.OnHardwareChangesGameRoom -= moved;
        // The device's own arrival in the lobby is the first event it sees.
        Assert.Equal("add table-demo-01", seen[0]);
        Game.End();
    }

    [Fact]
    public void LobbyAndGameRoomAreJoinedAgainAfterADroppedConnection()
    {
        ToConfiguration();
        PlayInGameRoom();
        servers.Rooms.Type("drop");
        // After the drop, each room must show exactly two entries since the mark, the first one
        // and the rejoin, and both managers must be back in their rooms.
        Wait(() => Rooms.Count(l => l.StartsWith("[lobby_room ") && l.Contains("] join ")) == 2 && Rooms.Count(l => l.StartsWith("[game_room ") && l.Contains("] create ")) == 2
            && Object.FindObjectOfType<LobbyRoomManager>().isInRoom() && Object.FindObjectOfType<GameRoomManager>().isInRoom());
        Game.End();
    }

    [Fact]
    public void GameRoomIsCreatedWithThePlayerStateGetsEachChangeAndItsEchoesRaiseEvents()
    {
        var seen = new List<string>();
        Action<Player> added = p => seen.Add("add " + p.hardware.imei);
        Action<Player, string> mode = (p, m) => seen.Add("mode " + m), timer = (p, t) => seen.Add("timer");
        Action<Player, int> difficulty = (p, d) => seen.Add("difficulty " + d), lives = (p, l) => seen.Add("lives " + l), score = (p, s) => seen.Add("score");
        Action<Player, Strike> strike = (p, s) => seen.Add("strike " + s.segmentProgess);
        GameRoomManager.OnPlayerAdd += added; GameRoomManager.OnPlayerModeChange += mode; GameRoomManager.OnPlayerTimerChange += timer;
        GameRoomManager.OnPlayerDifficultyChange += difficulty; GameRoomManager.OnPlayerLivesChange += lives; GameRoomManager.OnPlayerScoreChange += score;
        GameRoomManager.OnPlayerCheckpointChange += strike;
        ToConfiguration();
        PlayInGameRoom();
        // The first game_room line after the mark is the room's create line, which also carries
        // the player's initial state.
        string create = Rooms.First(l => l.StartsWith("[game_room "));
        Assert.Contains(" create session=", create);
        // Initial player state: the tutorial mode, difficulty 0, a 01:30 timer, 3 lives and a
        // score of 0.
        Assert.Contains("\"imei\":\"table-demo-01\",\"mode\":\"Tutoriel\",\"difficulty\":0,\"timer\":\"01:30\",\"lives\":3,\"score\":0,\"strike\":{\"color\":", create);
        // The lobby is told the id of the room just created, parsed from the create line in the
        // same way as above.
        Assert.Contains(Rooms, l => l.StartsWith("[lobby_room ") && l.EndsWith($" gameRoomCreated \"{create.Split(' ', ']')[1]}\""));
        Command(servers.Remote, "start 2", Mode<ModeArcade>());
        // One right and one wrong throw produce both isRightAction values and a lost life, which
        // the following checks wait for.
        Throw(true);
        Throw(false);
        foreach (var sent in new[] { "playerDifficulty 2", "playerMode \"Challenge\"", "playerTimer \"01:2", "playerSortingAction {\"wasteID\"", "\"isRightAction\":true}",
            "\"isRightAction\":false}", "playerScore ", "playerChangeStrike 1", "playerChangeCheckpoint {", "playerLife {\"first\":2,", "garbages [{\"isVisible\"" })
            Wait(() => Rooms.Any(l => l.Contains(sent)));
        // The rooms server echoes player updates back; these echoes raise the events, each of
        // which must be seen at least once.
        Wait(() => new[] { "add table-demo-01", "mode Challenge", "timer", "difficulty 2", "score", "strike 1", "lives 2" }.All(seen.Contains));
        // The timer of the game that the remote start replaced is silent: it would add 20 s to its 90 s at the new game's first stage.
        Assert.DoesNotContain(Rooms, l => l.Contains("playerTimer \"01:50\""));
        GameRoomManager.OnPlayerAdd -= added; GameRoomManager.OnPlayerModeChange -= mode; GameRoomManager.OnPlayerTimerChange -= timer;
        GameRoomManager.OnPlayerDifficultyChange -= difficulty; GameRoomManager.OnPlayerLivesChange -= lives; GameRoomManager.OnPlayerScoreChange -= score;
        GameRoomManager.OnPlayerCheckpointChange -= strike;
        Game.End();
    }

    [Fact]
    public void GameRoomMessagesPauseDiscardShuffleChangeTheLanguageAndStop()
    {
        ToConfiguration();
        PlayInGameRoom();
        // The same pause, discard, shuffle, language and stop effects as with the remote, this
        // time sent as game room messages by the rooms server.
        Command(servers.Rooms, "pauseGame true", () => Shown("Pause"));
        Command(servers.Rooms, "pauseGame false", () => !Shown("Pause"));
        Grab();
        Command(servers.Rooms, "discardAllWastes", () => Object.FindObjectsOfType<Waste>().Length == 0 && Object.FindObjectsOfType<TactileHand>().Length == 0);
        Terminal.Run("mouse 0 0 up");
        var before = Bins();
        for (int i = 1; i <= 3 && Bins() == before; i++)
        {
            // As with the remote, the shuffle is retried until the bins move, and attempt i waits
            // for the i-th "sent randomizeGarbages".
            Command(servers.Rooms, "randomizeGarbages", () => Rooms.Count(l => l.StartsWith("sent randomizeGarbages")) == i);
            Game.Frames(3);
        }
        Assert.NotEqual(before, Bins());
        // The language message must relabel the play button to its English text.
        Command(servers.Rooms, "changeLang english", () => Game.Find("PlayButtonLabel").GetComponent<TextMeshProUGUI>().text == "Play");
        Command(servers.Rooms, "stopGame", Mode<ModeConfiguration>());
        Game.End();
    }
}
