/*
 * The game's debug log by channel: each line goes to Debug.Log with its channel's name in front.
 */
namespace UnityEngine
{
    public static class DebugHelper
    {
        public static void Log(DebugName channel, object message)
        {
            Debug.Log("[" + channel + "] " + message);
        }

        public static void LogFormat(DebugName channel, string format, params object[] args)
        {
            Log(channel, string.Format(format, args));
        }

        public static void LogError(DebugName channel, object message)
        {
            Debug.LogError("[" + channel + "] " + message);
        }

        public static void LogErrorFormat(DebugName channel, string format, params object[] args)
        {
            LogError(channel, string.Format(format, args));
        }
    }
}
