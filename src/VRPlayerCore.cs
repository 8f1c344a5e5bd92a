/*
 * Drives one Android Java player object from Unity through JNI. The setters for URL, bookmark,
 * live flag, DRM and surfaces only store values. ReadyToPlay (one surface) or SetTileSurface (two
 * surfaces) then destroys any existing native player and creates a new one. It builds a config
 * from the stored values, registers the listener objects, prepares the URL and hands the raw
 * surface handles to setVrDisplay. When the prepared listener fires, PrepareCallback starts
 * playback and then runs the caller's callback. Every native call is wrapped so that a failure is
 * logged and drops the player reference, and later calls then skip native work and return their
 * defaults.
 */
namespace VRPlayerSDK
{
    using System;
    using UnityEngine;

    public delegate void FovMeshCallback(float vertexX, float vertexY, float vertexZ, float uvX, float uvY, int index);

    public enum PlayerLogLevel
    {
        Error,
        Info,
        None,
        Debug
    }

    public enum PlayerType
    {
        Invalid = -1,
        /// <summary>
        /// Because Invalid is pinned to -1, the following members count up from 0: PlayerType2D is
        /// 0, PlayerType3D_LR is 1, and PlayerType8K ends at 9.
        /// </summary>
        PlayerType2D,
        PlayerType3D_LR,
        PlayerType3D_UD,
        PlayerType2D_360,
        PlayerType3D_LR_360,
        PlayerType3D_UD_360,
        PlayerType2D_180,
        PlayerType3D_LR_180,
        PlayerType3D_UD_180,
        PlayerType8K,
    }

    /// <summary>
    /// Wraps one native player instance. Configuration setters (surfaces, URL, bookmark, live, DRM)
    /// only store values; they take effect at the next ReadyToPlay or SetTileSurface, which
    /// recreates the player.
    /// </summary>
    public class VRPlayerCore
    {
        /// <summary>
        /// Prefixed to every log message written by this class.
        /// </summary>
        public static string TAG = "VRPlayerCoreC# :";
        /// <summary>
        /// Null means there is no usable player. Each wrapper below sets it back to null when a
        /// native call throws, so a single failure turns later calls into no-ops until the next
        /// prepare.
        /// </summary>
        private AndroidJavaObject hwCloudPlayer = null;
        private string videoUrl;
        private long bookmark;
        private bool isLive;
        /// <summary>
        /// Chooses the two-surface path in InitMediaPlayerFov. SetTileSurface sets it and
        /// InitMediaPlayer clears it.
        /// </summary>
        private bool isInitFov = false;
        /// <summary>
        /// Exposes the raw Java object, which is null before the first prepare or Start and after
        /// any failed call.
        /// </summary>
        public AndroidJavaObject HwCloudPlayer
        {
            get { return this.hwCloudPlayer;}
        }

        public VRPlayerCore()
        {
            // The listener objects must exist before any SetOn*Listener call, since those methods
            // dereference them without a null check.
            InitListener();
        }

        /// <summary>
        /// Stays five null entries until SetDrmType replaces it. It is passed to setDrm only when
        /// the DRM type is the SuperTV one.
        /// </summary>
        string[] drmParam = new string[5];

        private AndroidJavaClass drmTypeEnum;
        /// <summary>
        /// Starts null and becomes the DRM_TYPE_NONE constant the first time InitDrmConfig fetches
        /// that constant. SetDrmType can switch it to the SuperTV constant.
        /// </summary>
        private AndroidJavaObject drmType;
        AndroidJavaObject drmTypeNone;
        AndroidJavaObject drmTypeNovelSuperTv;
        /// <summary>
        /// Raw JNI references to android.view.Surface objects. mySurface feeds the single-surface
        /// path, while sphereSurface and tileSurface feed the two-surface path.
        /// </summary>
        private IntPtr mySurface;
        private IntPtr sphereSurface;
        private IntPtr tileSurface;
        private VRPlayerBufferListener bufferListener;

        private VRPlayerCompletionListener completionListener;

        private VRPlayerErrorListener errorListener;

        private VRPlayerSubtitleListener subtitleListener;

        private VRPlayerPreparedListener preparedListener;
        /// <summary>
        /// Kept apart from preparedListener so that PrepareCallback can start playback before
        /// handing control to the caller. Release does not clear it.
        /// </summary>
        private GalvorioVRPlayer.OnPreparedCallback preparedCallback;
        private VRPlayerOnInfoListener onInfoListener;
        
