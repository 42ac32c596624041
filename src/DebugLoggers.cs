namespace Weldenex
{
    /// <summary>
    /// The game's logger, writing through the engine's log.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            UnityEngine.Debug.Log(message);
        }

        public static void LogError(object message)
        {
            UnityEngine.Debug.LogError(message);
        }
    }
}

namespace Idsky
{
    /// <summary>
    /// Logger whose plain messages the server setting isDebugEnable can switch off; errors always show.
    /// </summary>
    public static class Debug
    {
        public static bool isEnable = true;

        public static void Log(object message)
        {
            if (isEnable)
            {
                UnityEngine.Debug.Log(message);
            }
        }

        public static void LogError(object message)
        {
            UnityEngine.Debug.LogError(message);
        }
    }
}
