// Stand-in for the Unity engine's Debug class: the log goes to the console (stdout), for running the game's code outside Unity.
using System;
using System.Diagnostics;
using System.Threading;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Write(LogType.Log, message);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write(LogType.Log, string.Format(format, args));
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            Write(LogType.Warning, string.Format(format, args));
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Write(LogType.Error, string.Format(format, args));
        }

        public static void LogException(Exception exception)
        {
            Emit(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? string.Empty);
        }

        // Lines are drawn in the scene view only; there is none here.
        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f)
        {
        }

        private static void Write(LogType type, object message)
        {
            string condition = message == null ? "Null" : message.ToString();
            // Only errors get a stack trace here, while Unity's default settings also give one to
            // logs and warnings.
            string stackTrace = type == LogType.Error ? new StackTrace(2, true).ToString() : string.Empty;
            Emit(type, condition, stackTrace);
        }

        private static void Emit(LogType type, string condition, string stackTrace)
        {
            string line = type == LogType.Log ? condition : type + ": " + condition;
            if (type == LogType.Exception && stackTrace.Length > 0)
            {
                line += Environment.NewLine + stackTrace;
            }
            Console.Out.WriteLine(line);
            // As in Unity, Application.logMessageReceived hears the messages logged on the main thread.
            if (Thread.CurrentThread.ManagedThreadId == EngineLoop.MainThreadId)
            {
                Application.RaiseLogMessage(condition, stackTrace, type);
            }
        }
    }
}
