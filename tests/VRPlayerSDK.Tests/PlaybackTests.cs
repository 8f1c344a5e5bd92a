using System;
using System.Linq;
using System.Threading;
using com.galvorio.cloudplayer.sdk;
using UnityEngine;
using UnityEngine.UI;
using VRPlayerExample;
using Xunit;

namespace VRPlayerSDK.Tests
{
    public class PlaybackTests : PlayerTest
    {
        private const string TwoCues = "00:00.000 --> 00:00.600\nfirst\n\n00:00.200 --> 00:05.000\nsecond\n";

        [Fact]
        public void CinemaPlaybackShowsTheRenderTextureAndStartsByItself()
        {
            StartPlayer();

            Open(PlayerType.PlayerType3D_LR, MediaFile(300000));

            Assert.True(Find("Loading/Canvas").activeSelf);
            Assert.True(Find("Loading/BG").activeSelf);
            foreach (string path in new[] { "screens/CinemaScreen/3D_LR/screen_L", "screens/CinemaScreen/3D_LR/screen_R" })
            {
                Texture emission = MaterialOf(path).GetTexture("_EmissionMap");
                Assert.Equal("VideoRenderTexture", emission.name);
                Assert.Equal(3840, emission.width);
                Assert.NotEqual(IntPtr.Zero, emission.GetNativeTexturePtr());
            }
            RunUntil(() => Saw("buffering 100"));
            Assert.False(Find("Loading/Canvas").activeSelf);
            Assert.False(Find("Loading/BG").activeSelf);
            RunUntil(() => player.IsPlaying() && player.GetCurrentPosition() > 100);
        }

        [Theory]
        [InlineData(PlayerType.Invalid)]
        [InlineData(PlayerType.PlayerType2D, "screens/CinemaScreen/2D/screen")]
        [InlineData(PlayerType.PlayerType3D_LR, "screens/CinemaScreen/3D_LR/screen_L", "screens/CinemaScreen/3D_LR/screen_R")]
        [InlineData(PlayerType.PlayerType3D_UD, "screens/CinemaScreen/3D_UD/screen_U", "screens/CinemaScreen/3D_UD/screen_D")]
        [InlineData(PlayerType.PlayerType2D_360, "screens/2D_360/Sphere")]
        [InlineData(PlayerType.PlayerType3D_LR_360, "screens/3D_LR_360/Sphere_Left", "screens/3D_LR_360/Sphere_Right")]
        [InlineData(PlayerType.PlayerType3D_UD_360, "screens/3D_UD_360/Sphere_Up", "screens/3D_UD_360/Sphere_Down")]
        [InlineData(PlayerType.PlayerType2D_180, "screens/2D_180/Screen")]
        [InlineData(PlayerType.PlayerType3D_LR_180, "screens/3D_LR_180/Screen_Left", "screens/3D_LR_180/Screen_Right")]
        [InlineData(PlayerType.PlayerType3D_UD_180, "screens/3D_UD_180/Screen_Up", "screens/3D_UD_180/Screen_Down")]
        [InlineData(PlayerType.PlayerType8K, "screens/8K_FOV/SphereModel", "screens/8K_FOV/FovModel")]
        public void EachTypeTurnsOnOnlyItsScreens(PlayerType type, params string[] screens)
        {
            StartPlayer();

            Open(type, MediaFile(10000));

            Assert.Equal(screens, Scene.ScreenPaths.Where(path => Find(path).activeSelf));
        }

        [Fact]
        public void PanoramicPlaybackPutsTheVideoTextureOnBothEyesAndShows3DAs2D()
        {
            StartPlayer();

            Open(PlayerType.PlayerType3D_LR_360, MediaFile(300000));
            RunUntil(() => Saw("buffering 100"));

            Texture video = player.decoder.GetVideoTexture();
            Assert.NotEqual(IntPtr.Zero, video.GetNativeTexturePtr());
            Assert.Equal(4096, video.width);
            Assert.Same(video, MaterialOf("screens/3D_LR_360/Sphere_Left").mainTexture);
            Assert.Same(video, MaterialOf("screens/3D_LR_360/Sphere_Right").mainTexture);

            player.Show3Dto2D(true);
            Assert.Equal(0f, MaterialOf("screens/3D_LR_360/Sphere_Right").GetTextureOffset("_MainTex").x);
            player.Show3Dto2D(false);
            Assert.Equal(0.5f, MaterialOf("screens/3D_LR_360/Sphere_Right").GetTextureOffset("_MainTex").x);
        }

