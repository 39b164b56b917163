// Stand-in for Unity's Application and Debug (paths set by the host, Quit ends the loop, logs to the console), written for this game's scripts.
using System;
using System.IO;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event Action quitting;
        public static event Action lowMemory;

        public static string dataPath { get; set; } = AppContext.BaseDirectory;
        public static string persistentDataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "persistent");
        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string version { get; set; } = "1.0";
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;

        public static void Quit() => Loop.RequestQuit();
        internal static void RaiseQuitting() => quitting?.Invoke();

        internal static void RaiseLog(string message, string stack, LogType type)
        {
            var h = logMessageReceived;
            if (h == null) return;
            // A log from another thread is posted to the loop and reaches handlers later, while
            // Unity passes only main-thread logs to this event.
            if (Loop.OnLoopThread) { try { h(message, stack, type); } catch (Exception e) { Console.WriteLine(e); } }
            else Loop.Post(() => logMessageReceived?.Invoke(message, stack, type));
        }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get; set; }
        // Host switch: echo logs to the console.
        public static bool WriteToConsole { get; set; } = true;

        public static void Log(object message) => Emit(LogType.Log, message, "");
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Emit(LogType.Warning, message, "");
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Emit(LogType.Error, message, "");
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) =>
            Emit(LogType.Exception, $"{exception.GetType().Name}: {exception.Message}", exception.StackTrace ?? "");
        public static void LogException(Exception exception, Object context) => LogException(exception);

        static void Emit(LogType type, object message, string stack)
        {
            string text = message?.ToString() ?? "Null";
            if (WriteToConsole) Console.WriteLine(type == LogType.Log ? text : $"[{type}] {text}" + (stack.Length > 0 ? "\n" + stack : ""));
            Application.RaiseLog(text, stack, type);
        }
    }
}
