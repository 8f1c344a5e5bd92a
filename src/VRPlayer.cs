/*
 * Static wrapper over an Android Java player class, reached through AndroidJavaClass static calls.
 * Initialize passes the current activity to the Java init method. SetLogFile maps the SDK log
 * level to a Java log level for console and file logging. GetVersion and GetDeviceID log any
 * exception and return null.
 */
using UnityEngine;
using System;

namespace VRPlayerSDK
{
    public class VRPlayer
    {
        public static AndroidJavaClass VRPlayerInstance()
        {
            return CloudPlayerSingleton.hwCloudPlayer;
        }

        /// <summary>
        /// The Java class handle is held in a static field, so every call shares one
        /// AndroidJavaClass instance.
        /// </summary>
        private static class CloudPlayerSingleton
        {
            private const string HW_CLASS_PATH = "com/galvorio/cloudplayer/sdk/GalvorioCloudPlayer";
            public static AndroidJavaClass hwCloudPlayer = new AndroidJavaClass(HW_CLASS_PATH);
        }

        public static void Initialize()
        {
            VRPlayerInstance().CallStatic("init", ActivityHelper.GetActivity());
        }

        public static void SetLogFile(PlayerLogLevel logLevel, string fileLogPath)
        {
            // The switch always overwrites this value, and any level outside Debug, Info and Error
            // maps to Disable.
            AndroidJavaObject androidLogLevel = HCPLogLevel.Info;
            switch (logLevel)
            {
                case PlayerLogLevel.Debug:
                    androidLogLevel = HCPLogLevel.Debug;
                    break;
                case PlayerLogLevel.Info:
                    androidLogLevel = HCPLogLevel.Info;
                    break;
                case PlayerLogLevel.Error:
                    androidLogLevel = HCPLogLevel.Error;
                    break;
                default:
                    androidLogLevel = HCPLogLevel.Disable;
                    break;
            }

            try
            {
                VRPlayerInstance().CallStatic("setConsoleLog", androidLogLevel);
                // Example: Debug with an empty path leaves console logging at Debug but sends
                // Disable to the file logger, still passing the empty path.
                if (string.IsNullOrEmpty(fileLogPath))
                {
                    androidLogLevel = HCPLogLevel.Disable;
                }
                VRPlayerInstance().CallStatic("setFileLog", androidLogLevel, fileLogPath);
            }
            catch (Exception e)
            {
                Log.Error("[init|setConsoleLog|setFileLog]" + e.Message);
            }
        }

        public static string GetVersion()
        {
            try
            {
                // A Java exception is logged, and the method then falls through to return null.
                return VRPlayerInstance().CallStatic<string>("getVersion");
            }
            catch (Exception e)
            {
                Log.Error("[getVersion]" + e.Message);
            }

            return null;
        }

        public static string GetDeviceID()
        {
            try
            {
                return VRPlayerInstance().CallStatic<string>("getDeviceId");
            }
            catch (Exception e)
            {
                Log.Error("[getDeviceId]" + e.Message);
            }

            return null;
        }
    }
}
