// Stand-in for Unity's Input (mouse and touches), fed from a host queue, written for this game's scripts.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    /// <summary>
    /// Carries only finger, position, delta and phase; Unity's Touch also has tapCount, deltaTime,
    /// pressure, radius and more.
    /// </summary>
    public struct Touch
    {
        public int fingerId;
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
    }

    // Queued events apply at the start of the next frame, whether or not anything reads Input in it; each
    // button or finger changes at most once a frame, so a down and an up queued together span two frames.
    public static class Input
    {
        static readonly object gate = new object();
        static readonly Queue<(int id, Vector3 pos, bool down, TouchPhase phase)> queue = new Queue<(int, Vector3, bool, TouchPhase)>();
        static readonly List<Touch> live = new List<Touch>();
        static Vector3 mouse;
        static readonly bool[] held = new bool[3], pressed = new bool[3], released = new bool[3];
        static int frame = -1;
        const int Mouse = -100;

        public static void QueueMouse(Vector3 position, bool down, int button = 0) { lock (gate) queue.Enqueue((Mouse - button, position, down, 0)); }
        public static void QueueTouch(int fingerId, Vector2 position, TouchPhase phase) { lock (gate) queue.Enqueue((fingerId, position, false, phase)); }
        public static void Clear() { lock (gate) { frame = -1; queue.Clear(); live.Clear(); for (int i = 0; i < 3; i++) held[i] = pressed[i] = released[i] = false; } }

        internal static void Sync()
        {
            if (frame == Time.frameCount) return;
            frame = Time.frameCount;
            for (int i = 0; i < 3; i++) pressed[i] = released[i] = false;
            live.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < live.Count; i++) live[i] = new Touch { fingerId = live[i].fingerId, position = live[i].position, phase = TouchPhase.Stationary };
            var done = new HashSet<int>();
            lock (gate)
                while (queue.Count > 0 && done.Add(queue.Peek().id))
                {
                    var e = queue.Dequeue();
                    if (e.id <= Mouse)
                    {
                        int b = Mouse - e.id;
                        mouse = e.pos;
                        if (e.down != held[b]) { held[b] = e.down; pressed[b] = e.down; released[b] = !e.down; }
                        continue;
                    }
                    int k = live.FindIndex(t => t.fingerId == e.id);
                    Vector2 old = k >= 0 ? live[k].position : (Vector2)e.pos;
                    var touch = new Touch { fingerId = e.id, position = e.pos, deltaPosition = (Vector2)e.pos - old, phase = e.phase };
                    if (k >= 0) live[k] = touch; else live.Add(touch);
                }
        }

        public static Vector3 mousePosition { get { Sync(); return mouse; } }
        public static bool GetMouseButton(int button) { Sync(); return held[button]; }
        public static bool GetMouseButtonDown(int button) { Sync(); return pressed[button]; }
        public static bool GetMouseButtonUp(int button) { Sync(); return released[button]; }
        public static int touchCount { get { Sync(); return live.Count; } }
        public static Touch[] touches { get { Sync(); return live.ToArray(); } }
    }
}
