// Stand-in for UnityEngine's Debug: writes each message as one line on standard output.
using System;
using System.Globalization;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Write(LogType.Log, message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write(LogType.Log, Format(format, args));
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message);
        }

        /// <summary>
        /// The context object is ignored in this stub; Unity uses it to link the message to that
        /// object.
        /// </summary>
        public static void LogWarning(object message, Object context)
        {
            Write(LogType.Warning, message);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            Write(LogType.Warning, Format(format, args));
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message);
        }

        public static void LogError(object message, Object context)
        {
            Write(LogType.Error, message);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Write(LogType.Error, Format(format, args));
        }

        public static void LogException(Exception exception)
        {
            if (exception == null)
            {
                return;
            }
            // One line: the exception and where it was thrown.
            string stackTrace = exception.StackTrace ?? "";
            // Only the first stack frame is kept in this stub, where Unity logs the full stack
            // trace.
            string thrownAt = stackTrace.Split('\n')[0].Trim();
            string message = exception.GetType().Name + ": " + exception.Message;
            Console.Out.WriteLine("[Exception] " + (thrownAt.Length == 0 ? message : message + " (" + thrownAt + ")"));
        }

        private static string Format(string format, object[] args)
        {
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }

        private static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Out.WriteLine("[" + Label(type) + "] " + text);
        }

        private static string Label(LogType type)
        {
            return type == LogType.Log ? "Log" : type == LogType.Warning ? "Warning" : "Error";
        }
    }
}
