/*
 * Exposes four log level constants of a Java class as lazily fetched AndroidJavaObject properties.
 * Each getter reads its static field from the shared class handle on first use and caches it. If
 * the read throws, the error is logged, null is returned, and the next access tries again.
 */
using System;
using UnityEngine;

namespace VRPlayerSDK
{
    public class HCPLogLevel
    {
        /// <summary>
        /// Slash-separated path of the Java class whose static fields the getters read.
        /// </summary>
        private static string HCPLogLevelClassPath = "com/galvorio/cloudplayer/sdk/HCPLogLevel";

        /// <summary>
        /// Returns the one class handle created by LogLevelSingleton and shared by all four
        /// getters.
        /// </summary>
        static AndroidJavaClass  GetLogLevelInstance()
        {
            return LogLevelSingleton.hcpLogLevel;
        }

        private static AndroidJavaObject _debug = null;
        public static AndroidJavaObject Debug
        {
            get
            {
                // A null cache means the field was never read or the last read failed; either case
                // triggers a new read.
                if (_debug == null)
                {
                    try
                    {
                        _debug = GetLogLevelInstance().GetStatic<AndroidJavaObject>("HCP_LOG_LEVEL_DEBUG");
                    }
                    catch (Exception e)
                    {
                        Log.Error(nameof(HCPLogLevel)+" [getInfo]" + e.Message);
                    }
                }

                return _debug;
            }
        }

        private static AndroidJavaObject _info = null;
        public static AndroidJavaObject Info
        {
            get
            {
                if (_info == null)
                {
                    try
                    {
                        _info = GetLogLevelInstance().GetStatic<AndroidJavaObject>("HCP_LOG_LEVEL_INFO");
                    }
                    catch (Exception e)
                    {
                        Log.Error(nameof(HCPLogLevel)+" [getInfo]" + e.Message);
                    }
                }

                return _info;
            }
        }

      

        private static AndroidJavaObject _error = null;
        public static AndroidJavaObject Error
        {
            get
            {
                if (_error == null)
                {
                    try
                    {
                        _error = GetLogLevelInstance().GetStatic<AndroidJavaObject>("HCP_LOG_LEVEL_ERROR");
                    }
                    catch (Exception e)
                    {
                        Log.Error(nameof(HCPLogLevel)+" [getError]" + e.Message);
                    }
                }

                return _error;
            }
        }

        private static AndroidJavaObject _disable = null;
        public static AndroidJavaObject Disable
        {
            get
            {
                // As in the other getters, a caught exception leaves the cache null and returns
                // null to the caller.
                if (_disable == null)
                {
                    try
                    {
                        _disable = GetLogLevelInstance().GetStatic<AndroidJavaObject>("HCP_LOG_LEVEL_DISABLE");
                    }
                    catch (Exception e)
                    {
                        Log.Error(nameof(HCPLogLevel)+" [getDisable]" + e.Message);
                    }
                }

                return _disable;
            }
        }

        /// <summary>
        /// Holds the class handle, created once from HCPLogLevelClassPath and reused by every
        /// getter.
        /// </summary>
        private static class LogLevelSingleton
        {
            
            public static AndroidJavaClass hcpLogLevel = new AndroidJavaClass(HCPLogLevelClassPath);
        }
    }
    
}