        /// <summary>
        /// Creates only the listeners that are missing. After Release has nulled them all, this
        /// builds fresh objects that carry none of the callbacks registered before.
        /// </summary>
        private void InitListener()
        {
            if (null == this.bufferListener)
            {
                this.bufferListener = new VRPlayerBufferListener();
            }

            if (null == this.errorListener)
            {
                this.errorListener = new VRPlayerErrorListener();
            }

            if (null == this.completionListener)
            {
                this.completionListener = new VRPlayerCompletionListener();
            }

            if (null == this.subtitleListener)
            {
                this.subtitleListener = new VRPlayerSubtitleListener();
            }

            if (null == this.preparedListener)
            {
                this.preparedListener = new VRPlayerPreparedListener();
            }

            if (null == this.onInfoListener)
            {
                this.onInfoListener = new VRPlayerOnInfoListener();
            }
        }
        
        /// <summary>
        /// Uses the single-surface path. If SetMySurface or SetDataSource has not been called,
        /// InitMediaPlayerFov logs an error and no player is created.
        /// </summary>
        public void ReadyToPlay()
        {
            InitMediaPlayer(mySurface, videoUrl);
        }
        
        public void Start()
        {
            // Start can create a bare player with no config, URL or surfaces if called before
            // ReadyToPlay or SetTileSurface.
            if (null == this.hwCloudPlayer)
            {
                this.hwCloudPlayer = VRPlayer.VRPlayerInstance().CallStatic<AndroidJavaObject>("create");
            }

            if (null != this.hwCloudPlayer)
            {
                try
                {
                    this.hwCloudPlayer.Call("start");
                }
                catch (Exception e)
                {
                    Log.Error(TAG + "start" + e.ToString());
                    hwCloudPlayer = null;
                }
            }
        }

        public void Pause()
        {
            if (null != this.hwCloudPlayer)
            {
                try
                {
                    this.hwCloudPlayer.Call("pause");
                }
                catch (Exception e)
                {
                    Log.Error(TAG + "Pause" + e.ToString());
                    hwCloudPlayer = null;
                }
            }
        }

        /// <summary>
        /// On success the player reference is kept, so the player can be started again or released.
        /// </summary>
        public void Stop()
        {
            if (null != this.hwCloudPlayer)
            {
                try
                {
                    this.hwCloudPlayer.Call("stop");
                }
                catch (Exception e)
                {
                    Log.Error(TAG + "Stop" + e.ToString());
                    hwCloudPlayer = null;
                }
            }
        }

        public void Seek(long timeMilli)
        {
            if (null != this.hwCloudPlayer)
            {
                try
                {
                    // The position is passed as a Java long, in milliseconds going by the
                    // parameter name.
                    this.hwCloudPlayer.Call("seek", timeMilli);
                }
                catch (Exception e)
                {
                    Log.Error(TAG + "Seek" + e.ToString());
                    hwCloudPlayer = null;
                }
            }
        }

        /// <summary>
        /// The order matters here. The player is captured, stopped, the stored state and listener
        /// fields are cleared, the listeners are unregistered and the player is destroyed, and
        /// finally empty listener objects are rebuilt.
        /// </summary>
        public void Release()
        {
            Debug.Log(TAG + "Release");
            // Stop drops hwCloudPlayer on failure, so the player is kept here for destroy below.
            AndroidJavaObject player = this.hwCloudPlayer;
            Stop();
            this.isLive = false;
            // With these resets the next prepare defaults to VOD from position 0. videoUrl is
            // kept, but the surfaces are zero, so ReadyToPlay only logs an error until
            // SetMySurface is called again.
            this.bookmark = 0;
            this.mySurface = IntPtr.Zero;
            this.sphereSurface = IntPtr.Zero;
            this.tileSurface = IntPtr.Zero;
            // Release leaves drmParam unset and drmType stale until the next InitDrmConfig resets
            // it; the listeners are built anew at the end, so the instance can be prepared again.
            this.drmParam = null;
            this.drmTypeEnum = null;
            this.drmTypeNone = null;
            drmTypeNovelSuperTv = null;
            this.bufferListener = null;
            this.errorListener = null;
            this.completionListener = null;
            this.subtitleListener = null;
            this.preparedListener = null;
            this.onInfoListener = null;
            // The listener fields are already null at this point, so each set*Listener call
            // receives null. If Stop failed, hwCloudPlayer is null and this call does nothing, but
            // the captured player is still destroyed below.
            UnRegisterListeners();

            if (null != player)
            {
                player.Call("destroy");
                hwCloudPlayer = null;
            } 
            // Callbacks registered earlier through SetOn*Listener are not carried over to these
            // new objects, so they must be registered again.
            InitListener();
        }
        
