// Stand-in for the Android device the SDK runs on: the current activity with its runtime permissions,
// the application's external files folder, and the Build, PackageManager and Manifest constants.
using System;
using System.Collections.Generic;
using System.IO;

namespace com.unity3d.player
{
    public static class UnityPlayer
    {
        public static readonly android.app.Activity currentActivity = new android.app.Activity();
    }
}

namespace android.app
{
    public class Activity
    {
        private readonly Application application = new Application();
        private readonly HashSet<string> granted = new HashSet<string>();

        /// <summary>
        /// Every requestPermissions call, in order. Nothing is granted until grantPermission is called.
        /// </summary>
        public readonly List<(string[] Permissions, int RequestCode)> permissionRequests = new List<(string[] Permissions, int RequestCode)>();

        public Application getApplication()
        {
            return application;
        }

        public int checkSelfPermission(string permission)
        {
            lock (granted)
            {
                return granted.Contains(permission) ? android.content.pm.PackageManager.PERMISSION_GRANTED : android.content.pm.PackageManager.PERMISSION_DENIED;
            }
        }

        /// <summary>
        /// Unlike Android, this shows no dialog and calls no onRequestPermissionsResult; the
        /// request is only printed and recorded.
        /// </summary>
        public void requestPermissions(string[] permissions, int requestCode)
        {
            Console.WriteLine("[Activity] requestPermissions " + string.Join(",", permissions) + " requestCode=" + requestCode);
            permissionRequests.Add((permissions, requestCode));
        }

        public void grantPermission(string permission)
        {
            lock (granted)
            {
                granted.Add(permission);
            }
        }
    }

    public class Application
    {
        /// <summary>
        /// A null type throws here in Path.Combine, whereas Android returns the files folder
        /// itself.
        /// </summary>
        public java.io.File getExternalFilesDir(string type)
        {
            string root = Environment.GetEnvironmentVariable("EXTERNAL_STORAGE") ?? Path.GetTempPath();
            string path = Path.Combine(root, "files", type);
            Directory.CreateDirectory(path);
            return new java.io.File(path);
        }
    }
}

namespace java.io
{
    public class File
    {
        private readonly string path;

        public File(string path)
        {
            this.path = path;
        }

        public string getAbsolutePath()
        {
            return System.IO.Path.GetFullPath(path);
        }
    }
}

namespace android.os
{
    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Fixed at 29 and writable, whereas Android reports the device's own API level.
            /// </summary>
            public static int SDK_INT = 29;
        }

        public static class VERSION_CODES
        {
            public static readonly int M = 23;
        }
    }
}

namespace android.content.pm
{
    public static class PackageManager
    {
        public static readonly int PERMISSION_GRANTED = 0;
        public static readonly int PERMISSION_DENIED = -1;
    }
}

namespace android
{
    public static class Manifest
    {
        public static class permission
        {
            public static readonly string READ_EXTERNAL_STORAGE = "android.permission.READ_EXTERNAL_STORAGE";
            public static readonly string WRITE_EXTERNAL_STORAGE = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}
