using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using VRPlayerExample;
using VRPlayerSDK;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VRPlayerSDK.Tests
{
    /// <summary>
    /// Each test builds the example's scene, drives frames as the engine would, and destroys what it
    /// made.
    /// </summary>
    public abstract class PlayerTest : IDisposable
    {
        protected readonly GameObject root = Scene.Build();
        protected readonly List<string> events = new List<string>();
        protected GalvorioVRPlayer player;
        private readonly List<string> files = new List<string>();

        static PlayerTest()
        {
            // The test host keeps two pool threads of its own blocked, which a player on a device does
            // not; with this minimum, ThreadHandle's cap of two is refused and the SDK's pool work runs.
            ThreadPool.SetMinThreads(4, 4);
        }

        protected void StartPlayer(PlayerLogLevel logLevel = PlayerLogLevel.Debug)
        {
            player = Scene.AddPlayer(root, logLevel);
            player.SetOnBufferingUpdateListener(percent => Record("buffering " + percent));
            player.SetOnCompletionListener(() => Record("completion"));
            player.SetOnErrorListener(what => Record("error " + what));
            player.SetOnInfoListener((what, extra) => Record("info " + what + " " + extra));
            player.onPreparedCallback = () => Record("prepared");
            EngineHost.RunFrame();
        }

        protected void Open(PlayerType type, string url, Action<PlayerMediaData> configure = null)
        {
            PlayerMediaData mediaData = new PlayerMediaData { type = type, playURL = url, is8kfov = type == PlayerType.PlayerType8K };
            configure?.Invoke(mediaData);
            player.SetMediaData(mediaData);
        }

        /// <summary>
        /// A media file of the given size (100 bytes a millisecond), with a WebVTT file beside it when
        /// cues are given.
        /// </summary>
        protected string MediaFile(int bytes, string vtt = null)
        {
            string path = Path.Combine(Path.GetTempPath(), "vrplayer-" + Guid.NewGuid().ToString("N") + ".mp4");
            File.WriteAllBytes(path, new byte[bytes]);
            files.Add(path);
            if (vtt != null)
            {
                File.WriteAllText(Path.ChangeExtension(path, ".vtt"), "WEBVTT\n\n" + vtt);
                files.Add(Path.ChangeExtension(path, ".vtt"));
            }
            return path;
        }

        protected bool Saw(string line)
        {
            lock (events)
            {
                return events.Contains(line);
            }
        }

        protected void RunUntil(Func<bool> condition, int timeoutMs = 5000)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(clock.ElapsedMilliseconds < timeoutMs, "timed out; events: " + string.Join(", ", events));
                EngineHost.RunFrame();
                Thread.Sleep(5);
            }
        }

        protected void RunFor(int ms)
        {
            Stopwatch clock = Stopwatch.StartNew();
            RunUntil(() => clock.ElapsedMilliseconds >= ms);
        }

        protected GameObject Find(string path)
        {
            return root.transform.Find(path).gameObject;
        }

        protected Material MaterialOf(string path)
        {
            return Find(path).GetComponent<Renderer>().material;
        }

        /// <summary>
        /// What the console and the error console get while the action runs.
        /// </summary>
        protected static string Capture(Action action)
        {
            TextWriter output = Console.Out, error = Console.Error;
            StringWriter captured = new StringWriter();
            TextWriter writer = TextWriter.Synchronized(captured);
            Console.SetOut(writer);
            Console.SetError(writer);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(output);
                Console.SetError(error);
            }
            return captured.ToString();
        }

        private void Record(string line)
        {
            lock (events)
            {
                events.Add(line);
            }
        }

        public void Dispose()
        {
            player?.Release();
            UnityEngine.Object.Destroy(root);
            EngineHost.RunFrame();
            foreach (string file in files)
            {
                File.Delete(file);
            }
        }
    }
}