        [Fact]
        public void TopBottomStereoShownAs2DMovesTheSecondEyeVertically()
        {
            StartPlayer();
            Open(PlayerType.PlayerType3D_UD_180, MediaFile(10000));

            player.Show3Dto2D(false);
            Assert.Equal(0.5f, MaterialOf("screens/3D_UD_180/Screen_Down").GetTextureOffset("_MainTex").y);
            player.Show3Dto2D(true);
            Assert.Equal(0f, MaterialOf("screens/3D_UD_180/Screen_Down").GetTextureOffset("_MainTex").y);

            player.Show3Dto2D(false);
            player.Release();
            player.Show3Dto2D(true);
            Open(PlayerType.PlayerType3D_UD_180, MediaFile(10000));
            Assert.Equal(0f, MaterialOf("screens/3D_UD_180/Screen_Down").GetTextureOffset("_MainTex").y);
        }

        [Fact]
        public void ControlsAndQueriesFollowTheCore()
        {
            StartPlayer();
            Open(PlayerType.PlayerType2D, MediaFile(500000, TwoCues));
            RunUntil(() => player.IsPlaying() && player.GetCurrentPosition() > 300);
            Assert.Equal(5000, player.GetDuration());
            Assert.InRange(player.GetCurrentMediaDownloadSize(), 100000, 200000);

            player.Pause();
            long paused = player.GetCurrentPosition();
            RunFor(200);
            Assert.False(player.IsPlaying());
            Assert.InRange(player.GetCurrentPosition(), paused, paused + 20);

            player.Resume();
            RunUntil(() => player.GetCurrentPosition() > paused + 100);
            player.Suspend();
            RunUntil(() => !player.IsPlaying());
            player.Play();
            RunUntil(() => player.IsPlaying());

            long downloaded = player.GetCurrentMediaDownloadSize();
            player.SeekTo(4500);
            Assert.InRange(player.GetCurrentPosition(), 4500, 5000);
            RunUntil(() => player.GetCurrentMediaDownloadSize() >= downloaded + 50000);
            Assert.InRange(player.GetCurrentMediaDownloadSize(), downloaded + 50000, downloaded + 52000);

            player.Release();
            Assert.False(player.IsPlaying());
            Assert.Equal(0, player.GetCurrentPosition());
            Assert.DoesNotContain(Scene.ScreenPaths, path => Find(path).activeSelf);
            Assert.Null(MaterialOf("screens/CinemaScreen/2D/screen").mainTexture);
            Assert.Equal("", Find("Subtitle/SubtitleText1").GetComponent<Text>().text);
            Assert.Null(player.GetMediaData());
        }

        [Fact]
        public void CallbacksReachTheApp()
        {
            StartPlayer();

            Open(PlayerType.PlayerType2D_360, MediaFile(20000));
            RunUntil(() => Saw("completion"));

            Assert.True(Saw("buffering 100"));
            Assert.True(Saw("prepared"));
            Assert.True(Saw("info " + GalvorioCloudPlayer.INFO_FIRST_FRAME + " 0"));
            Assert.False(player.IsPlaying());
        }

        [Fact]
        public void CoreCallsThePreparedCallbackAndCanBePreparedAgainAfterRelease()
        {
            string path = MediaFile(20000);
            VRPlayerCore core = new VRPlayerCore();
            int prepared = 0, errors = 0;
            for (int round = 1; round <= 2; round++)
            {
                core.SetOnErrorListener(what => errors++);
                core.SetPreparedListener(() => prepared++);
                core.SetMySurface(new IntPtr(1));
                core.SetDataSource(path);
                core.ReadyToPlay();
                RunUntil(() => prepared == round && core.IsPlaying());
                core.Release();
            }
            Assert.Equal(0, errors);
        }

