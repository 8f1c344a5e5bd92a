/*
 * Holds the player state and controls shared by the 4K and 8K players. Each instance has one core
 * player, created lazily by Initialize and torn down by Release under a common lock, plus a
 * playback state that the 8K orientation loop watches. Subclasses call Initialize from their init
 * methods and override StartPlayer, StopPlayer and Update. Controls and queries do nothing or
 * return a default when no core player exists. Listener setters only forward to an existing
 * player, so they must be called after init and again after any new init.
 */
using System;
using UnityEngine;

namespace VRPlayerSDK
{
    public class PlayerBase
    {
        /// <summary>
        /// Offsets added to MediaSurfaceEventType values give the 8K sphere and FOV plugins the id
        /// ranges 32-37 and 64-69, apart from the plain 0-5 used by Player4K.
        /// </summary>
        protected readonly static int EVENT_SPHERE = 32;
        protected readonly static int EVENT_8KFOV = 64;

        /// <summary>
        /// Values are sent as render-thread event ids, so their order fixes the ids: Initialize 0,
        /// Shutdown 1, Update 2, UpdateFov 3.
        /// </summary>
        public enum MediaSurfaceEventType
        {
            Initialize,
            Shutdown,
            Update,
            UpdateFov,
            UpdateBrasator,
            Max_EventType,
        };

        protected enum PlayerState
        {
            INITIALIZE,
            REALSE,
            PAUSE,
            PLAY,
        };

        protected PlayerMediaData mediaData;
        protected VRPlayerCore mediaPlayer;
        /// <summary>
        /// REALSE is the state the 8K orientation loop waits for in order to stop.
        /// </summary>
        protected PlayerState playerState;

        protected bool startPlay;

        /// <summary>
        /// Static, so one orientation source is shared by every player instance; the 8K orientation
        /// loop stops if it is null.
        /// </summary>
        protected static GalvorioVRPlayer.OrientationCallback GetEulerAnglesCallback = null;

        public static void SetPlayerOrientationCallback(GalvorioVRPlayer.OrientationCallback callback)
        {
            PlayerBase.GetEulerAnglesCallback = callback;
        }

        protected void Initialize()
        {
            // Creates the core player only if none exists, so repeated init calls reuse the same
            // player.
            lock (locker)
            {
                if (mediaPlayer == null)
                {
                    mediaPlayer = new VRPlayerCore();
                    playerState = PlayerState.INITIALIZE;
                }
            }
        }

        public void Release()
        {
            lock (locker)
            {
                if(mediaPlayer != null)
                {
                    // Stops the player first only when it is playing, then releases it; the lock
                    // keeps this from interleaving with the 8K orientation loop.
                    if(mediaPlayer.IsPlaying())
                    {
                        mediaPlayer.Stop();
                    }
                    mediaPlayer.Release();
                    mediaPlayer = null;
                    playerState = PlayerState.REALSE;
				}
            }
        }

        public void Seek(long timeMilli)
        {
            if (mediaPlayer != null)
            {
                mediaPlayer.Seek(timeMilli);
            }
        }

        public void Pause()
        {
            if (mediaPlayer != null)
            {
                mediaPlayer.Pause();
                playerState = PlayerState.PAUSE;
            }
        }

        public void Resume()
        {
            if (mediaPlayer != null)
            {
                mediaPlayer.Start();
            }
        }

        public void SetBookmark(long milliSecond)
        {
            if(mediaPlayer != null)
            {
                mediaPlayer.SetBookmark(milliSecond);
            }
        }

        public virtual void Update() {
        }

        /// <summary>
        /// Guards creation and teardown of the core player as well as each pass of the 8K
        /// orientation loop; the loop sleeps outside it.
        /// </summary>
        protected UnityEngine.Object locker = new UnityEngine.Object();

        public bool IsPlaying()
        {
            return mediaPlayer != null ? mediaPlayer.IsPlaying() : false;
        }

        public long GetDuration()
        {
            // Returns 0 when no player exists, as GetCurrentPosition and GetTotalDownloadByteNum
            // also do, so a 0 here does not distinguish an empty stream from a released player.
            return mediaPlayer != null ? mediaPlayer.GetDuration() : 0;
        }

        public long GetCurrentPosition()
        {
            return mediaPlayer != null ? mediaPlayer.GetCurrentPosition() : 0;
        }

        public long GetTotalDownloadByteNum()
        {
            return mediaPlayer != null ? mediaPlayer.GetTotalDownloadByteNum() : 0;
        }

        public string GetCurrentMediaBitrate()
        {
            return "";
        }

        public virtual int StartPlayer()
        {
            return 0;
        }

        public virtual void StopPlayer()
        {
        }

        public void SetOnBufferingUpdateListener(GalvorioVRPlayer.OnBufferingUpdateCallback callback)
        {
            // The callback is dropped if this is called before init or after release, because
            // there is no player to pass it to.
            if(mediaPlayer != null)
            {
                mediaPlayer.SetOnBufferListener(callback);
            }
        }

        public void SetOnCompletionListener(GalvorioVRPlayer.OnCompletionCallback callback)
        {
            if (mediaPlayer != null)
            {
                mediaPlayer.SetOnCompletionListener(callback);
            }
        }

        public void SetOnErrorListener(GalvorioVRPlayer.OnErrorCallback callback)
        {
            if (mediaPlayer != null)
            {
                mediaPlayer.SetOnErrorListener(callback);
            }
        }

        public void SetOnInfoListener(GalvorioVRPlayer.OnInfoCallback callback)
        {
            if (mediaPlayer != null)
            {
                mediaPlayer.SetOnInfoListener(callback);
            }
        }

        public void SetOnSubtitleListener(GalvorioVRPlayer.OnSubtitleCallback callback)
        {
            if (mediaPlayer != null)
            {
                mediaPlayer.SetOnSubtitleListener(callback);
            }
        }

        public void SetPlayerPreparedListener(GalvorioVRPlayer.OnPreparedCallback callback)
        {
            if (mediaPlayer != null)
            {
                mediaPlayer.SetPreparedListener(callback);
            }
        }
    };
}
