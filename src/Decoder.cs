/*
 * Drives playback through one of two player objects: a 4K player that renders into an existing
 * texture, and an 8K field-of-view player. Whichever was chosen last stays the current one.
 * Play4KMovie or Play8KMovie switches the current player, hands it the callbacks stored by the
 * Set*Listener methods, and starts it two frames later from a coroutine; the transport and query
 * methods then forward to that player. Each frame, Update either advances the 8K FOV mesh once
 * updates are enabled or ticks the 4K player.
 */
using UnityEngine;

namespace VRPlayerSDK
{
    public class Decoder : MonoBehaviour
    {
        [Header("设置播8k材质")] 
        public FovModel m_FovModel = null;
        /// <summary>
        /// Both players live as long as the component; switching only changes which one currPlayer
        /// points to.
        /// </summary>
        private Player4K commonPlayer = new Player4K();
        private Player8KFov fovPlayer = new Player8KFov();

        private PlayerBase currPlayer;
        private bool beginUpdateFov = false;
        private Coroutine startPlayCoroutine;

        /// <summary>
        /// Frame statistics for the 8K path: frames drawn and frames whose tile byte passed the
        /// threshold. Every ReadyToPlay resets them.
        /// </summary>
        private long TotalShowCount = 0;
        private long showHDCount = 0;
        private double highResolutionShowPct = 0;

        public void SetBeginUpdateFov(bool value)
        {
            Debug.Log("[VRPLAYER] SetBeginUpdateFov value = " + value.ToString());
            beginUpdateFov = value;
        }
        
        public void Update()
        {
            // Runs only after SetBeginUpdateFov(true), which DecoderEventHandler calls once 8K
            // media is prepared. m_FovModel must be assigned, or the mesh update at the end
            // throws.
            if (beginUpdateFov && currPlayer == fovPlayer)
            {
                fovPlayer.updateFov();
                byte[] fovIdx2tile = fovPlayer.GetFovArray();
                Debug.Log("[VRPLAYER] update fovIdx2tile =" + string.Join(",", fovIdx2tile));
                // A frame counts as high resolution when byte 8 of the array is at least 128.
                // FovModel also copies 18 bytes starting at index 8, so the array needs at least
                // 26 entries.
                if (fovIdx2tile[8] >= 128)
                {
                    showHDCount++;
                }else {
                    Debug.Log("[VRPLAYER] highResolutionShowPct render_lost !");
                }
                TotalShowCount++;
                // Running ratio over the current media: for example, 45 passing frames out of 60
                // gives 0.75, and the summary is logged on every 60th frame.
                highResolutionShowPct = (double)showHDCount / TotalShowCount;
                if (TotalShowCount % 60 == 0 ){
                    Debug.Log("[VRPLAYER] TotalShowCount =" + TotalShowCount + " showHDCount = " + showHDCount + " highResolutionShowPct = " + highResolutionShowPct);
                }
                m_FovModel.UpdateFov(fovIdx2tile);
            }
            if (currPlayer == commonPlayer)
            {
                currPlayer.Update();
            }
        }
        
        public void Awake()
        {
            // Starts on the 4K player so that calls made before any media is set go to it.
            currPlayer = commonPlayer;
            Initialize();
        }

        public static void Initialize()
        {
            VRPlayer.Initialize();
            ThreadHandle.Initialize();
        }
        
        private void Start()
        {
        }

        public void Play8KMovie(PlayerMediaData mediaData)
        {
            Debug.Log("[VRPLAYER] Play8KMovie mediaData = " + mediaData.ToString());
            // FOV updates stay off until the prepared event turns them back on, so no mesh is
            // built from a player that is still loading.
            beginUpdateFov = false;
            fovPlayer.init8KUnityMediaSurface(mediaData);
            currPlayer = fovPlayer;
            ReadyToPlay();
        }
        
        public void Play4KMovie(int textureId, PlayerMediaData mediaData)
        {
            Debug.Log("[VRPLAYER] Play4KMovie mediaData = " + mediaData.ToString());
            beginUpdateFov = false;
            commonPlayer.initUnityMediaSurface(textureId, mediaData);
            currPlayer = commonPlayer;
            ReadyToPlay();
        }

        public long GetCurrentPosition()
        {
            return currPlayer.GetCurrentPosition();
        }

        public long GetDuration()
        {
            return currPlayer.GetDuration();
        }

        public bool IsPlaying()
        {
            return currPlayer.IsPlaying();
        }

