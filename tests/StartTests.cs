using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using USM = UnityEngine.SceneManagement.SceneManager;

[Collection("engine")]
public class StartTests : IDisposable
{
    readonly Servers servers;
    public StartTests(Servers servers) => this.servers = servers;

    public void Dispose()
    {
        Addressables.DownloadsFail = false;
        Game.End();
    }

    static bool Shown(string name) => GameObject.Find(name) != null;
    static string Text(string name) => GameObject.Find(name)?.GetComponent<TMP_Text>().text;
    static bool InGame => Object.FindObjectOfType<ModeManager>()?.CurrentMode is ModeConfiguration;
    static bool WastesLoaded => Text("LoadingSliderText") == "100%";
    int HardwarePosts => servers.Web.Lines.Count(l => l.StartsWith("POST /api/hardware "));

    void AssertWaitsOnAndKeepsPolling(string panel)
    {
        int posts = HardwarePosts;
        float fill = Game.Find("ProgressCommun").GetComponent<Image>().fillAmount;
        Game.Frames(2.5f);
        Assert.InRange(Math.Abs(Game.Find("ProgressCommun").GetComponent<Image>().fillAmount - fill), 0.45f, 0.55f);
        Game.Frames(3.5f);
        Assert.True(HardwarePosts > posts, "the device id is no longer posted");
        Assert.True(Shown(panel) && Shown("ProgressCommun") && !Shown("CheckPanel"));
    }

    static void AssertStuckOnNeedInternet()
    {
        Game.Until(() => Shown("NeedInternetPanel"));
        Game.Frames(10);
        Assert.True(Shown("NeedInternetPanel") && !Shown("CheckPanel") && USM.GetSceneByName(Host.DownloadScene).isLoaded);
    }

