// Stands in for the touch screen: lines typed on stdin become clicks, presses, mouse and touch input.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Terminal
{
    public const string Help = "commands: click <object> | press <object> | release <object> | mouse <x> <y> down|move|up"
        + " | touch <id> <x> <y> began|moved|ended | list | wait [seconds] | quit   (x, y: screen pixels from the bottom left)";
    /// <summary>
    /// Whether the simulated mouse button is down, kept across mouse commands so that move can keep
    /// dragging.
    /// </summary>
    static bool mouseHeld;

    // Reads lines on a background thread and hands each to the loop; "wait <s>" holds the next lines back.
    public static void Listen(TextReader input)
    {
        // A background thread, so a ReadLine still blocked at quit does not keep the process
        // alive.
        new Thread(() =>
        {
            for (string read; (read = input.ReadLine()) != null;)
            {
                // read is one variable shared by every iteration; copying it gives each posted
                // lambda its own line.
                string line = read;
                var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                // Only a wait with a parsable number sleeps here, holding back later lines while
                // the loop keeps running; "wait" alone or "wait x" is posted and does nothing in
                // Run.
                if (w.Length > 1 && w[0] == "wait" && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var s))
                    Thread.Sleep(TimeSpan.FromSeconds(s));
                else Loop.Post(() => Run(line));
            }
        }) { IsBackground = true, Name = "terminal" }.Start();
    }

    // Runs one command on the loop thread.
    public static void Run(string line)
    {
        var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return;
        // Joining the rest keeps names that contain spaces, though runs of spaces collapse: "click
        // Play  Button" looks for "Play Button".
        string rest = string.Join(" ", w.Skip(1));
        try
        {
            switch (w[0])
            {
                case "click": Click(rest); break;
                case "press": Pointer<IPointerDownHandler>(rest, (h, e) => h.OnPointerDown(e)); break;
                case "release": Pointer<IPointerUpHandler>(rest, (h, e) => h.OnPointerUp(e)); break;
                case "mouse":
                    // Too few words raise IndexOutOfRangeException and an unknown action
                    // FormatException, both caught below.
                    if (w[3] != "down" && w[3] != "move" && w[3] != "up") throw new FormatException();
                    // down sets held, up clears it, and move keeps the earlier state: down then
                    // move queues held twice; up then move queues not held twice.
                    mouseHeld = w[3] == "down" || w[3] == "move" && mouseHeld;
                    Input.QueueMouse(new Vector3(F(w[1]), F(w[2]), 0), mouseHeld);
                    break;
                case "touch":
                    // The phase parses case-insensitively and accepts any TouchPhase name or
                    // number, so stationary and canceled work too.
                    Input.QueueTouch(int.Parse(w[1]), new Vector2(F(w[2]), F(w[3])), Enum.Parse<TouchPhase>(w[4], true));
                    break;
                case "list": List(); break;
                case "wait": break;
                case "quit": Application.Quit(); break;
                default: Console.WriteLine(Help); break;
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
        {
            Console.WriteLine(Help);
        }
    }

    /// <summary>
    /// With the invariant culture a dot is always the decimal separator, whatever the system
    /// locale.
    /// </summary>
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>
    /// GameObject.Find sees only active objects and returns the first match; a miss is also
    /// reported on the console.
    /// </summary>
    static GameObject Find(string name)
    {
        var g = GameObject.Find(name);
        if (g == null) Console.WriteLine($"> no active object named '{name}'");
        return g;
    }

    static void Click(string name)
    {
        var g = Find(name);
        if (g == null) return;
        var toggle = g.GetComponent<Toggle>();
        // A Button wins over a Toggle on the same object; the "&& b" test uses Unity's
        // destroyed-object check, so a destroyed Button falls through to the toggle.
        bool ok = g.GetComponent<Button>() is Button b && b ? b.Click() : toggle && toggle.Click();
        // isOn is read after the click, so it shows the new state.
        Console.WriteLine(ok ? $"> clicked {name}" + (toggle ? $" (isOn {toggle.isOn})" : "") : $"> '{name}' cannot be clicked");
    }

    static void Pointer<T>(string name, Action<T, PointerEventData> call) where T : class
    {
        var g = Find(name);
        // Each handler gets a fresh PointerEventData tied to the current EventSystem; nothing is
        // sent when the object is not found.
        if (g != null) EventSystem.Send<T>(g, h => call(h, new PointerEventData(EventSystem.current)));
    }

    // The active buttons, toggles, non-empty texts, and the wastes and bins with their screen points.
    static void List()
    {
        // FindObjectsOfType without arguments lists only active objects, the same ones Find can
        // reach.
        Console.WriteLine("> buttons: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<Button>().Select(b => b.name)));
        Console.WriteLine("> toggles: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<Toggle>().Select(t => $"{t.name} ({(t.isOn ? "on" : "off")})")));
        foreach (var t in UnityEngine.Object.FindObjectsOfType<TMP_Text>().Where(t => t.text != ""))
            Console.WriteLine($"> text {t.name}: {t.text}");
        foreach (var w in UnityEngine.Object.FindObjectsOfType<Waste>()) Console.WriteLine($"> waste {w.name} at {ToScreen(w.transform.position)}");
        // A bin with no GarbageData prints an empty id.
        foreach (var g in UnityEngine.Object.FindObjectsOfType<Garbage>()) Console.WriteLine($"> bin {g.GarbageData?.Id} at {ToScreen(g.transform.position)}");
    }

    // Where a world point shows on the screen (the inverse of Camera.ScreenPointToRay).
    static string ToScreen(Vector3 world)
    {
        var cam = Camera.main;
        // Moves the point into camera space, with z pointing forward; with no camera l stays zero
        // and the next check returns before cam is read.
        Vector3 l = cam ? Quaternion.Inverse(cam.transform.rotation) * (world - cam.transform.position) : Vector3.zero;
        if (l.z <= 0) return "(off screen)";
        // h is the half-height of the view at depth 1; x is divided by h times aspect, the
        // half-width.
        float h = MathF.Tan(cam.fieldOfView * Mathf.Deg2Rad / 2);
        // Example: a field of view of 60 gives h ≈ 0.577, so a point at l = (0, 0.577, 1) maps to
        // x = width/2 and y = height, the top centre.
        return $"{(l.x / l.z / (h * cam.aspect) + 1) / 2 * Screen.width:0} {(l.y / l.z / h + 1) / 2 * Screen.height:0}";
    }
}
