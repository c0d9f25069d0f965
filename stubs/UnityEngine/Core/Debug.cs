// Stand-in for the Unity engine (not Unity's code): Debug logging, LogType and Application.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        static readonly object s_Lock = new object();

        public static void Log(object message) => Write(LogType.Log, Text(message), "");
        public static void LogWarning(object message) => Write(LogType.Warning, Text(message), "");
        public static void LogError(object message) => Write(LogType.Error, Text(message), Environment.StackTrace);
        public static void LogException(Exception exception) =>
            Write(LogType.Exception, $"{exception.GetType().Name}: {exception.Message}", exception.StackTrace ?? "");

        static string Text(object message) => message?.ToString() ?? "Null";

        // Printed to Console.Out (warnings and errors with a prefix), then raised on Application.logMessageReceived.
        static void Write(LogType type, string condition, string stackTrace)
        {
            string prefix = type switch
            {
                LogType.Warning => "[Warning] ",
                LogType.Error => "[Error] ",
                LogType.Assert => "[Assert] ",
                LogType.Exception => "[Exception] ",
                _ => "",
            };
            lock (s_Lock)
            {
                Console.Out.WriteLine(prefix + condition);
                if (type == LogType.Exception && stackTrace.Length > 0) Console.Out.WriteLine(stackTrace);
            }
            // Handlers run on whichever thread logged, a worker thread included. Unity raises
            // logMessageReceived only on the main thread and uses logMessageReceivedThreaded for
            // other threads.
            Application.Raise(condition, stackTrace, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        // Project Settings > Player > Version; the host may set it.
        public static string version { get; set; } = "1.0";

        internal static void Raise(string condition, string stackTrace, LogType type)
        {
            LogCallback handlers = logMessageReceived;
            if (handlers == null) return;
            foreach (LogCallback h in handlers.GetInvocationList())
            {
                try { h(condition, stackTrace, type); }
                catch (Exception e) { Console.Out.WriteLine("[Exception] in logMessageReceived handler: " + e); }
            }
        }
    }
}