    // A configured device after one online start, restarted offline (web service and bundles unreachable) from a copy of its files without PlayerPrefs; lockFromNow sets the lock.
    string RestartOffline(int? lockFromNow, Action<string> edit = null)
    {
        var stored = Game.Start(servers);
        Game.Until(() => InGame);
        var dir = Game.Setup(servers, online: false);
        foreach (var file in Directory.GetFiles(stored, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith("PlayerPrefs.json") && !f.EndsWith("network.json")))
        {
            var copy = dir + file[stored.Length..];
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        if (lockFromNow is int seconds) PlayerPrefs.SetInt("securityLockConnexion", (int)DateTimeOffset.Now.ToUnixTimeSeconds() + seconds);
        edit?.Invoke(dir);
        Addressables.DownloadsFail = true;
        Host.Start();
        return dir;
    }

    // Job 1: a configured device gets and stores its config, downloads posters, waste list and bundles with each box ticked, then enters the game.
    [Fact]
    public void ConfiguredDeviceLoadsEverythingThenEntersTheGame()
    {
        var dir = Game.Start(servers);
        Game.Until(() => Shown("CheckPanel"));
        Assert.True(Shown("WifiOn") && !Shown("WifiOff"));
        var boxes = Object.FindObjectOfType<CheckboxManagerUI>();
        Game.Until(() => boxes.affichettesCheckbox.sprite == boxes.valideSprite);
        Assert.Equal(4, Directory.GetFiles(Path.Combine(dir, "AffichettesPNG"), "*.png").Length);
        Game.Until(() => new[] { boxes.wasteCheckbox, boxes.garbageCheckbox, boxes.sceneCheckbox, boxes.configurationCheckbox, boxes.affichettesCheckbox }.All(b => b.sprite == boxes.valideSprite));
        int posts = HardwarePosts;
        Game.Until(() => InGame);
        Game.Frames(10);
        Assert.Equal(posts, HardwarePosts);
        Assert.False(USM.GetSceneByName(Host.DownloadScene).isLoaded);
        Assert.Equal("Table de tri démo", (string)JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "gameConfig.json")))["name"]);
        Assert.True(File.Exists(Path.Combine(dir, "wastes.json")));
        Assert.Superset(Catalog.WasteIds.ToHashSet(), File.ReadAllLines(Path.Combine(dir, "UnityCache", "downloaded.txt")).ToHashSet());
        int connected = PlayerPrefs.GetInt("lastConnexion");
        Assert.InRange(DateTimeOffset.Now.ToUnixTimeSeconds() - connected, 0, 120);
        Assert.Equal(connected + 2592000, PlayerPrefs.GetInt("securityLockConnexion"));
    }

    // Job 2: the god-mode button deletes config, waste list, posters and bundle cache, and the checks run again up to the game.
    [Fact]
    public void CleanAppButtonDeletesTheDownloadsAndChecksAgain()
    {
        var dir = Game.Start(servers);
        Game.Until(() => WastesLoaded);
        int posts = HardwarePosts;
        Game.Click("CleanAppButton");
        Assert.Empty(Directory.GetFiles(Path.Combine(dir, "AffichettesPNG")));
        Assert.False(File.Exists(Path.Combine(dir, "gameConfig.json")) || File.Exists(Path.Combine(dir, "wastes.json")) || Directory.Exists(Path.Combine(dir, "UnityCache")));
        Game.Until(() => InGame);
        Assert.Equal(posts + 1, HardwarePosts);
        Assert.True(File.Exists(Path.Combine(dir, "gameConfig.json")) && File.Exists(Path.Combine(dir, "wastes.json")));
    }

    // Job 3: while loading, the screen shows the rules' name, waste count and bin colours, the last connexion, the version and the slider.
    [Fact]
    public void LoadingScreenShowsConsignesLastConnexionVersionAndSlider()
    {
        Game.Start(servers);
        Game.Until(() => WastesLoaded);
        Assert.Equal(1f, Game.Find("LoadingSliderFill").GetComponent<Image>().fillAmount);
        Assert.Equal("Consignes de tri démo", Text("NomConsigneText"));
        Assert.Equal("6", Text("NombreDechetConsigneText"));
        var bins = Game.Find("ConsigneGarbageGroup").transform;
        Assert.Equal(new[] { new Color(1, 0.84f, 0, 1), new Color(0.2f, 0.7f, 0.3f, 1), new Color(0.2f, 0.45f, 0.9f, 1), new Color(0.45f, 0.45f, 0.45f, 1) },
            Enumerable.Range(0, bins.childCount).Select(i => bins.GetChild(i).GetComponent<Image>().color));
        Assert.Equal(DateTimeOffset.FromUnixTimeSeconds(PlayerPrefs.GetInt("lastConnexion")).LocalDateTime.ToString("dd/MM/yyyy HH:mm:ss"), Text("LastConnexionText"));
        Assert.Equal("version : 1.0.0", Text("VersionNumber"));
    }

    // An unknown device shows the pairing code the web service made for it and keeps posting its id.
    [Fact]
    public void UnknownDeviceShowsItsPairingCode()
    {
        string device = "table-new-" + Guid.NewGuid().ToString("N")[..8];
        Game.Start(servers, device);
        Game.Until(() => Text("CodeAppareilText") is string code && code != "Load");
        Assert.Equal(servers.Web.Lines.Single(l => l.StartsWith($"new device {device}:")).Split(' ').Last(), Text("CodeAppareilText"));
        AssertWaitsOnAndKeepsPolling("NeedCodePanel");
    }

    // A first start with the web service unreachable keeps posting the device id: once it answers, the pairing code shows.
    [Fact]
    public void FirstStartOfflineKeepsPollingUntilTheWebServiceAnswers()
    {
        Game.Start(servers, "table-new-" + Guid.NewGuid().ToString("N")[..8], online: false);
        Game.Frames(8);
        Assert.Equal("Load", Text("CodeAppareilText"));
        using var back = Game.WebServiceBack(servers);
        Game.Until(() => Text("CodeAppareilText") != "Load", 30);
    }

    // An associated device without a config shows the config panel and keeps posting its id.
    [Fact]
    public void AssociatedDeviceWithoutConfigWaitsForOne()
    {
        Game.Start(servers, Game.AssociatedOnly);
        Game.Until(() => Shown("NeedGameConfigPanel"));
        AssertWaitsOnAndKeepsPolling("NeedGameConfigPanel");
    }

    // Connectivity is checked every 5 s against the settings' address and the Wi-Fi icon follows it.
    [Fact]
    public void WifiIconFollowsTheConnectivityCheck()
    {
        Game.Start(servers, online: false);
        Game.Frames(1);
        Assert.True(Shown("WifiOff") && !Shown("WifiOn"));
        using var check = new HttpListener { Prefixes = { Host.Setting("CheckConnexionAddress").Replace("connectivity-check", "") } };
        check.Start();
        Task.Run(async () => { while (check.IsListening) (await check.GetContextAsync()).Response.Close(); });
        Game.Frames(4.5f);
        Assert.True(Shown("WifiOn") && !Shown("WifiOff"));
        check.Stop();
        Game.Frames(5);
        Assert.True(Shown("WifiOff"));
    }

    // A stored answer without association shows its pairing code at once, one without config the config panel; neither has rules.
    [Theory]
    [InlineData("null", "NeedCodePanel", "K7P2QX")]
    [InlineData("\"tier-demo\"", "NeedGameConfigPanel", null)]
    public void StoredAnswerWithoutConfigShowsWhatIsMissing(string associate, string panel, string code)
    {
        var dir = Game.Setup(servers, "table-demo-09", online: false);
        File.WriteAllText(Path.Combine(dir, "gameConfig.json"), $"{{\"unique_id\":\"K7P2QX\",\"associate\":{associate},\"game_config\":null}}");
        Host.Start();
        Game.Frames(0.2f);
        Assert.True(Shown(panel) && !Shown("CheckPanel"));
        Assert.Equal(code, Text("CodeAppareilText"));
        Assert.Equal("Pas de consignes chargée !", Object.FindObjectOfType<ConsigneUiManager>().nomConsigne.text);
    }

    // Offline within the lock, the stored config, waste list and bundles start the app; only the config's wastes are kept.
    [Fact]
    public void OfflineWithinTheLockStartsFromWhatIsStored()
    {
        RestartOffline(3600, dir =>
        {
            var config = JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "gameConfig.json")));
            config["game_config"]["wastes"].AsArray().RemoveAt(5);
            File.WriteAllText(Path.Combine(dir, "gameConfig.json"), config.ToJsonString());
        });
        Game.Until(() => InGame);
        Assert.Equal(Catalog.WasteIds.SkipLast(1).Order(), Object.FindObjectOfType<WasteManager>().WastesPrefabs.Keys.Order());
    }

    // Waste bundles already on the device but no waste list yet: the wastes load once the list is fetched.
    [Fact]
    public void WastesOnTheDeviceLoadOnceTheirListIsFetched()
    {
        var dir = Game.Setup(servers);
        Directory.CreateDirectory(Path.Combine(dir, "UnityCache"));
        File.WriteAllLines(Path.Combine(dir, "UnityCache", "downloaded.txt"), Catalog.WasteIds);
        Host.Start();
        Game.Until(() => InGame);
        Assert.Equal(Catalog.WasteIds.Order(), Object.FindObjectOfType<WasteManager>().WastesPrefabs.Keys.Order());
    }

    // Offline past the lock, or with no lock, the app shows the needs-internet panel and never becomes ready.
    [Theory]
    [InlineData(-60)]
    [InlineData(null)]
    public void OfflinePastTheLockOrWithoutOneNeedsInternet(int? lockFromNow)
    {
        RestartOffline(lockFromNow);
        AssertStuckOnNeedInternet();
    }

    // A bundle download that fails shows the needs-internet panel and the app does not become ready.
    [Fact]
    public void FailedBundleDownloadNeedsInternet()
    {
        Addressables.DownloadsFail = true;
        Game.Start(servers);
        AssertStuckOnNeedInternet();
    }
}
