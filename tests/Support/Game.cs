using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The stand-in servers, started once for the test run on free loopback ports and stopped at its end.
public sealed class Servers : IDisposable
{
    public readonly string Work = Directory.CreateTempSubdirectory("waste-servers-").FullName;
    public readonly ServerProcess Web, Rooms, Remote;

    public Servers()
    {
        Web = ServerProcess.Dotnet("WebService", Work);
        Rooms = ServerProcess.Dotnet("RoomServer");
        Remote = ServerProcess.Remote();
    }

    public void Dispose()
    {
        Web.Dispose(); Rooms.Dispose(); Remote.Dispose();
    }
}

[CollectionDefinition("engine")]
public class EngineCollection : ICollectionFixture<Servers> { }

// Runs the program as example/ joins it, one test at a time, in simulated frames.
public static class Game
{
    public const string Configured = "table-demo-01", AssociatedOnly = "table-demo-02";

    // A fresh device folder and settings pointing at the servers (web port 0: an unreachable web service); returns the folder.
    public static string Setup(Servers servers, string device = Configured, bool online = true)
    {
        End();
        var dir = Directory.CreateTempSubdirectory("waste-device-").FullName;
        int web = online ? servers.Web.Port : ServerProcess.FreePort();
        Host.Setup(dir, device, Host.WriteNetworkSettings(Path.Combine(dir, "settings"), web, servers.Rooms.Port, servers.Remote.Port));
        return dir;
    }

    // The web service back at the unreachable address of an offline Setup: each request there is passed on to it.
    public static IDisposable WebServiceBack(Servers servers)
    {
        var back = new HttpListener { Prefixes = { Host.Setting("Host") + "/" } };
        back.Start();
        Task.Run(async () =>
        {
            using var client = new HttpClient();
            while (back.IsListening)
            {
                var ctx = await back.GetContextAsync();
                var request = new HttpRequestMessage(new HttpMethod(ctx.Request.HttpMethod), $"http://127.0.0.1:{servers.Web.Port}{ctx.Request.RawUrl}");
                if (ctx.Request.HasEntityBody)
                {
                    request.Content = new StreamContent(ctx.Request.InputStream);
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", ctx.Request.ContentType);
                }
                using var answer = await client.SendAsync(request);
                ctx.Response.StatusCode = (int)answer.StatusCode;
                await answer.Content.CopyToAsync(ctx.Response.OutputStream);
                ctx.Response.Close();
            }
        });
        return back;
    }

    public static string Start(Servers servers, string device = Configured, bool online = true)
    {
        var dir = Setup(servers, device, online);
        Host.Start();
        return dir;
    }

    // Frames of simulated time; real time passes only while waiting for web requests.
    public static void Frames(float seconds, float step = 0.05f)
    {
        for (float t = 0; t < seconds; t += step) Frame(step);
    }

    public static void Frame(float step = 0.05f)
    {
        SpinWait.SpinUntil(() => UnityEngine.Networking.UnityWebRequest.InFlight == 0, 10000);
        Loop.Frame(step);
    }

    // Frames until done; web requests answer within the frame they were sent in (waited for in real time).
    public static void Until(Func<bool> done, float maxSeconds = 60, float step = 0.05f)
    {
        for (float t = 0; !done(); t += step)
        {
            if (t > maxSeconds) throw new TimeoutException($"condition not met in {maxSeconds} s");
            Frame(step);
        }
    }

    // Starts a configured device and plays until the in-game Configuration screen shows.
    public static string ToConfiguration(Servers servers)
    {
        var dir = Start(servers);
        Until(() => Object.FindObjectOfType<ModeManager>()?.CurrentMode is ModeConfiguration, 120);
        Frames(0.5f);
        return dir;
    }

    // Where a world point shows on the main camera's 1920 x 1080 screen, as typed input gives it.
    public static string ScreenPoint(Vector3 world)
    {
        var cam = Camera.main;
        var l = Quaternion.Inverse(cam.transform.rotation) * (world - cam.transform.position);
        float h = MathF.Tan(cam.fieldOfView * Mathf.Deg2Rad / 2);
        return $"{(l.x / l.z / (h * cam.aspect) + 1) * 960:0} {(l.y / l.z / h + 1) * 540:0}";
    }

    public static GameObject Find(string name) => GameObject.Find(name) ?? throw new Xunit.Sdk.XunitException("no object " + name);

    public static void Click(string name)
    {
        var go = Find(name);
        if (go.GetComponent<Button>() is Button b) Assert.True(b.Click(), name + " refused the click");
        else Assert.True(go.GetComponent<Toggle>().Click(), name + " refused the click");
        Frame();
    }

    // The last challenge is stopped first, as its handlers of static events outlive the scenes.
    public static void End()
    {
        lastChallenge?.stop();
        lastChallenge = null;
        Loop.Reset();
    }

    static ModeArcade lastChallenge;
    static Game() => ModeManager.onModeChange += mode => lastChallenge = mode as ModeArcade ?? lastChallenge;
}
