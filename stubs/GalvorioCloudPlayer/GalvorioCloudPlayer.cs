// Stand-in for the cloud player core's Java side (com.galvorio.cloudplayer.sdk): its static side, its
// log, its config types, and a player that streams a local file at 100 bytes a millisecond on a
// thread of its own, with WebVTT subtitles from the file beside the media and 8K field-of-view tiles
// around the reported orientation. The DRM licence server it stands in for always refuses; no network
// is used.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;

namespace com.galvorio.cloudplayer.sdk
{
    public enum HCPLogLevel
    {
        HCP_LOG_LEVEL_DEBUG,
        HCP_LOG_LEVEL_INFO,
        HCP_LOG_LEVEL_ERROR,
        HCP_LOG_LEVEL_DISABLE,
    }

    public enum HCPMediaType
    {
        MEDIA_TYPE_VOD,
        MEDIA_TYPE_LIVE,
    }

    public class HCPConfig
    {
        public enum DrmType
        {
            DRM_TYPE_NONE,
            DRM_TYPE_NOVEL_SUPERTV,
        }

        internal long bookmark;
        internal HCPMediaType mediaType;
        internal bool autoStart;
        internal DrmType drmType;
        internal string[] drmParams;

        public void setBookmark(long ms)
        {
            bookmark = ms;
        }

        public void setMediaType(HCPMediaType type)
        {
            mediaType = type;
        }

        public void setAutoStart(bool autoStart)
        {
            this.autoStart = autoStart;
        }

        public void setDrm(DrmType type, string[] drmParams)
        {
            drmType = type;
            this.drmParams = drmParams;
        }
    }

    public class HCPSubtitle
    {
        public int index;
        public bool isShow;
        public string subtitle;
    }

    public class GalvorioCloudPlayer
    {
        public const int ERROR_SOURCE = 1;
        public const int ERROR_DRM_LICENCE = 2;
        public const int INFO_FIRST_FRAME = 3;
        private const int BytesPerMs = 100;
        private const int TileSlots = 18;

        private static HCPLogLevel consoleLevel = HCPLogLevel.HCP_LOG_LEVEL_DISABLE;
        private static HCPLogLevel fileLevel = HCPLogLevel.HCP_LOG_LEVEL_DISABLE;
        private static string fileDir;

        private readonly object locker = new object();
        private readonly byte[] readBuffer = new byte[64 * 1024];
        private AndroidJavaProxy onError, onBuffering, onCompletion, onSubtitle, onPrepared, onInfo;
        private HCPConfig config;
        private IntPtr surface1, surface2;
        private Thread thread;
        private bool prepared, playing, destroyed, live, firstFrameShown, seekPending;
        private long length;
        private double position;
        private long readPosition, bytesRead;
        private double longitude, latitude;

        public static void init(android.app.Activity activity)
        {
            log(HCPLogLevel.HCP_LOG_LEVEL_INFO, "init");
        }

        public static string getVersion()
        {
            return "1.0.0-stand-in";
        }

        public static string getDeviceId()
        {
            return Environment.MachineName;
        }

        public static void setConsoleLog(HCPLogLevel level)
        {
            consoleLevel = level;
        }

        public static void setFileLog(HCPLogLevel level, string dir)
        {
            fileLevel = level;
            fileDir = dir;
            log(HCPLogLevel.HCP_LOG_LEVEL_INFO, "setFileLog " + level + " " + dir);
        }

        public static GalvorioCloudPlayer create()
        {
            return new GalvorioCloudPlayer();
        }

        /// <summary>
        /// A line goes to the console and to cloudplayer.log in the file log's folder at or above their
        /// levels, unless that level is DISABLE.
        /// </summary>
        private static void log(HCPLogLevel level, string message)
        {
            string line = "[GalvorioCloudPlayer][" + level + "] " + message;
            if (consoleLevel != HCPLogLevel.HCP_LOG_LEVEL_DISABLE && level >= consoleLevel)
            {
                Console.WriteLine(line);
            }
            if (fileLevel != HCPLogLevel.HCP_LOG_LEVEL_DISABLE && level >= fileLevel && !string.IsNullOrEmpty(fileDir))
            {
                lock (typeof(GalvorioCloudPlayer))
                {
                    File.AppendAllText(Path.Combine(fileDir, "cloudplayer.log"), DateTime.Now.ToString("O") + " " + line + Environment.NewLine);
                }
            }
        }

        public void setOnErrorListener(AndroidJavaProxy listener)
        {
            onError = listener;
        }

        public void setOnBufferingUpdateListener(AndroidJavaProxy listener)
        {
            onBuffering = listener;
        }

        public void setOnCompletionListener(AndroidJavaProxy listener)
        {
            onCompletion = listener;
        }

