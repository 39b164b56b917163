/*
 * Starts a child process with a freshly picked loopback port substituted for "{port}" in its
 * arguments. It collects every line printed to stdout and stderr into one shared list.
 * Construction blocks until a line containing the ready text appears. Tests then poll that list
 * with WaitFor, send input with Type, and dispose to kill the process tree.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

// A stand-in server started by the test run on a free loopback port: its printout is kept, lines can be typed into it.
public sealed class ServerProcess : IDisposable
{
    public static readonly string Root = FindRoot();
    readonly Process process;
    readonly List<string> lines = new List<string>();
    public int Port { get; }

    public ServerProcess(string file, string arguments, string ready)
    {
        Port = FreePort();
        var info = new ProcessStartInfo(file, arguments.Replace("{port}", Port.ToString()))
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
            UseShellExecute = false, WorkingDirectory = Root,
        };
        process = Process.Start(info);
        // Both handlers run on pool threads, so each append locks the list, which is the same lock
        // Lines takes to copy it.
        process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
        process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        // Waits up to 60 seconds; on timeout the constructor throws with the printout gathered so
        // far.
        WaitFor(l => l.Contains(ready), 60);
    }

    public static ServerProcess Dotnet(string project, string extra = "") =>
        new ServerProcess("dotnet", $"{Path.Combine(Root, "stubs/Servers", project, "bin/Debug/net10.0", project + ".dll")} {{port}} {extra}", "listening");

    public static ServerProcess Remote() =>
        new ServerProcess("node", $"{Path.Combine(Root, "stubs/Servers/Remote/remote.js")} {{port}}", "listening");

    public string[] Lines { get { lock (lines) return lines.ToArray(); } }

    public void Type(string line) { process.StandardInput.WriteLine(line); process.StandardInput.Flush(); }

    /// <summary>
    /// Re-reads a fresh copy of the printout every 20 ms and returns the first matching line,
    /// including lines printed before the call.
    /// </summary>
    public string WaitFor(Func<string, bool> match, double seconds = 20)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (DateTime.UtcNow < end)
        {
            var found = Lines.FirstOrDefault(match);
            if (found != null) return found;
            Thread.Sleep(20);
        }
        throw new TimeoutException("no such line; printout:\n" + string.Join("\n", Lines));
    }

    public static int FreePort()
    {
        // Binding to port 0 makes the OS choose an unused port, which is read back and released.
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    static string FindRoot()
    {
        var dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "WasteSorting.sln"))) dir = Path.GetDirectoryName(dir);
        return dir;
    }

    public void Dispose()
    {
        // Kill(true) also ends the child's descendants, and the InvalidOperationException catch
        // still lets the handle be disposed.
        try { process.Kill(true); process.WaitForExit(5000); } catch (InvalidOperationException) { }
        process.Dispose();
    }
}
