// Stand-in for the Unity engine's Debug class: the engine's log goes to this machine's console, and
// to Application.logMessageReceived as in the engine.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's LogType also has Assert as 1, which this stub leaves out; the other values keep
    /// Unity's numbers.
    /// </summary>
    public enum LogType { Error, Warning = 2, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }

        static void Write(LogType type, object message)
        {
            string line = type == LogType.Log ? "" + message : type + ": " + message;
            if (type == LogType.Log) Console.Out.WriteLine(line); else Console.Error.WriteLine(line);
            Application.LogMessage("" + message, "", type);
        }
    }
}