        public void setOnUpdateSubtitleListener(AndroidJavaProxy listener)
        {
            onSubtitle = listener;
        }

        public void setOnPreparedListener(AndroidJavaProxy listener)
        {
            onPrepared = listener;
        }

        public void setOnInfoListener(AndroidJavaProxy listener)
        {
            onInfo = listener;
        }

        public void setConfig(HCPConfig config)
        {
            this.config = config;
        }

        public void setVrDisplay(IntPtr surface1, IntPtr surface2)
        {
            this.surface1 = surface1;
            this.surface2 = surface2;
        }

        public void prepareForUrl(string url)
        {
            log(HCPLogLevel.HCP_LOG_LEVEL_INFO, "prepareForUrl " + url);
            thread = new Thread(() => Run(url, config ?? new HCPConfig())) { IsBackground = true, Name = "GalvorioCloudPlayer" };
            thread.Start();
        }

        public void start()
        {
            lock (locker)
            {
                if (!prepared || destroyed)
                {
                    return;
                }
                playing = true;
            }
            log(HCPLogLevel.HCP_LOG_LEVEL_INFO, "start");
        }

        public void pause()
        {
            lock (locker)
            {
                playing = false;
            }
            log(HCPLogLevel.HCP_LOG_LEVEL_INFO, "pause");
        }

        public void stop()
        {
            lock (locker)
            {
                playing = false;
            }
            log(HCPLogLevel.HCP_LOG_LEVEL_INFO, "stop");
        }

        public void seek(long ms)
        {
            lock (locker)
            {
                position = Math.Clamp(ms, 0, length);
                seekPending = true;
            }
            log(HCPLogLevel.HCP_LOG_LEVEL_INFO, "seek " + ms);
        }

        /// <summary>
        /// Ends the player's thread; no event follows once this returns.
        /// </summary>
        public void destroy()
        {
            lock (locker)
            {
                destroyed = true;
                playing = false;
                Monitor.PulseAll(locker);
            }
            if (thread != null && thread != Thread.CurrentThread)
            {
                thread.Join();
            }
        }

        public bool isPlaying()
        {
            lock (locker)
            {
                return playing;
            }
        }

        public long getDuration()
        {
            lock (locker)
            {
                return live ? 0 : length;
            }
        }

        public long getCurrentPosition()
        {
            lock (locker)
            {
                return (long)position;
            }
        }

        public long getTotalDownloadByteNum()
        {
            lock (locker)
            {
                return bytesRead;
            }
        }

        public void setOrientation(double longitude, double latitude)
        {
            lock (locker)
            {
                this.longitude = longitude;
                this.latitude = latitude;
            }
        }

        /// <summary>
        /// The timestamp as 8 bytes, then the 6 x 3 tiles of the 16 x 8 grid of 22.5-degree tiles around
        /// the orientation, each as 0x80 | (row * 16 + column); columns wrap, rows stay in the grid.
        /// </summary>
        public byte[] getVrFovTileArray(long timestamp)
        {
            byte[] tiles = new byte[8 + TileSlots];
            BitConverter.GetBytes(timestamp).CopyTo(tiles, 0);
            int column, top;
            lock (locker)
            {
                column = (int)Math.Floor(longitude / 22.5);
                top = Math.Clamp((int)Math.Floor((90 - latitude) / 22.5) - 1, 0, 5);
            }
            for (int slot = 0; slot < TileSlots; slot++)
            {
                int tileColumn = ((column - 2 + slot % 6) % 16 + 16) % 16;
                tiles[8 + slot] = (byte)(0x80 | ((top + slot / 6) * 16 + tileColumn));
            }
            return tiles;
        }

        private void Run(string url, HCPConfig settings)
        {
            if (settings.drmType == HCPConfig.DrmType.DRM_TYPE_NOVEL_SUPERTV)
            {
                Fail(ERROR_DRM_LICENCE, "DRM licence refused for content " + settings.drmParams[2]);
                return;
            }
            string path = url.StartsWith("file://") ? new Uri(url).LocalPath : url;
            if (!File.Exists(path) || new FileInfo(path).Length == 0)
            {
                Fail(ERROR_SOURCE, (File.Exists(path) ? "empty media file " : "no media file ") + path);
                return;
            }
            List<Cue> cues = Cue.Load(Path.ChangeExtension(path, ".vtt"));
            using FileStream stream = File.OpenRead(path);
            lock (locker)
            {
                live = settings.mediaType == HCPMediaType.MEDIA_TYPE_LIVE;
                length = stream.Length / BytesPerMs;
                position = Math.Clamp(settings.bookmark, 0, length);
                readPosition = (long)position * BytesPerMs;
                prepared = true;
            }
            log(HCPLogLevel.HCP_LOG_LEVEL_INFO, "prepared " + path + " duration " + length + " ms");
            Raise(onPrepared, "onPrepared");
            ReadAhead(stream);
            Raise(onBuffering, "onBufferingUpdate", 100);
            if (settings.autoStart)
            {
                start();
            }
            Play(stream, cues);
        }

