// Stands in for the Unity engine's Debug: a plain stand-in, not the engine. Writes to the console.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly object gate = new object();

        /// <summary>
        /// Always true in this stub, unlike Unity, which gives true only in the editor and in
        /// development builds.
        /// </summary>
        public static bool isDebugBuild
        {
            get { return true; }
        }

        static void Write(LogType type, object message, Object context)
        {
            string text = message == null ? "Null" : message.ToString();
            lock (gate)
            {
                if (type == LogType.Log) Console.Out.WriteLine(text);
                else Console.Error.WriteLine(type + ": " + text);
            }
        }

        public static void Log(object message) { Write(LogType.Log, message, null); }
        public static void Log(object message, Object context) { Write(LogType.Log, message, context); }
        public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message, context); }
        public static void LogError(object message) { Write(LogType.Error, message, null); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message, context); }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception, null);
        }

        public static void LogException(Exception exception, Object context)
        {
            Write(LogType.Exception, exception, context);
        }

        /// <summary>
        /// These DrawLine overloads draw nothing in this stub; Unity draws the line in the Scene
        /// view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }

        public static void Break() { }
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }
}
