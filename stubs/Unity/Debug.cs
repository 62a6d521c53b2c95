// Stand-in for the game engine's API (see README): keeps values, does the math, renders nothing.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Log,
        Exception
    }

    public interface ILogHandler
    {
        void LogFormat(LogType logType, Object context, string format, params object[] args);
        void LogException(Exception exception, Object context);
    }

    /// <summary>Writes every message to standard output, errors and warnings with a prefix.</summary>
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        internal static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
    }
}
