// Stand-in for UnityEngine.Debug (Unity can't be had here): everything is written to Console.Out.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>Host hook: errors and exceptions logged since the last Engine.Reset.</summary>
        public static int ErrorCount { get; internal set; }

        public static void Log(object message) => Console.Out.WriteLine(message ?? "Null");

        public static void LogWarning(object message) => Log(message);

        public static void LogError(object message)
        {
            ErrorCount++;
            Log(message);
        }

        public static void LogException(Exception exception) => LogError(exception);
    }
}