        private void Play(FileStream stream, List<Cue> cues)
        {
            Stopwatch clock = Stopwatch.StartNew();
            double last = 0;
            while (true)
            {
                bool firstFrame = false, buffered = false, completed = false;
                double now = clock.Elapsed.TotalMilliseconds, at;
                lock (locker)
                {
                    if (destroyed)
                    {
                        return;
                    }
                    if (seekPending)
                    {
                        readPosition = (long)position * BytesPerMs;
                        seekPending = false;
                        buffered = true;
                    }
                    if (playing)
                    {
                        position += now - last;
                        firstFrame = !firstFrameShown;
                        firstFrameShown = true;
                    }
                    if (position >= length && live)
                    {
                        position = 0;
                        readPosition = 0;
                    }
                    else if (position >= length && playing)
                    {
                        position = length;
                        playing = false;
                        completed = true;
                    }
                    at = position;
                }
                last = now;
                ReadAhead(stream);
                if (firstFrame)
                {
                    Raise(onInfo, "onInfo", INFO_FIRST_FRAME, 0);
                }
                if (buffered)
                {
                    Raise(onBuffering, "onBufferingUpdate", 100);
                }
                for (int i = 0; i < cues.Count; i++)
                {
                    bool inside = at >= cues[i].Start && at < cues[i].End;
                    if (inside != cues[i].Shown)
                    {
                        cues[i].Shown = inside;
                        Raise(onSubtitle, "onUpdateSubtitle", new HCPSubtitle { index = i, isShow = inside, subtitle = cues[i].Text }, 0);
                    }
                }
                if (completed)
                {
                    log(HCPLogLevel.HCP_LOG_LEVEL_INFO, "completed");
                    Raise(onCompletion, "onCompletion");
                }
                lock (locker)
                {
                    if (!destroyed)
                    {
                        Monitor.Wait(locker, 10);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the file up to one second ahead of the position.
        /// </summary>
        private void ReadAhead(FileStream stream)
        {
            long from, to;
            lock (locker)
            {
                from = readPosition;
                to = Math.Min(((long)position + 1000) * BytesPerMs, stream.Length);
            }
            stream.Position = from;
            while (from < to)
            {
                int read = stream.Read(readBuffer, 0, (int)Math.Min(readBuffer.Length, to - from));
                if (read <= 0)
                {
                    break;
                }
                from += read;
                lock (locker)
                {
                    bytesRead += read;
                    readPosition = from;
                }
            }
        }

        private void Fail(int what, string extra)
        {
            log(HCPLogLevel.HCP_LOG_LEVEL_ERROR, "error " + what + ": " + extra);
            Raise(onError, "onError", what, extra);
        }

        /// <summary>
        /// Calls a listener outside the player's lock, unless the player is destroyed.
        /// </summary>
        private void Raise(AndroidJavaProxy listener, string method, params object[] args)
        {
            lock (locker)
            {
                if (destroyed || listener == null)
                {
                    return;
                }
            }
            object[] values = new object[args.Length + 1];
            values[0] = this;
            args.CopyTo(values, 1);
            try
            {
                listener.Invoke(method, values);
            }
            catch (Exception e)
            {
                log(HCPLogLevel.HCP_LOG_LEVEL_ERROR, method + " listener failed: " + e.Message);
            }
        }

        private class Cue
        {
            public double Start;
            public double End;
            public string Text;
            public bool Shown;

            /// <summary>
            /// The cues of a WebVTT file, none when it is absent.
            /// </summary>
            public static List<Cue> Load(string path)
            {
                List<Cue> cues = new List<Cue>();
                if (!File.Exists(path))
                {
                    return cues;
                }
                Cue cue = null;
                foreach (string line in File.ReadAllLines(path))
                {
                    if (line.Contains("-->"))
                    {
                        string[] times = line.Split("-->");
                        cue = new Cue { Start = Time(times[0]), End = Time(times[1].Trim().Split(' ')[0]) };
                        cues.Add(cue);
                    }
                    else if (line.Trim().Length == 0)
                    {
                        cue = null;
                    }
                    else if (cue != null)
                    {
                        cue.Text = cue.Text == null ? line : cue.Text + "\n" + line;
                    }
                }
                return cues;
            }

            private static double Time(string text)
            {
                double seconds = 0;
                foreach (string part in text.Trim().Split(':'))
                {
                    seconds = seconds * 60 + double.Parse(part, CultureInfo.InvariantCulture);
                }
                return seconds * 1000;
            }
        }
    }
}