        public bool IsLive
        {
            get { return this.isLive;}
        }

        /// <summary>
        /// Returns false both when no player exists and when the native call fails, so false alone
        /// does not tell an idle player from a missing one.
        /// </summary>
        public bool IsPlaying()
        {
            bool isPlaying = false;
            if (null != this.hwCloudPlayer)
            {
                try
                {
                    isPlaying = this.hwCloudPlayer.Call<bool>("isPlaying");
                }
                catch (Exception e)
                {
                    Log.Error(TAG + "IsPlaying" + e.ToString());
                    hwCloudPlayer = null;
                }
            }

            return isPlaying;
        }

        public long GetDuration()
        {
            // -1 is returned when there is no player or the call fails.
            long duration = -1;
            if (null != this.hwCloudPlayer)
            {
                try
                {
                    duration = this.hwCloudPlayer.Call<long>("getDuration");
                }
                catch (Exception e)
                {
                    Log.Error(TAG + "GetDuration" + e.ToString());
                    hwCloudPlayer = null;
                }
            }

            return duration;
        }

        public long GetCurrentPosition()
        {
            // Same -1 default as GetDuration when there is no player or the call throws.
            long position = -1;
            if (null != this.hwCloudPlayer)
            {
                try
                {
                    position = this.hwCloudPlayer.Call<long>("getCurrentPosition");
                }
                catch (Exception e)
                {
                    Log.Error(TAG + "GetCurrentPosition" + e.ToString());
                    hwCloudPlayer = null;
                }
            }

            return position;
        }

        public long GetTotalDownloadByteNum()
        {
            // Here the default is 0, not -1, so an absent player looks the same as one that has
            // downloaded nothing.
            long byteNum = 0;
            if (null != this.hwCloudPlayer)
            {
                try
                {
                    byteNum = this.hwCloudPlayer.Call<long>("getTotalDownloadByteNum");
                }
                catch (Exception e)
                {
                    Log.Error(TAG + "GetTotalDownloadByteNum" + e.ToString());
                    hwCloudPlayer = null;
                }
            }

            return byteNum;
        }

        public long GetVrFovMask(long timestamp)
        {
            // 0 is returned when there is no player or the call throws. The meaning of the mask
            // bits is left to the native side.
            long state = 0;
            if (null != this.hwCloudPlayer)
            {
                try
                {
                    state = this.hwCloudPlayer.Call<long>("getVrFovMask",timestamp);
                }
                catch (Exception e)
                {
                    Log.Error(TAG + "getVrFovMask" + e.ToString());
                    hwCloudPlayer = null;
                }
            }
            return state;
        }

        /// <summary>
        /// Calls the native method named getVrFovTileArray and returns its byte array, or null when
        /// there is no player or the call fails. On success the contents are also logged.
        /// </summary>
        public byte[] GetVrFovArray(long timestamp)
        {
            byte[] state = null;
            if (null != this.hwCloudPlayer)
            {
                try
                {
                    state = this.hwCloudPlayer.Call<byte[]>("getVrFovTileArray", timestamp);
                    Log.Error(TAG + "getVrFovTileArray" + string.Join(",", state));
                }
                catch (Exception e)
                {
                    Log.Error(TAG + "getVrFovMask" + e.Message);
                    hwCloudPlayer = null;
                }
            }
            return state;
        }
        public void SetOrientation(double longi, double lati)
        {
            if (null != this.hwCloudPlayer)
            {
                try
                {
                    // Both angles are passed to the native player unchanged as Java doubles.
                    this.hwCloudPlayer.Call("setOrientation", longi,lati);
                }
                catch (Exception e)
                {
                    Log.Error(TAG + "SetOrientation" + e.ToString());
                    hwCloudPlayer = null;
                }
            }
        }
        public void SetMySurface(IntPtr mySurfaces)
        {
            this.mySurface = mySurfaces;
        }
        /// <summary>
        /// Only stores the handle. It must be set before SetTileSurface, which reads it right away.
        /// </summary>
        public void SetSphereSurface(IntPtr sphereSurfaces)
        {
            this.sphereSurface = sphereSurfaces;
        }
        /// <summary>
        /// Unlike the other setters, this one prepares the player immediately. SetSphereSurface and
        /// SetDataSource must come first: with sphereSurface still zero, the surface1 check logs an
        /// error and returns without creating a player.
        /// </summary>
        public void SetTileSurface(IntPtr tileSurfaces)
        {
            this.tileSurface = tileSurfaces;
            isInitFov = true;
            InitMediaPlayerFov(sphereSurface, tileSurface,videoUrl);
        }