        [Fact]
        public void MainThreadWorkQueuedFromTwoThreadsDuringFramesIsKept()
        {
            StartPlayer();
            int ran = 0;
            Exception failure = null;
            Thread[] threads = new Thread[2];
            for (int i = 0; i < threads.Length; i++)
            {
                threads[i] = new Thread(() =>
                {
                    try
                    {
                        for (int n = 0; n < 200000; n++)
                        {
                            GalvorioVRPlayer.ExecuteOnMainThread.Enqueue(() => ran++);
                        }
                    }
                    catch (Exception e)
                    {
                        failure = e;
                    }
                });
                threads[i].Start();
            }
            while (threads[0].IsAlive || threads[1].IsAlive)
            {
                EngineHost.RunFrame();
            }

            Assert.Null(failure);
            Assert.Equal(400000, ran + GalvorioVRPlayer.ExecuteOnMainThread.Count);
        }

        [Fact]
        public void AMissingFileReachesTheErrorCallback()
        {
            StartPlayer();

            Open(PlayerType.PlayerType2D, "/nonexistent/movie.mp4");
            RunUntil(() => Saw("error " + GalvorioCloudPlayer.ERROR_SOURCE));

            Assert.False(player.IsPlaying());
            Assert.False(Saw("buffering 100"));
        }

        [Fact]
        public void WithoutAUrlNoCorePlayerIsMade()
        {
            StartPlayer();

            Open(PlayerType.PlayerType2D, null);
            RunFor(100);

            Assert.Equal(-1, player.GetDuration());
            Assert.False(player.IsPlaying());
            Assert.Empty(events);
        }

        [Fact]
        public void OverlappingCuesShowOnTwoLinesAndHideAtTheirEnd()
        {
            StartPlayer();
            Text first = Find("Subtitle/SubtitleText1").GetComponent<Text>();
            Text second = Find("Subtitle/SubtitleText2").GetComponent<Text>();

            Open(PlayerType.PlayerType2D, MediaFile(300000, TwoCues));
            RunUntil(() => second.text == "second");
            Assert.Equal("first", first.text);

            RunUntil(() => first.text == "");
            Assert.False(first.gameObject.activeSelf);
            Assert.Equal("second", second.text);

            player.SetShowSubtitle(false);
            player.SeekTo(0);
            RunFor(300);
            Assert.Equal("", first.text);
        }

        [Fact]
        public void SubtitleLinesJoinAndRemoveByIndex()
        {
            StartPlayer();
            PlayerSubtitle subtitle = player.playerSubtitle;

            subtitle.SetSubtitle(0, true, "a");
            subtitle.SetSubtitle(1, true, "b");
            subtitle.SetSubtitle(2, true, "c");
            Assert.Equal("a", subtitle.SubtitleText.text);
            Assert.Equal("b\r\nc", subtitle.SubtitleText2.text);

            subtitle.SetSubtitle(1, false, "b");
            Assert.Equal("c", subtitle.SubtitleText2.text);
            subtitle.SetSubtitle(2, false, "c");
            Assert.False(subtitle.SubtitleText2.gameObject.activeSelf);
            Assert.Equal("a", subtitle.SubtitleText.text);
        }

        [Fact]
        public void DrmParametersReachTheCoreWhoseLicenceIsRefused()
        {
            StartPlayer();

            string console = Capture(() =>
            {
                Open(PlayerType.PlayerType2D, MediaFile(10000), media => media.setDrmParam("https://drm.invalid/licence", "content-42", null));
                RunUntil(() => Saw("error " + GalvorioCloudPlayer.ERROR_DRM_LICENCE));
            });

            Assert.Contains("DRM licence refused for content content-42", console);
            Assert.False(player.IsPlaying());
        }

        [Fact]
        public void ALiveStreamNeverCompletes()
        {
            StartPlayer();

            Open(PlayerType.PlayerType2D, MediaFile(20000), media => media.isLive = true);
            RunUntil(() => player.IsPlaying());
            RunFor(600);

            Assert.Equal(0, player.GetDuration());
            Assert.True(player.IsPlaying());
            Assert.False(Saw("completion"));
        }

        [Fact]
        public void ABookmarkInSecondsStartsPlaybackThere()
        {
            StartPlayer();

            Open(PlayerType.PlayerType2D, MediaFile(500000), media => media.bookmark = "2");
            RunUntil(() => Saw("buffering 100"));

            Assert.InRange(player.GetCurrentPosition(), 2000, 2500);
        }

        [Fact]
        public void SetCinemaScreenTransformMovesTheCinemaScreen()
        {
            StartPlayer();

            player.SetCinemaScreenTransform(new Vector3(1f, 2f, 3f));

            Assert.Equal(3f, Find("screens/CinemaScreen").transform.localPosition.z);
        }
    }
}