        public void Pause()
        {
            currPlayer.Pause();
        }

      
        /// <summary>
        /// The listeners are copied into the player here, so Set*Listener calls must come before
        /// Play4KMovie or Play8KMovie to reach this playback.
        /// </summary>
        private void ReadyToPlay()
        {
            currPlayer.SetOnBufferingUpdateListener(onBufferingUpdateCallback);
            currPlayer.SetOnCompletionListener(onCompletionCallback);
            currPlayer.SetOnErrorListener(onErrorCallback);
            currPlayer.SetOnInfoListener(onInfoCallback);
            currPlayer.SetOnSubtitleListener(onSubtitleCallback);
            currPlayer.SetPlayerPreparedListener(onPreparedCallback);
            // Cancelling a pending start keeps a quick second Play*Movie call from starting the
            // player twice.
            if (startPlayCoroutine != null)
            {
                StopCoroutine(startPlayCoroutine);
            }
            startPlayCoroutine = StartCoroutine(StartPlay());
            TotalShowCount = 0;
            showHDCount = 0;
            highResolutionShowPct = 0;

        }

        /// <summary>
        /// The coroutine is stopped first, so a player released within two frames of ReadyToPlay is
        /// never started afterwards.
        /// </summary>
        public void Release()
        {
            beginUpdateFov = false;
            if (startPlayCoroutine != null)
            {
                StopCoroutine(startPlayCoroutine);
                startPlayCoroutine = null;
            }
            currPlayer.StopPlayer();
        }

        public void SeekTo(long position)
        {
            currPlayer.Seek(position);
        }

        public void Play()
        {
            currPlayer.Resume();
        }

        public string GetCurrentMediaBitrate()
        {
            return "";
        }
        
     

        public string GetCurrentMediaRatio()
        {
            return "";
        }

        public long GetCurrentMediaDownloadSize()
        {
            return currPlayer.GetTotalDownloadByteNum();
        }

        public int GetCurrentMediaFPS()
        {
            return 24;
        }

        public string GetPlayerCoreVersion()
        {
            return VRPlayer.GetVersion();
        }

        public void SetOnBufferingUpdateListener(GalvorioVRPlayer.OnBufferingUpdateCallback callback)
        {
            onBufferingUpdateCallback = callback;
        }

        public void SetOnCompletionListener(GalvorioVRPlayer.OnCompletionCallback callback)
        {
            onCompletionCallback = callback;
        }

        public void SetOnErrorListener(GalvorioVRPlayer.OnErrorCallback callback)
        {
            onErrorCallback = callback;
        }
        
        public void SetOnInfoListener(GalvorioVRPlayer.OnInfoCallback callback)
        {
            onInfoCallback = callback;
        }
        
        public void SetOnSubtitleListener(GalvorioVRPlayer.OnSubtitleCallback callback)
        {
            onSubtitleCallback = callback;
        }

        /// <summary>
        /// The orientation callback is static on PlayerBase, so both players share it.
        /// </summary>
        public void SetPlayerOrientationCallback(GalvorioVRPlayer.OrientationCallback callback)
        {
            PlayerBase.SetPlayerOrientationCallback(callback);
        }

        public void SetPlayerPreparedListener(GalvorioVRPlayer.OnPreparedCallback callback)
        {
                onPreparedCallback = callback;
        }

       
        private GalvorioVRPlayer.OnBufferingUpdateCallback onBufferingUpdateCallback;
        private GalvorioVRPlayer.OnCompletionCallback onCompletionCallback;
        private GalvorioVRPlayer.OnErrorCallback onErrorCallback;
        private GalvorioVRPlayer.OnInfoCallback onInfoCallback;
        private GalvorioVRPlayer.OnSubtitleCallback onSubtitleCallback;
        private GalvorioVRPlayer.OnPreparedCallback onPreparedCallback;

        /// <summary>
        /// The FOV and sphere textures always come from the 8K player, and the video texture from
        /// the 4K player, whichever player is current.
        /// </summary>
        public Texture2D GetFOVTexture()
        {
            return fovPlayer.GetFovTexture();
        }
        public Texture2D GetSphereTexture()
        {
            return fovPlayer.GetSphereTexture();
        }
        
        public Texture2D GetVideoTexture()
        {
            return commonPlayer.GetVideoTexture();
        }

        public static void SetLogFilePath(string path)
        {
            VRPlayer.SetLogFile(Log.LogLevel,path);
        }

        public string GetDevUid()
        {
            return VRPlayer.GetDeviceID();
        }

        /// <summary>
        /// Waits two frames after ReadyToPlay before starting the current player; a Release or a
        /// new ReadyToPlay in between cancels it.
        /// </summary>
        private System.Collections.IEnumerator StartPlay()
        {
            yield return null;
            yield return null;
            Debug.Log("[VRPLAYER] StartPlay");
            currPlayer.StartPlayer();
        }

    }
}