        private void InitMediaPlayer(IntPtr surface, string url)
        {
            isInitFov = false;
            Log.Info(TAG + "InitMediaPlayer");
            // Passing IntPtr.Zero as the second surface makes setVrDisplay receive a null second
            // Surface.
            InitMediaPlayerFov(surface, IntPtr.Zero, url);
        }

        /// <summary>
        /// Fetches the Java DrmType enum constants once and caches them. A failure is only logged
        /// and leaves the missing fields null.
        /// </summary>
        void InitDrmConfig()
        {
            try
            {
                if (null == drmTypeEnum)
                {
                    this.drmTypeEnum = new AndroidJavaClass("com/galvorio/cloudplayer/sdk/HCPConfig$DrmType");
                }
                // drmType is set only together with this fetch. After Release nulls drmTypeNone,
                // the next call therefore resets drmType to none.
                if (null == drmTypeNone)
                {
                    this.drmTypeNone = drmTypeEnum.GetStatic<AndroidJavaObject>("DRM_TYPE_NONE");
                    drmType = drmTypeNone;
                }

                if (null == drmTypeNovelSuperTv)
                {
                    this.drmTypeNovelSuperTv =
                        drmTypeEnum.GetStatic<AndroidJavaObject>("DRM_TYPE_NOVEL_SUPERTV");
                }
            }
            catch (Exception e)
            {
                Log.Error(TAG + "drmType Exception: " + e.ToString());
            }
        }

