/*
 * Drives a GalvorioVRPlayer from typed commands. A background thread queues lines from standard
 * input, and the main thread alternates one engine frame with a 16 ms sleep, taking at most one
 * queued line per frame so that engine updates run between commands. Run maps a line's words
 * either to a player call or to the static look and waitUntil fields, which the orientation
 * callback and the frame loop read. The loop also stops when input has ended and its queue is
 * empty, just as on quit, and the player is released after that.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using VRPlayerSDK;

namespace VRPlayerExample
{
    /// <summary>
    /// Does the host's part: builds the scene, adds the player, runs about 60 frames a second and
    /// carries out one command a line from standard input. Its own lines start with "== ".
    /// </summary>
    public static class Program
    {
        private const string Usage = "commands: open TYPE URL [8k] [live] [bookmark SECONDS] [drm SERVER CONTENT_ID], play, pause, resume, suspend, seek MS, release, subtitles on|off, 2d on|off, screen X Y Z, look YAW PITCH, focus, wait MS, status, quit";

        private static GameObject root;
        private static GalvorioVRPlayer player;
        /// <summary>
        /// This is the orientation the player gets through the callback set in Main. Its x holds
        /// pitch and its y holds yaw, so "look 90 10" stores (10, 90, 0).
        /// </summary>
        private static Vector3 look;
        /// <summary>
        /// Commands are taken only once the clock passes this time. MinValue lets the first command
        /// run on the first frame.
        /// </summary>
        private static DateTime waitUntil = DateTime.MinValue;

        public static void Main()
        {
            root = Scene.Build();
            player = Scene.AddPlayer(root, PlayerLogLevel.Debug);
            player.SetOnBufferingUpdateListener(percent => Say("buffering " + percent));
            player.SetOnCompletionListener(() => Say("completion"));
            player.SetOnErrorListener(what => Say("error " + what));
            player.SetOnInfoListener((what, extra) => Say("info " + what + " " + extra));
            player.SetOnSubtitleListener((index, isShow, subtitle) => Say("subtitle " + index + " " + (isShow ? "show " : "hide ") + subtitle));
            player.onPreparedCallback = () => Say("prepared");
            // The lambda reads the field on every call, so a later look command changes what the
            // player gets without registering again.
            player.SetPlayerOrientationCallback(() => look);
            Say("API version " + player.GetPlayerAPIVersion() + ", core version " + player.GetPlayerCoreVersion() + ", device id " + player.GetDevUid());
            Say(Usage);

            // Hands lines from the reader thread to the frame loop. The loop uses TryTake, so
            // waiting for input never stalls the frames.
            BlockingCollection<string> lines = new BlockingCollection<string>();
            // This is a background thread, so the ReadLine it is blocked in does not keep the
            // process alive after quit.
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    lines.Add(line);
                }
                // Marks the end of input, such as the end of a piped script, so the loop can stop
                // once the queue drains.
                lines.CompleteAdding();
            }) { IsBackground = true, Name = "stdin" };
            reader.Start();

            bool running = true;
            while (running)
            {
                EngineHost.RunFrame();
                Thread.Sleep(16);
                // During a wait no line is taken, but frames keep running, so player events still
                // arrive and print.
                if (DateTime.Now >= waitUntil)
                {
                    if (lines.TryTake(out string line))
                    {
                        running = Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
                    }
                    else if (lines.IsCompleted)
                    {
                        // IsCompleted is true only when adding has ended and the queue is empty,
                        // so every queued line has run by this point.
                        running = false;
                    }
                }
            }
            player.Release();
            Say("bye");
        }

        /// <summary>
        /// Returns false only for quit. An empty line, an unknown command and a bad command all
        /// keep the loop going.
        /// </summary>
        private static bool Run(string[] words)
        {
            if (words.Length == 0)
            {
                return true;
            }
            // The filter catches parse errors and a missing argument, which surfaces as
            // IndexOutOfRangeException from words[n]. It also catches the ArgumentException that
            // Enum.Parse throws for an unknown type name. Any other exception leaves Run and ends
            // Main.
            try
            {
                switch (words[0])
                {
                    case "open":
                        player.SetMediaData(MediaData(words));
                        break;
                    case "play":
                        player.Play();
                        break;
                    case "pause":
                        player.Pause();
                        break;
                    case "resume":
                        player.Resume();
                        break;
                    case "suspend":
                        player.Suspend();
                        break;
                    case "seek":
                        // Only whole milliseconds work: "seek 1.5" throws FormatException, which
                        // is reported.
                        player.SeekTo(long.Parse(words[1]));
                        break;
                    case "release":
                        player.Release();
                        break;
                    case "subtitles":
                        // Any word but "on" switches the setting off, so "subtitles yes" hides
                        // subtitles. The same holds for 2d below.
                        player.SetShowSubtitle(words[1] == "on");
                        break;
                    case "2d":
                        player.Show3Dto2D(words[1] == "on");
                        break;
                    case "screen":
                        player.SetCinemaScreenTransform(new Vector3(Number(words[1]), Number(words[2]), Number(words[3])));
                        break;
                    case "look":
                        look = new Vector3(Number(words[2]), Number(words[1]), 0f);
                        break;
                    case "focus":
                        EngineHost.SetFocus(true);
                        break;
                    case "wait":
                        // "wait 500" holds later commands back for about half a second, which is
                        // some 30 frames at the 16 ms sleep.
                        waitUntil = DateTime.Now.AddMilliseconds(double.Parse(words[1], CultureInfo.InvariantCulture));
                        break;
                    case "status":
                        Status();
                        break;
                    case "quit":
                        return false;
                    default:
                        Say(Usage);
                        break;
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                Say("bad command: " + string.Join(" ", words) + " (" + e.Message + ")");
            }
            return true;
        }

        /// <summary>
        /// Word 1 must parse as a PlayerType (case-sensitive) and word 2 is the URL; options start
        /// at word 3. For example, "open T u live bookmark 30" sets isLive and stores bookmark as
        /// the text "30". An unknown option throws FormatException, so Run reports it and
        /// SetMediaData is never called.
        /// </summary>
        private static PlayerMediaData MediaData(string[] words)
        {
            PlayerMediaData mediaData = new PlayerMediaData { type = Enum.Parse<PlayerType>(words[1]), playURL = words[2] };
            for (int i = 3; i < words.Length; i++)
            {
                switch (words[i])
                {
                    case "8k":
                        mediaData.is8kfov = true;
                        break;
                    case "live":
                        mediaData.isLive = true;
                        break;
                    case "bookmark":
                        // ++i consumes the value so the loop does not read it as an option. A
                        // missing value throws IndexOutOfRangeException.
                        mediaData.bookmark = words[++i];
                        break;
                    case "drm":
                        mediaData.setDrmParam(words[i + 1], words[i + 2], null);
                        i += 2;
                        break;
                    default:
                        throw new FormatException("unknown option " + words[i]);
                }
            }
            return mediaData;
        }

        private static void Status()
        {
            Say("position " + player.GetCurrentPosition() + " ms, duration " + player.GetDuration() + " ms, playing " + player.IsPlaying()
                + ", downloaded " + player.GetCurrentMediaDownloadSize() + " bytes, fps " + player.GetCurrentMediaFPS()
                + ", bitrate '" + player.GetCurrentMediaBitrate() + "', ratio '" + player.GetCurrentMediaRatio() + "'");
            foreach (string path in Scene.ScreenPaths)
            {
                GameObject screen = root.transform.Find(path).gameObject;
                Renderer renderer = screen.GetComponent<Renderer>();
                // Inactive screens are skipped. The 8K_FOV objects are also skipped while they
                // have no Renderer, since Scene.Build gives them none.
                if (screen.activeSelf && renderer != null && renderer.material != null)
                {
                    Say("screen " + path + ": main texture " + Describe(renderer.material.mainTexture) + ", emission map " + Describe(renderer.material.GetTexture("_EmissionMap")));
                }
            }
            Say("loading shown " + root.transform.Find("Loading/Canvas").gameObject.activeSelf);
            Say("subtitle 1 '" + root.transform.Find("Subtitle/SubtitleText1").GetComponent<Text>().text
                + "', subtitle 2 '" + root.transform.Find("Subtitle/SubtitleText2").GetComponent<Text>().text + "'");
            Say("FOV mesh vertices " + Scene.FovVertexCount(root));
        }

        private static string Describe(Texture texture)
        {
            // A texture with no name prints as "external". The blank textures from Scene.Build
            // print as "blank 16x16" followed by the native pointer in hex.
            return texture == null ? "none" : (texture.name ?? "external") + " " + texture.width + "x" + texture.height + " #" + texture.GetNativeTexturePtr().ToString("x");
        }

        private static float Number(string word)
        {
            // Uses the invariant culture, so "1.5" parses the same way whatever the machine's
            // locale.
            return float.Parse(word, CultureInfo.InvariantCulture);
        }

        private static void Say(string line)
        {
            Console.WriteLine("== " + line);
        }
    }
}
