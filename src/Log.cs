/*
 * Writes prefixed messages to the Unity console, filtered by the static LogLevel that
 * GalvorioVRPlayer sets in Awake.
 */
using UnityEngine;

namespace VRPlayerSDK
{
    public class Log 
    {
        private static readonly string prefix = "[" + nameof(GalvorioVRPlayer) + "]";
        public static PlayerLogLevel LogLevel = PlayerLogLevel.Debug;

        public static void Info(params string[] message)
        {
            // A message prints only when LogLevel compares at or above the required level in
            // PlayerLogLevel order.
            if (LogLevel >= PlayerLogLevel.Debug)
            {
                Debug.Log("[I]" + CreateLog(message));
            }
        }

        public static void Error(params string[] message)
        {
            if (LogLevel >= PlayerLogLevel.Error)
            {
                Debug.LogError("[E]" + CreateLog(message));
            }
        }

        private static string CreateLog(string[] message)
        {
            // Joins the parts with spaces, so Info("a", "b") gives the prefix followed by "a b".
            return prefix + string.Join(" ", message);
        }
    }
}
