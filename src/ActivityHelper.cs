/*
 * Reaches the Android activity through the Unity player Java class, then uses it to resolve an
 * app-specific external files directory and to request runtime permissions. The activity handle
 * and the directory path are each fetched once and cached in static fields, so later calls reuse
 * them. A failed activity lookup is logged and retried on the next call.
 */
using System;
using UnityEngine;

namespace VRPlayerSDK
{
    public class ActivityHelper
    {
        private static AndroidJavaObject currentActivity = null;
        private static string fileDir;

        private static AndroidJavaClass GetUnityInstance()
        {
            return ActivitySingleton.UnityInstance;
        }

        public static AndroidJavaObject GetActivity()
        {
            // A failed lookup leaves the field null, so this call returns null and the next call
            // tries again.
            if (currentActivity == null)
            {
                try
                {
                    currentActivity = GetUnityInstance().GetStatic<AndroidJavaObject>("currentActivity");
                }
                catch (Exception e)
                {
                    Log.Error("["+ nameof(GetActivity) + "]" + e.Message);
                }
            }

            return currentActivity;
        }

        public static string GetFilesDir(string logDirName)
        {
            // Only the first call's logDirName is used: the path is cached, so a later call with
            // another name still returns the first directory.
            if (fileDir == null)
            {
                fileDir = GetActivity().Call<AndroidJavaObject>
                       ("getApplication").Call<AndroidJavaObject>
                       ("getExternalFilesDir", logDirName).Call<string>
                       ("getAbsolutePath");
            }
            return fileDir;
        }

        public static void CheckPermission(string[] permissions)
        {
            // These Java class handles are needed only to read three static ints and are disposed
            // right after.
            AndroidJavaClass versionClass = new AndroidJavaClass("android.os.Build$VERSION");
            AndroidJavaClass buildClass = new AndroidJavaClass("android.os.Build$VERSION_CODES");
            AndroidJavaClass managerClass = new AndroidJavaClass("android.content.pm.PackageManager");
            int sdk = versionClass.GetStatic<int>("SDK_INT");
            int versionNumber = buildClass.GetStatic<int>("M");

            int PERMISSION_GRANTED = managerClass.GetStatic<int>("PERMISSION_GRANTED");
            versionClass.Dispose();
            buildClass.Dispose();
            managerClass.Dispose();
            // Runtime checks run only from API level M upward, and only when there is at least one
            // permission to check.
            if (sdk >= versionNumber && permissions != null && permissions.Length > 0)
            {
                // Only the first permission's state is checked. If it is denied, the whole array
                // is requested with request code 1; if it is granted, nothing is requested.
                int permission    = GetActivity().Call<int>("checkSelfPermission", permissions[0]);
                Log.Info("permission:" + permission + "|grant:" + PERMISSION_GRANTED);
                if (permission != PERMISSION_GRANTED)
                {
                    Debug.Log("requestPermissions");
                    GetActivity().Call("requestPermissions", permissions, 1);
                }
            }
        }

        /// <summary>
        /// Holds the single UnityPlayer class handle shared by every activity lookup.
        /// </summary>
        private static class ActivitySingleton
        {
            static string PACKAGE_UNITY_PLAYER = "com.unity3d.player.UnityPlayer";        
            public static readonly AndroidJavaClass UnityInstance = new AndroidJavaClass(PACKAGE_UNITY_PLAYER);
        }
        
    }
}
