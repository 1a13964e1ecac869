// Stand-in for UnityEngine.Debug (Unity engine): one line a message to EngineHost.Output, plain.
using System;
using System.Globalization;

namespace UnityEngine
{
    public static class Debug
    {
        static void Write(string prefix, object message) =>
            EngineHost.Output.WriteLine(prefix + (message == null ? "Null" : message.ToString()));

        static string Format(string format, object[] args) => string.Format(CultureInfo.InvariantCulture, format, args);
        public static void Log(object message) => Write("", message);
        public static void LogFormat(string format, params object[] args) => Write("", Format(format, args));
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogErrorFormat(string format, params object[] args) => Write("Error: ", Format(format, args));
        public static void LogErrorFormat(Object context, string format, params object[] args) => Write("Error: ", Format(format, args));

        public static void LogException(Exception exception) =>
            Write("Exception: ", exception.GetType().FullName + ": " + exception.Message + " " + FirstFrame(exception));

        // Where in the game's code it was thrown: the first line of the stack trace outside the framework.
        static string FirstFrame(Exception exception)
        {
            foreach (string frame in (exception.StackTrace ?? string.Empty).Split('\n'))
                if (!frame.Trim().StartsWith("at System."))
                    return frame.Trim();
            return string.Empty;
        }
    }
}
