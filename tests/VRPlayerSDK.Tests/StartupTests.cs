/*
 * Checks what adding the example player to a built scene sets up, how the chosen log level filters
 * console and log-file output, when regaining focus asks for storage permissions, how ThreadHandle
 * defers queued work to frames, and how DynamicGI refreshes the cinema screens. Each test calls
 * StartPlayer from PlayerTest, drives frames itself through EngineHost, and leaves release and
 * cleanup to the base Dispose.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using android.app;
using com.galvorio.cloudplayer.sdk;
using com.unity3d.player;
using UnityEngine;
using Xunit;

namespace VRPlayerSDK.Tests
{
    public class StartupTests : PlayerTest
    {
        /// <summary>
        /// The five cinema screens are checked twice: once for a DynamicGI component and once for a
        /// GI update each frame. The 2D_360 sphere is the contrasting screen in both checks.
        /// </summary>
        private static readonly string[] CinemaScreens =
        {
            "screens/CinemaScreen/2D/screen",
            "screens/CinemaScreen/3D_LR/screen_L",
            "screens/CinemaScreen/3D_LR/screen_R",
            "screens/CinemaScreen/3D_UD/screen_U",
            "screens/CinemaScreen/3D_UD/screen_D",
        };

        [Fact]
        public void AddingThePlayerWiresEveryComponentAndAnswersVersions()
        {
            StartPlayer();

            // StartPlayer has already run one frame, and by then the root must no longer carry a
            // PlayerInit.
            Assert.Null(root.GetComponent<PlayerInit>());
            Assert.NotNull(root.GetComponent<ScreenManager>().screenStorage);
            Assert.NotNull(root.GetComponent<ScreenManager>().loading);
            Assert.Same(Find("screens").GetComponent<ScreenStorage>(), root.GetComponent<ScreenManager>().screenStorage);
            Assert.Same(Find("Loading").GetComponent<Loading>(), root.GetComponent<ScreenManager>().loading);
            Assert.Same(Find("Subtitle").GetComponent<PlayerSubtitle>(), player.playerSubtitle);
            Assert.Same(root.GetComponent<Decoder>(), player.decoder);
            Assert.NotNull(root.GetComponent<DecoderEventHandler>());
            Assert.Same(Find("screens/8K_FOV/FovModel").GetComponent<FovModel>(), player.decoder.m_FovModel);
            Assert.Equal(15552, Find("screens/8K_FOV/SphereModel").GetComponent<MeshFilter>().mesh.vertices.Length);
            Assert.Equal("HHSphere", MaterialOf("screens/8K_FOV/SphereModel").name);
            Assert.Equal("HHTile", MaterialOf("screens/8K_FOV/FovModel").name);
            foreach (string path in CinemaScreens)
            {
                Assert.NotNull(Find(path).GetComponent<DynamicGI>());
            }
            Assert.Null(Find("screens/2D_360/Sphere").GetComponent<DynamicGI>());
            // ThreadHandle keeps its instance in a private static field named current, so
            // reflection is the only way this test reaches the object it lives on.
            ThreadHandle threadHandle = (ThreadHandle)typeof(ThreadHandle).GetField("current", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.Equal("ThreadHandler", threadHandle.gameObject.name);

            Assert.Equal(APIInfo.API_VER, player.GetPlayerAPIVersion());
            Assert.Equal(GalvorioCloudPlayer.getVersion(), player.GetPlayerCoreVersion());
            Assert.Equal(Environment.MachineName, player.GetDevUid());
        }

        [Fact]
        public void DebugLevelGivesTheCoreItsLevelsAndWritesItsLogFile()
        {
            // Deleting the log first means the later read can only match lines written during this
            // startup.
            string logFile = Path.Combine(UnityPlayer.currentActivity.getApplication().getExternalFilesDir("BridaTroPlayerLog").getAbsolutePath(), "cloudplayer.log");
            File.Delete(logFile);

            // StartPlayer runs inside Capture because the core reports its log level while the
            // player starts.
            string console = Capture(() => StartPlayer(PlayerLogLevel.Debug));

            Assert.Contains("[I][GalvorioVRPlayer]", console);
            Assert.Contains("[GalvorioCloudPlayer][HCP_LOG_LEVEL_INFO] setFileLog HCP_LOG_LEVEL_DEBUG", console);
            // The logged setFileLog line ends with the log's own folder, which GetDirectoryName
            // recovers from the full file path.
            Assert.Contains("setFileLog HCP_LOG_LEVEL_DEBUG " + Path.GetDirectoryName(logFile), File.ReadAllText(logFile));
        }

        [Fact]
        public void ErrorLevelHidesInfoLinesButNotErrors()
        {
            // The player starts outside Capture, so only output from opening and buffering the
            // file is checked.
            StartPlayer(PlayerLogLevel.Error);
            string console = Capture(() =>
            {
                Open(PlayerType.PlayerType2D, MediaFile(10000));
                // By MediaFile's rate of 100 bytes a millisecond, 10000 bytes is a 100 ms file,
                // which finishes buffering quickly.
                RunUntil(() => Saw("buffering 100"));
                // An error logged directly must still appear, showing that the Error level filters
                // by severity instead of silencing everything.
                VRPlayerSDK.Log.Error("[StartupTests] shown");
            });

            Assert.DoesNotContain("[I][GalvorioVRPlayer]", console);
            Assert.DoesNotContain("[GalvorioCloudPlayer]", console);
            Assert.Contains("[E][GalvorioVRPlayer][StartupTests] shown", console);
        }

        [Fact]
        public void FocusAsksForStoragePermissionsUntilReadIsGranted()
        {
            Activity activity = UnityPlayer.currentActivity;
            // The platform level is static, so the test saves it here and restores it on its last
            // line.
            int sdk = android.os.Build.VERSION.SDK_INT;
            // The first level with runtime permissions.
            android.os.Build.VERSION.SDK_INT = android.os.Build.VERSION_CODES.M;
            StartPlayer();
            // The count taken after startup is the baseline, so any request made during startup is
            // not counted.
            int asked = activity.permissionRequests.Count;

            EngineHost.SetFocus(false);
            Assert.Equal(asked, activity.permissionRequests.Count);

            EngineHost.SetFocus(true);
            Assert.Equal(asked + 1, activity.permissionRequests.Count);
            Assert.Equal(new[] { android.Manifest.permission.READ_EXTERNAL_STORAGE, android.Manifest.permission.WRITE_EXTERNAL_STORAGE }, activity.permissionRequests[asked].Permissions);
            Assert.Equal(1, activity.permissionRequests[asked].RequestCode);

            // Once read access is granted, regaining focus asks for nothing more, even though
            // write access was never granted.
            activity.grantPermission(android.Manifest.permission.READ_EXTERNAL_STORAGE);
            EngineHost.SetFocus(true);
            Assert.Equal(asked + 1, activity.permissionRequests.Count);
            android.os.Build.VERSION.SDK_INT = sdk;
        }

        [Fact]
        public void ThreadHandleRunsWorkOnTheFrameThreadAndDelayedWorkAfterItsDelay()
        {
            StartPlayer();
            // The test thread runs every frame, so it is the thread that ThreadHandle's frame work
            // must run on.
            int frameThread = Thread.CurrentThread.ManagedThreadId;
            int ranOn = 0;
            bool delayedFired = false;
            Thread worker = new Thread(() =>
            {
                ThreadHandle.RunOnMainThread(state => ranOn = Thread.CurrentThread.ManagedThreadId);
                ThreadHandle.RunOnMainThreadWithDelay(new ThreadHandleAction(state => delayedFired = true, 300));
            });
            worker.Start();
            worker.Join();
            // Zero proves that work queued from the worker thread waits for a frame instead of
            // running at once.
            Assert.Equal(0, ranOn);

            EngineHost.RunFrame();
            Assert.Equal(frameThread, ranOn);
            // One frame runs almost at once, well before the 300 ms delay has passed.
            Assert.False(delayedFired);

            RunUntil(() => delayedFired);

            int outer = 0, inner = 0;
            // Work queued while queued work is running waits for the next frame: the first frame
            // runs only outer, and the second runs inner.
            ThreadHandle.RunOnMainThread(state =>
            {
                outer++;
                ThreadHandle.RunOnMainThread(innerState => inner++);
            });
            EngineHost.RunFrame();
            Assert.Equal(0, inner);
            EngineHost.RunFrame();
            Assert.Equal(1, outer);
            Assert.Equal(1, inner);
        }

        [Fact]
        public void DynamicGIRefreshesTheCinemaScreensEveryFrame()
        {
            StartPlayer();
            // The baseline covers the frame StartPlayer already ran, so the next two frames must
            // add exactly two updates to each screen.
            int before = Find(CinemaScreens[0]).GetComponent<Renderer>().giMaterialUpdates;

            EngineHost.RunFrame();
            EngineHost.RunFrame();

            foreach (string path in CinemaScreens)
            {
                Assert.Equal(before + 2, Find(path).GetComponent<Renderer>().giMaterialUpdates);
            }
            Assert.Equal(0, Find("screens/2D_360/Sphere").GetComponent<Renderer>().giMaterialUpdates);
        }
    }
}
