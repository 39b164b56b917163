// The player: sets up the host, loads the player scene and runs frames in real time, with terminal input.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    const string Usage = "usage: Example [--data <dir>] [--device <id>] [--web-port <n>] [--room-port <n>] [--remote-port <n>]";

    public static int Main(string[] args)
    {
        // By default data is .run-data, relative to the working directory until GetFullPath below;
        // a port of 0 means the flag was not given.
        string data = ".run-data", device = null;
        int web = 0, room = 0, remote = 0;
        // Arguments come in flag-value pairs; a trailing flag with no value switches on an empty
        // string, so it fails like an unknown flag: "Example --data" prints usage and returns 2.
        for (int i = 0; i < args.Length; i += 2)
        {
            string v = i + 1 < args.Length ? args[i + 1] : null;
            switch (v == null ? "" : args[i])
            {
                case "--data": data = v; break;
                case "--device": device = v; break;
                case "--web-port": web = int.Parse(v); break;
                case "--room-port": room = int.Parse(v); break;
                case "--remote-port": remote = int.Parse(v); break;
                default: Console.Error.WriteLine(Usage); return 2;
            }
        }
        data = Path.GetFullPath(data);
        // persistentDataPath under <data>/persistent; given ports make a settings copy under <data>/StreamingAssets.
        string settings = web + room + remote > 0 ? Host.WriteNetworkSettings(Path.Combine(data, "StreamingAssets"), web, room, remote) : null;
        Host.Setup(Path.Combine(data, "persistent"), device, settings);
        // The first Ctrl+C cancels termination and asks the loop to quit; once Loop.HasQuit is
        // true, a further Ctrl+C ends the process.
        Console.CancelKeyPress += (_, e) => { if (!Loop.HasQuit) { e.Cancel = true; Loop.Post(Application.Quit); } };
        Debug.Log($"device {SystemInfo.deviceUniqueIdentifier}, data {Application.persistentDataPath}, settings {Application.streamingAssetsPath}");
        Console.WriteLine(Terminal.Help);
        Host.LogFlow();
        Host.Start();
        // Listen returns at once, leaving its reader on a background thread, so the loop can then
        // run on this thread.
        Terminal.Listen(Console.In);
        Loop.RunRealtime();
        return 0;
    }
}