        void InitMediaPlayerFov(IntPtr surface1, IntPtr surface2, string url)
        {
            InitDrmConfig();
            // isInitFov is true only when entered from SetTileSurface; InitMediaPlayer clears it,
            // so the single-surface path skips the second-surface check below.
            if (isInitFov)
            {
                Debug.Log(TAG + "InitMediaPlayerFov");
            }
            if (isInitFov && surface2 == IntPtr.Zero)
            {
                Log.Error(TAG + "surface2 == null");
                return;
            }

            if (surface1 == IntPtr.Zero || url == null)
            {
                Log.Error(TAG + "surface1 || url == null");
                return;
            }
            // A player that already exists is replaced rather than reused, so every prepare starts
            // from a fresh native object.
            if (null != this.hwCloudPlayer)
            {
                UnRegisterListeners();
                Log.Info(TAG + "MediaPlayer release before create:");
                this.hwCloudPlayer.Call("destroy");
                hwCloudPlayer = null;
            }
            this.hwCloudPlayer = VRPlayer.VRPlayerInstance().CallStatic<AndroidJavaObject>("create");

            AndroidJavaObject config = new AndroidJavaObject("com/galvorio/cloudplayer/sdk/HCPConfig");
            AndroidJavaClass hcpMediaType = new AndroidJavaClass("com/galvorio/cloudplayer/sdk/HCPMediaType");
            AndroidJavaObject typeVod = hcpMediaType.GetStatic<AndroidJavaObject>("MEDIA_TYPE_VOD");
            AndroidJavaObject typeLive = hcpMediaType.GetStatic<AndroidJavaObject>("MEDIA_TYPE_LIVE");
            try
            {
                // The bookmark from SetBookmark becomes the start position in the config. After
                // Release it is 0.
                config.Call("setBookmark", bookmark);
                Log.Info(TAG + "MediaPlayer setBookmark" + this.bookmark);
                if (!isLive)
                {
                    config.Call("setMediaType", typeVod);
                }
                else
                {
                    config.Call("setMediaType", typeLive);
                }

                // Auto start is off, so playback begins only when PrepareCallback calls Start
                // after preparation.
                config.Call("setAutoStart", false);

                // This is a reference comparison of cached Java objects. SetDrmType(1, p) assigns
                // drmTypeNovelSuperTv itself, so the test matches and setDrm runs, while
                // SetDrmType(0, p) assigns drmTypeNone and skips it.
                if (drmType == drmTypeNovelSuperTv)
                {
                    Log.Info(TAG + "InitMediaPlayerFov setDrm");
                    config.Call("setDrm", drmType, drmParam);
                }
            }
            catch (Exception e)
            {
                Log.Error(TAG + "setBookmark||setMediaType||setAutoStart||setDrm" + e.ToString());
                // If any config call throws, the config is dropped and setConfig below receives
                // null.
                config = null;
            }

            // Captured so the catch block can still destroy the player after RegisterListeners or
            // a later step has cleared the field.
            AndroidJavaObject player = this.hwCloudPlayer;
            try
            {
                // Listeners are attached before prepareForUrl so that the prepared and error
                // events of this preparation reach them.
                RegisterListeners();
                this.hwCloudPlayer.Call("setConfig", config);
                this.hwCloudPlayer.Call("prepareForUrl", url);
                // A raw JNI call is used because the surfaces are raw jobject handles rather than
                // AndroidJavaObject wrappers. The signature takes two Surface arguments and
                // returns void.
                IntPtr methods = AndroidJNI.GetMethodID(this.hwCloudPlayer.GetRawClass(), "setVrDisplay",
                    "(Landroid/view/Surface;Landroid/view/Surface;)V");
                jvalue[] parameters = new jvalue[2];
                parameters[0] = new jvalue();
                parameters[0].l = surface1;
                parameters[1] = new jvalue();
                parameters[1].l = surface2;

                Log.Info(TAG + "surface1 = " + surface1.ToString() + ",surface2 = " + surface2.ToString() +
                         ",jvalue[] = " + parameters);
                AndroidJNI.CallVoidMethod(this.hwCloudPlayer.GetRawObject(), methods, parameters);
            }
            catch (Exception e)
            {
                Log.Error(TAG + "setConfig||prepareForUrl||setVrDisplay" + e.Message);
                // The native player is destroyed before the reference is dropped, also when
                // RegisterListeners has already dropped it.
                player?.Call("destroy");
                hwCloudPlayer = null;
            }
        }
        /// <summary>
        /// Attaches the current listener objects to hwCloudPlayer, which must be non-null here. If
        /// any call throws, the reference is dropped, and the next call in InitMediaPlayerFov then
        /// throws and is caught there.
        /// </summary>
        private void RegisterListeners()
        {
            try
            {
                Debug.Log(TAG + "setOnErrorListener ");
                this.hwCloudPlayer.Call("setOnErrorListener", errorListener);
                Debug.Log(TAG + "setOnBufferingUpdateListener ");
                this.hwCloudPlayer.Call("setOnBufferingUpdateListener", bufferListener);
                Debug.Log(TAG + "setOnCompletionListener ");
                this.hwCloudPlayer.Call("setOnCompletionListener", completionListener);
                Debug.Log(TAG + "setOnUpdateSubtitleListener ");
                this.hwCloudPlayer.Call("setOnUpdateSubtitleListener", subtitleListener);
                Debug.Log(TAG + "setOnPreparedListener ");
                this.hwCloudPlayer.Call("setOnPreparedListener", preparedListener);
                
                Debug.Log(TAG + "setOnInfoListener");
                this.hwCloudPlayer.Call("setOnInfoListener", onInfoListener);
                // PrepareCallback starts playback, then calls the callback set through
                // SetPreparedListener.
                this.preparedListener.SetPreparedListener(PrepareCallback);
            }
            catch (Exception e)
            {
                Log.Error(TAG + "RegisterListeners" + e.Message);
                hwCloudPlayer = null;
            }
        }
        
        /// <summary>
        /// Passes whatever the listener fields hold at the time of the call. Before re-creation in
        /// InitMediaPlayerFov these are the live listener objects, and from Release they are null.
        /// </summary>
        private void UnRegisterListeners()
        {
            Debug.Log(TAG + "UnRegisterListeners");
            if (null != this.hwCloudPlayer)
            {
                try
                {
                    Debug.Log(TAG + "setOnErrorListener ");
                    this.hwCloudPlayer.Call("setOnErrorListener", errorListener);
                    Debug.Log(TAG + "setOnBufferingUpdateListener ");
                    this.hwCloudPlayer.Call("setOnBufferingUpdateListener", bufferListener);
                    Debug.Log(TAG + "setOnCompletionListener ");
                    this.hwCloudPlayer.Call("setOnCompletionListener", completionListener);
                    Debug.Log(TAG + "setOnUpdateSubtitleListener ");
                    this.hwCloudPlayer.Call("setOnUpdateSubtitleListener", subtitleListener);
                    Debug.Log(TAG + "setOnPreparedListener ");
                    this.hwCloudPlayer.Call("setOnPreparedListener", preparedListener);
                    Debug.Log(TAG + "setOnInfoListener ");
                    this.hwCloudPlayer.Call("setOnInfoListener", onInfoListener);
                }
                catch (Exception e)
                {
                    Log.Error(TAG + "UnRegisterListeners" + e.Message);
                    hwCloudPlayer = null;
                }
            }
        }
        
