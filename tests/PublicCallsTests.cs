/*
 * Calls the public functions of the game's helpers, components and managers directly, and checks
 * what they return or change. HelpersGiveTheirResults runs one row per helper call: Call turns
 * each key into a string built from the helper's result, with a fresh work directory set as
 * Application.dataPath. Asynchronous calls are started on the game loop while the test pumps
 * frames until they finish, and InFrame posts a single call and runs one frame. The other two
 * tests build components into scenes through USM.BuildIn, then drive downloads, pointer events,
 * mode changes, scene loads and the quit upload as the game's own callers would.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using USM = UnityEngine.SceneManagement.SceneManager;

[Collection("engine")]
public class PublicCallsTests
{
    readonly Servers servers;
    public PublicCallsTests(Servers servers) => this.servers = servers;

    /// <summary>
    /// This is a real PNG in the web service's upload data. The rows read it as a 512 by 512 image,
    /// and the download test compares its saved copy with it byte for byte.
    /// </summary>
    static string Png => Path.Combine(ServerProcess.Root, "stubs/Servers/WebService/data/upload/affiche_verre.png");

    // The helpers' public functions give their results.
    [Theory]
    [InlineData("extension", ".png")]
    [InlineData("unreadableJson", "null")]
    [InlineData("texture", "512 512")]
    [InlineData("missingTexture", "2")]
    [InlineData("savedTexture", "1")]
    [InlineData("files", "b0")]
    [InlineData("unzip", "x False")]
    [InlineData("fileName", "file.zip")]
    [InlineData("bundle", "jar:file://<data>!/assets/a.bundle")]
    [InlineData("upper", "Déchet")]
    [InlineData("date", "1 janv. 1:00 1:30")]
    [InlineData("randomId", "True")]
    [InlineData("nan", "True False")]
    [InlineData("average", "(1.00, 2.00, 3.00)")]
    [InlineData("turn", "(0.00, 1.57, 0.00)")]
    [InlineData("length", "7")]
    [InlineData("clamp", "RGBA(1.000, 1.000, 1.000, 1.000) RGBA(2.000, 0.000, 2.000, 0.500)")]
    [InlineData("alpha", "RGBA(1.000, 1.000, 1.000, 0.500) 0.2")]
    [InlineData("net", "1,0.5,0,1")]
    [InlineData("map", "50")]
    [InlineData("color", "RGBA(1.000, 0.500, 0.000, 1.000)")]
    [InlineData("print", "a|--------------|b|--------------|1|Nom : w | x : 1 ; y : 2 ; z : 3\n-------------------------------------")]
    [InlineData("labels", "InGame InGameUI")]
    [InlineData("folder", "bouteille_plastique bouteille_verre")]
    public void HelpersGiveTheirResults(string call, string expected)
    {
        var dir = Game.Setup(servers);
        // Helpers that write under Application.dataPath, such as SaveTexture with its RenderOutput
        // folder, then write into this test's work directory.
        Application.dataPath = dir;
        Loop.Frame(1);
        Assert.Equal(expected, Call(call, dir));
        Game.End();
    }

    /// <summary>
    /// Each arm turns one helper result into the row's expected string. Examples: the average of
    /// zero and (2,4,6) is (1,2,3). The turn between 90° about y and identity is π/2, about 1.57,
    /// on y. Map sends 5 in 0–10 to 50 in 0–100. Color reads "1,0.5,x,1" as 1, 0.5, 0 for the
    /// unreadable x, and 1. Bundle swaps the work directory for &lt;data&gt;, so the row is the
    /// same on every machine. Any key not listed falls to the last arm, which is the "folder" row.
    /// </summary>
    static string Call(string call, string dir) => call switch
    {
        "extension" => FileHelper.getExtensionFromNameFile(Png),
        "unreadableJson" => FileHelper.GetJsonFromFilePath(Path.Combine(dir, "none.json")).ToString(),
        "texture" => $"{FileHelper.LoadTexture2D(Png).width} {FileHelper.LoadSprite(Png).rect.height}",
        "missingTexture" => $"{FileHelper.LoadTexture2D("none.png").width}",
        "savedTexture" => Saved(),
        "files" => Files(),
        "unzip" => Unzip(),
        "fileName" => PathHelper.getFileNameFromUrl("http://host/upload/file.zip"),
        "bundle" => PathHelper.GetBundlePathForLoadFromFile("a.bundle").Replace(dir, "<data>"),
        "upper" => "déchet".FirstCharToUpper(),
        "date" => $"{StringExtensions.DateFromTimestamp(Local(1, 0))} {StringExtensions.HourFromTimestamp(Local(1, 30))}",
        "randomId" => $"{Regex.IsMatch(StringExtensions.getRandomId(12), "^[a-z0-9]{12}$")}",
        "nan" => $"{new Vector3(float.NaN, 0, 0).isNaN()} {Vector3.one.isNaN()}",
        "average" => Extensions.GetAvgVector(new[] { Vector3.zero, new Vector3(2, 4, 6) }).ToString(),
        "turn" => Extensions.GetQuaternionDiffAsVector(Quaternion.Euler(0, 90, 0), Quaternion.identity).ToString(),
        "length" => $"{Length()}",
        "clamp" => $"{new Color(2, 2, 2, 0.5f).clamp(Color.black, Color.white)} {new Color(2, 0, 2, 0.5f).clamp(Color.black, Color.white)}",
        "alpha" => $"{Color.white.setAlpha(0.5f)} {Alpha()}",
        "net" => WithDecimalComma(() => new Color(1, 0.5f, 0, 1).parseForNet()),
        "map" => $"{5f.Map(0, 10, 0, 100)}",
        "color" => HelperDebug.getColor("1,0.5,x,1", ',').ToString(),
        "print" => Printed(),
        "labels" => Awaited(Labels),
        _ => Awaited(async () => string.Join(" ", (await AddressableHelper.GetAllAssetsInFolderAsync<GameObject>("bouteille", null)).Select(g => g.name))),
    };

    // As on a device whose locale writes decimals with a comma.
    static string WithDecimalComma(Func<string> call)
    {
        var culture = CultureInfo.CurrentCulture;
        // The culture is switched to fr-FR for the call and restored in finally, even when the
        // call throws. The "net" row still expects "1,0.5,0,1", so parseForNet writes decimal
        // points despite the comma culture.
        CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
        try { return call(); } finally { CultureInfo.CurrentCulture = culture; }
    }

    /// <summary>
    /// This gives the Unix seconds for 1 January 1970 at the given local time, so the helpers see
    /// that wall time whatever the machine's zone. In UTC+1, Local(1, 0) is 0 and Local(1, 30) is
    /// 1800.
    /// </summary>
    static int Local(int hour, int minute) => (int)new DateTimeOffset(new DateTime(1970, 1, 1, hour, minute, 0, DateTimeKind.Local)).ToUnixTimeSeconds();

    static string Saved()
    {
        FileHelper.SaveTexture(FileHelper.LoadTexture2D(Png));
        // The row expects exactly one R_*.png file in RenderOutput after one save.
        return $"{Directory.GetFiles(Path.Combine(Application.dataPath, "RenderOutput"), "R_*.png").Length}";
    }

    static string Files()
    {
        // The file is created with "a", overwritten with "b", read back as "b" with any line end
        // trimmed, and then the folder's files are deleted, so the row expects "b0".
        PathHelper.createDirectory("out");
        var path = PathHelper.GetPath("out/a.txt");
        FileHelper.CreateFileOnPath(path, "a");
        FileHelper.UpdateFileOnPath(path, "b");
        var text = File.ReadAllText(path).Trim();
        PathHelper.deleteAllFiles("out");
        return text + Directory.GetFiles(PathHelper.GetPath("out")).Length;
    }

    static string Unzip()
    {
        var zip = Path.Combine(Application.streamingAssetsPath, "pack.zip");
        // The nested usings close the entry writer and then the archive, and ZipArchive writes the
        // zip's central directory on close, so pack.zip is complete before unzipFile opens it.
        using (var archive = ZipFile.Open(zip, ZipArchiveMode.Create))
        using (var writer = new StreamWriter(archive.CreateEntry("x.txt").Open())) writer.Write("x");
        FileHelper.unzipFile("pack.zip", true);
        // The row "x False" means the entry was extracted beside the archive, and after this call
        // with true the archive no longer exists.
        return File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "x.txt")) + " " + File.Exists(zip);
    }

    static float Length()
    {
        var line = new GameObject("line").AddComponent<LineRenderer>();
        // The segment lengths are 5, from (0,0,0) to (3,4,0), and 2, up in z, which give the row's
        // 7.
        line.positionCount = 3;
        line.SetPositions(new[] { Vector3.zero, new Vector3(3, 4, 0), new Vector3(3, 4, 2) });
        return line.GetLength();
    }

    static float Alpha()
    {
        var image = new GameObject("image").AddComponent<Image>();
        // A new image is white, so the row reads the 0.2 alpha back from its colour.
        image.setAlpha(0.2f);
        return image.color.a;
    }

    static string Printed()
    {
        var logs = new List<string>();
        // Every message logged between subscribing and unsubscribing is kept. Unsubscribing keeps
        // later logs out of the result, and the kept messages are joined with "|".
        Application.LogCallback keep = (message, stack, type) => logs.Add(message);
        Application.logMessageReceived += keep;
        HelperDebug.printTab(new[] { "a" });
        HelperDebug.printList(new List<string> { "b" });
        HelperDebug.printCollection(new[] { 1 });
        var w = new GameObject("w");
        w.transform.position = new Vector3(1, 2, 3);
        HelperDebug.printMoveFromGameObject(new List<GameObject> { w });
        Application.logMessageReceived -= keep;
        return string.Join("|", logs);
    }

    static async Task<string> Labels()
    {
        var locations = new List<UnityEngine.ResourceManagement.ResourceLocations.IResourceLocation>();
        // GetAllByLabel fills the given list, and the row expects the primary keys of the
        // locations labelled Scene.
        await AddressableHelper.GetAllByLabel("Scene", locations);
        return string.Join(" ", locations.Select(l => l.PrimaryKey));
    }

    static string Awaited(Func<Task<string>> start)
    {
        Task<string> task = null;
        // The task is started on the game loop, and frames are pumped until it completes, for up
        // to 5000 ms. If the task faulted, Result throws an AggregateException. If it is still
        // running, Result blocks.
        Loop.Post(() => task = start());
        SpinWait.SpinUntil(() => { Game.Frame(); return task?.IsCompleted == true; }, 5000);
        return task.Result;
    }

    // A file download saves the file; an error answer later leaves that file as it was.
    [Fact]
    public void FileDownloadKeepsTheSavedFileWhenTheServerAnswersAnError()
    {
        Game.Setup(servers);
        Image runner = null;
        // A scene named Downloads gets an Image only so that it can run the coroutines.
        USM.BuildIn("Downloads", () => runner = Host.Add<Image>("Runner"));
        string saved = null, error = null, url = Host.Setting("Host");
        // The first download comes from the service's upload path and reports the saved file's
        // path.
        InFrame(() => runner.StartCoroutine(HttpHelper.getFileFromWeb(url + "/upload", "affiche_verre.png", "posters", path => saved = path)));
        Game.Until(() => saved != null, 5);
        // The second asks for a path that answers an error, with no success callback, and the test
        // waits for the error callback.
        InFrame(() => runner.StartCoroutine(HttpHelper.getFileFromWeb(url + "/nowhere", "affiche_verre.png", "posters", null, e => error = e)));
        Game.Until(() => error != null, 5);
        // The saved file still equals the source PNG byte for byte, so the error answer did not
        // overwrite it.
        Assert.Equal(File.ReadAllBytes(Png), File.ReadAllBytes(saved));
        Game.End();
    }

    /// <summary>
    /// Wraps one action in a UnityEvent, for the fields that take an event.
    /// </summary>
    static UnityEvent Event(UnityAction action)
    {
        var e = new UnityEvent();
        e.AddListener(action);
        return e;
    }

    /// <summary>
    /// The asserts that follow InFrame rely on the posted call having run within that one frame.
    /// </summary>
    static void InFrame(Action call)
    {
        Loop.Post(call);
        Game.Frame();
    }

    static bool Loaded(string scene) => USM.GetSceneByName(scene).isLoaded;

    // Components added to the in-game scenes as a scene file holds them, then the managers' public calls, each as its caller would.
    [Fact]
    public void ComponentsAndManagersAnswerTheirCalls()
    {
        var dir = Game.ToConfiguration(servers);
        CallFunction call = null; ChangeSpawnerTooltip tooltip = null; DisplayFPS fps = null; CubeMapMaker cube = null; AffCoord coords = null;
        GameObject[] belts = null; RectTransform floating = null; UIManager panels = null;
        USM.BuildIn("InGameUI", () =>
        {
            call = Host.Add<CallFunction>("CallFunction");
            // CallFunction is wired to the configuration panel's play event, so calling it later
            // starts a game.
            Host.Set(call, "functionToCall", Event(Object.FindObjectOfType<PanelConfiguration>().playPressed));
            tooltip = Host.Add<ChangeSpawnerTooltip>("TooltipSwitch");
            // The entry is set to fire on start and on the "Tutoriel" mode, and each time it asks
            // the tooltip switch to keep spawner tooltips shown.
            Host.Set(Host.Add<FunctionOnMode>("FunctionOnMode"), "functionSettings", new List<FunctionOnMode.FunctionSettings> {
                new FunctionOnMode.FunctionSettings { invokeOnStart = true, invokeOnMode = "Tutoriel", toInvoke = Event(() => tooltip.ChangeAlwaysShowTooltip(true)) } });
            // These are two belts for the selector, and after play only the second stays active.
            belts = new[] { Host.Node("Belt"), Host.Node("BeltOnePlayer") };
            Host.Set(Host.Add<ConveyorBeltSelector>("BeltSelector"), "conveyorBelts", belts);
            fps = Host.Add<DisplayFPS>("FPS");
            fps.displaytxt = Host.Add<Text>("FPSText", fps.transform);
            cube = Host.Add<CubeMapMaker>("CubeMapMaker");
            coords = Host.Add<AffCoord>("Coords");
            coords.objs = new[] { Game.Find("Spot1") };
            // A floating waste on the InGameUI canvas, with its animator and drag handling, serves
            // the pointer events below.
            floating = Host.Add<RectTransform>("HomeWaste", Game.Find("InGameUI").transform);
            floating.gameObject.AddComponent<Animator>().controller = Animators.FloatingWaste;
            floating.gameObject.AddComponent<Home_Waste2D_Interaction>();
            panels = Host.Add<UIManager>("UIManager");
            panels.fullscreenUIParent = Host.Node("Fullscreen", panels.transform);
            panels.overlayUIParent = Host.Node("Overlays", panels.transform);
            panels.configPanel = USM.BuildPrefab(() => new GameObject("ConfigPanel"));
            // The four overlays share one prefab of a CanvasGroup object, which gives four
            // children under Overlays.
            panels.gameOverlay = panels.tooltipOverlay = panels.garbageSwapingOverlay = panels.generalOverlay = USM.BuildPrefab(() => new GameObject("Overlay").AddComponent<CanvasGroup>());
            panels.fadeTransistion = Host.Add<CanvasGroup>("Fade", panels.transform);
        });
        Game.Frames(1);
        Assert.Equal("20", fps.displaytxt.text);
        // Skip(1) drops the Fullscreen node itself, which GetComponentsInChildren returns first,
        // leaving only the spawned config panel.
        Assert.Equal(new[] { "ConfigPanel(Clone)" }, panels.fullscreenUIParent.GetComponentsInChildren<Transform>().Skip(1).Select(t => t.name));
        Assert.Equal(4, panels.overlayUIParent.transform.childCount);
        // After the first frame, the fade object is inactive.
        Assert.False(panels.fadeTransistion.gameObject.activeSelf);

        Assert.StartsWith("Nom : Spot1 | x : -1.2 ; y : 0 ; z : 0.6\n---", coords.toString());
        // Without a cubemap, the maker logs an error to logs.json. With one, it runs through and
        // leaves no Camera component on its object.
        InFrame(cube.CreateCubeMap);
        Assert.Contains("CubeMap not found", File.ReadAllText(Path.Combine(dir, "logs.json")));
        cube.cubeMap = new Cubemap();
        InFrame(cube.CreateCubeMap);
        Assert.Null(cube.GetComponent<Camera>());

        // This builds pointer events at screen points, which EventSystem.Send delivers to the
        // floating waste's enabled handlers.
        PointerEventData At(float x, float y) => new PointerEventData(EventSystem.current) { position = new Vector2(x, y) };
        EventSystem.Send<IPointerDownHandler>(floating.gameObject, h => h.OnPointerDown(At(100, 100)));
        EventSystem.Send<IDragHandler>(floating.gameObject, h => h.OnDrag(At(300, 200)));
        // Dragging from (100,100) to (300,200) moves the waste off its rest position.
        Assert.NotEqual(Vector2.zero, floating.anchoredPosition);
        EventSystem.Send<IEndDragHandler>(floating.gameObject, h => h.OnEndDrag(At(300, 200)));
        Game.Frames(1.5f);
        // Some 1.5 after the release, the waste is back at zero with its animator enabled.
        Assert.Equal(Vector2.zero, floating.anchoredPosition);
        Assert.True(floating.GetComponent<Animator>().enabled);

        // Invoking CallFunction presses play through the wired event. Once tutorial mode starts,
        // the selector leaves only the second belt active, and the FunctionOnMode entry has made
        // every spawner always show its tooltip.
        InFrame(call.callFunction);
        Game.Until(() => Object.FindObjectOfType<ModeManager>().CurrentMode is ModeTuto);
        Assert.Equal(new[] { false, true }, belts.Select(b => b.activeSelf));
        Assert.All(Object.FindObjectsOfType<Spawner>(), s => Assert.True(s.AlwaysShowTooltip));
        // Launching a hard arcade game switches the mode within the one posted frame.
        InFrame(() => Object.FindObjectOfType<GameManager>().launchArcadeGame(GameDifficulty.Difficulty.Hard));
        Assert.IsType<ModeArcade>(Object.FindObjectOfType<ModeManager>().CurrentMode);

        // This is the game's own SceneManager component, not Unity's, which this file calls USM.
        var scenes = Object.FindObjectOfType<SceneManager>();
        InFrame(scenes.printListScenes);
        // Loading the downloaded scene by name replaces InGame.
        InFrame(() => scenes.loadSceneFromName(Host.DownloadScene));
        Game.Until(() => Loaded(Host.DownloadScene) && !Loaded("InGame"));
        // The launcher button brings back InGame and InGameUI and unloads the downloaded scene.
        InFrame(() => scenes.loadingSceneFromLauncherButton("InGame", "InGameUI"));
        Game.Until(() => Loaded("InGame") && Loaded("InGameUI") && !Loaded(Host.DownloadScene));
        // The bubble loads the downloaded scene beside InGame.
        InFrame(() => scenes.loadingSceneFromBubble(Host.DownloadScene));
        Game.Until(() => Loaded(Host.DownloadScene) && Loaded("InGame"));

        var stats = Path.Combine(dir, PersistanceData.PREFIX_GAMESTAT + "test.json");
        // The statistics file carries the work folder's name, so the service's log can tie the
        // upload to this run.
        File.WriteAllText(stats, $"{{\"device\":\"{Path.GetFileName(dir)}\"}}");
        InFrame(Object.FindObjectOfType<AppManager>().QuitApplication);
        Game.Until(() => Loop.HasQuit);
        // At quit the file is posted and deleted, and the service logs both the statistic and the
        // earlier CubeMap error.
        Assert.False(File.Exists(stats));
        servers.Web.WaitFor(l => l.Contains("received statistic") && l.Contains(Path.GetFileName(dir)));
        servers.Web.WaitFor(l => l.Contains("received error") && l.Contains("CubeMap not found"));
        Game.End();
    }
}