        /// <summary>
        /// The prepared delegate must not be null, because its Method name is read for the log. It
        /// is stored here and invoked later by PrepareCallback, so it may be set before or after
        /// prepare.
        /// </summary>
        public void SetPreparedListener(GalvorioVRPlayer.OnPreparedCallback prepared)
        {
            Log.Info(TAG + "[helper]" + prepared.Method.Name);
            this.preparedCallback = prepared;
        }

        /// <summary>
        /// Forwards to the current errorListener object. After Release that object is new, so the
        /// callback must be set again.
        /// </summary>
        public void SetOnErrorListener(GalvorioVRPlayer.OnErrorCallback error)
        {
            Log.Info(TAG + "[helper] " + error.Method.Name);
            this.errorListener.SetErrorListener(error);
        }

        /// <summary>
        /// Like the other forwarders, the callback is attached to the current listener object, so
        /// it applies to the next prepare only if Release does not run first.
        /// </summary>
        public void SetOnBufferListener(GalvorioVRPlayer.OnBufferingUpdateCallback buffer)
        {
            Log.Info(TAG + "[helper] " + buffer.Method.Name);
            this.bufferListener.SetBufferListener(buffer);
        }
        
        /// <summary>
        /// The completion delegate must be non-null, since its Method name is read for logging.
        /// </summary>
        public void SetOnCompletionListener(GalvorioVRPlayer.OnCompletionCallback completion)
        {
            Log.Info(TAG + "[helper] " + completion.Method.Name);
            this.completionListener.SetCompletionListener(completion);
        }

        public void SetOnSubtitleListener(GalvorioVRPlayer.OnSubtitleCallback subtitle)
        {
            Log.Info(TAG + "[helper] " + subtitle.Method.Name);
            this.subtitleListener.SetSubtitleListener(subtitle);
        }
        
        public void SetOnInfoListener(GalvorioVRPlayer.OnInfoCallback info)
        {
            Log.Info(TAG + "[helper] " + info.Method.Name);
            this.onInfoListener.SetOnInfoListener(info);
        }

        /// <summary>
        /// This is the prepared listener's target. Start runs first because auto start is off, and
        /// the caller's callback then sees a player that is already playing.
        /// </summary>
        private void PrepareCallback()
        {
            this.Start();
            preparedCallback?.Invoke();
        }

        public void SetRenderFps(string fps)
        {
        }

        public void SetCurrentFovQuality(int quality)
        {
        }
        
        /// <summary>
        /// InitDrmConfig runs first so the constants exist for the choice below. 0 selects none,
        /// and any other value, such as 2, selects SuperTV. drmParam must be non-null for the log
        /// join. Both values take effect only at the next prepare.
        /// </summary>
        public void SetDrmType(int drmType, string[] drmParam)
        {
            InitDrmConfig();
            Log.Info(TAG + "SetDrmType drmType:" + drmType + " drmParam:" + String.Join(" ", drmParam));
            this.drmType = drmType == 0 ? drmTypeNone : drmTypeNovelSuperTv;
            this.drmParam = drmParam;
        }
        
        /// <summary>
        /// Read only at the next ReadyToPlay or SetTileSurface. A null URL makes that prepare log
        /// an error and return.
        /// </summary>
        public void SetDataSource(string url)
        {
            videoUrl = url;
            Log.Info(TAG + "SetDataSource = " + url);
        }

        /// <summary>
        /// Applied through setBookmark on the next prepare's config, and reset to 0 by Release.
        /// </summary>
        public void SetBookmark(long bookmark)
        {
            this.bookmark = bookmark;
            Log.Info(TAG + "SetBookmark = " + bookmark);
        }

        /// <summary>
        /// Chooses MEDIA_TYPE_LIVE over MEDIA_TYPE_VOD at the next prepare, and is also reported
        /// through IsLive.
        /// </summary>
        public void SetLive(bool isLive)
        {
            this.isLive = isLive;
        }
    }
}
