/*
 * Serves as the public player component. In Awake it finds the ScreenManager, Decoder and
 * PlayerSubtitle on its GameObject, and most of its playback calls forward to the Decoder.
 * SetMediaData resets subtitles, shows loading and prepares the screens, then starts either 4K or
 * 8K FOV playback; Release undoes this. The Set*Listener methods fill the public callback fields,
 * which DecoderEventHandler invokes. A static queue lets other threads hand actions to Update,
 * which runs them on the main thread.
 */
using System;
using System.Collections.Concurrent;
using UnityEngine;

namespace VRPlayerSDK
{
    public class GalvorioVRPlayer : MonoBehaviour
    {
        
        /// <summary>
        /// Copied into Log.LogLevel once in Awake; changing this field later does not change
        /// logging.
        /// </summary>
        [Header("设置播放器日志打印级别")] 
        public PlayerLogLevel LogLevel = PlayerLogLevel.Debug;
        
        /// <summary>
        /// Used as the directory name for getExternalFilesDir; the resolved path is cached after
        /// the first call.
        /// </summary>
        [Header("设置存储播放器内核日志文件夹名称")] 
        public string LogFilePath = "BridaTroPlayerLog";

        /// <summary>
        /// Read by DecoderEventHandler when a subtitle arrives; when false, subtitles are dropped
        /// before they reach the queue.
        /// </summary>
        [HideInInspector]
        public bool IsShowSubtitle = true;

        //设置主线程队列做缓存
        public static readonly ConcurrentQueue<Action> ExecuteOnMainThread = new ConcurrentQueue<Action>();

        /// <summary>
        /// 当前播放视频的参数类
        /// </summary>
        private PlayerMediaData mediaData;
        private ScreenManager screenManager;
        /// <summary>
        /// Public, but Awake overwrites it with the Decoder found on this GameObject.
        /// </summary>
        public Decoder decoder;

        [Header("字幕管理")]
        public PlayerSubtitle playerSubtitle;

        public delegate void OnBufferingUpdateCallback(int percent);

        public delegate void OnCompletionCallback();

        public delegate void OnErrorCallback(int what);

        public delegate void OnInfoCallback(int what, int extra = 0);

        public delegate void OnPreparedCallback();

        public delegate void OnSubtitleCallback(int index, bool isShow, String subtitle);

        /// <summary>
        /// 播放器角度变化的回调函数，点播模式
        /// </summary>
        /// <returns></returns>
        public delegate Vector3 OrientationCallback();

        /// <summary>
        /// The buffering, subtitle and prepared callbacks run on the main thread through the queue.
        /// The info, completion and error callbacks run on whatever thread the core reports them
        /// on.
        /// </summary>
        public OnBufferingUpdateCallback onBufferingUpdateCallback;
        public OnCompletionCallback onCompletionCallback;
        public OnErrorCallback onErrorCallback;
        public OnInfoCallback onInfoCallback;
        public OnSubtitleCallback onSubtitleCallback;
        public OnPreparedCallback onPreparedCallback;

        /// <summary>
        /// Order matters here. mediaData is stored before playback starts so the prepared handler
        /// finds it. The screens are prepared before GetScreenTextureID, whose ID the 4K path
        /// renders into; the 8K path does not use it.
        /// </summary>
        public void SetMediaData(PlayerMediaData mediaData)
        {
            
            Log.Info("[" + nameof(GalvorioVRPlayer) + "]" + "[setMediaData]" , mediaData.ToString());
            playerSubtitle.ResetSubtitle();
            this.mediaData = mediaData;

            screenManager.ShowLoading(true);
            screenManager.PrepareScreens(mediaData);
            var screenTextureID = screenManager.GetScreenTextureID();

            if (mediaData.is8kfov)
            {
                decoder.Play8KMovie(mediaData);
            }
            else
            {
                decoder.Play4KMovie(screenTextureID, mediaData);
            }
        }

        /// <summary>
        /// get当前播放器设定的播放参数类
        /// </summary>
        /// <returns></returns>
        public PlayerMediaData GetMediaData()
        {
            return mediaData;
        }



        private void Awake()
        {
            // PlayerInit is added before the log level and the log path are set.
            gameObject.AddComponent(typeof(PlayerInit));
            Debug.Log("BRIDATROPlayer awake");
            Log.LogLevel = LogLevel;
            // Resolves the log folder through the Android activity before any playback, then
            // passes it to the core together with the log level set just above.
            Decoder.SetLogFilePath(ActivityHelper.GetFilesDir(LogFilePath));
            screenManager = gameObject.GetComponent<ScreenManager>();
            // A missing component is only logged; Awake continues with that field left null.
            if (screenManager == null)
            {
                Log.Error("[" + nameof(GalvorioVRPlayer) + "]" + "[" + nameof(Awake) + "]screenManager is missing");
            }

            decoder = gameObject.GetComponent<Decoder>();
            if (decoder == null)
            {
                Log.Error("[" + nameof(GalvorioVRPlayer) + "]" + "[" + nameof(Awake) + "]decoder is missing");
            }
            playerSubtitle = gameObject.GetComponentInChildren<PlayerSubtitle>();
            if (playerSubtitle == null)
            {
                Log.Error("[" + nameof(GalvorioVRPlayer) + "]" + "[" + nameof(Awake) + "]playerSubtitle is missing");
            }
        }

        private void Start()
        {
            Log.Info("[" + nameof(GalvorioVRPlayer) + "]" + "[" + nameof(Start) + "]"+ ", API Version:" + GetPlayerAPIVersion() +",core Version:"+ GetPlayerCoreVersion());
        }

        private void Update()
        {
            // At most one queued action runs per frame; the core's threads enqueue while this
            // dequeues.
            if (ExecuteOnMainThread.TryDequeue(out Action action))
            {
                // With five actions queued, the fifth runs four frames after the first.
                action.Invoke();
            }
        }

        /// <summary>
        /// 获取当前进度
        /// </summary>
        /// <returns></returns>
        public long GetCurrentPosition()
        {
            return decoder.GetCurrentPosition();
        }

        /// <summary>
        /// 获取视频总时长
        /// </summary>
        /// <returns></returns>
        public long GetDuration()
        {
            return decoder.GetDuration();
        }

        /// <summary>
        /// 判断是否正播放
        /// </summary>
        /// <returns></returns>
        public bool IsPlaying()
        {
            return decoder.IsPlaying();
        }

        /// <summary>
        /// 暂停
        /// </summary>
        public void Pause()
        {
            decoder.Pause();
        }
        
        /// <summary>
        /// 释放
        /// </summary>
        public void Release()
        {
            // Stops the decoder first, then closes the screens. Nulling mediaData makes a late
            // prepared event return early, and clearing the queue drops actions that have not yet
            // run.
            decoder.Release();
            screenManager.CloseAllScreens();
            mediaData = null;
            playerSubtitle.ResetSubtitle();
            ExecuteOnMainThread.Clear();
        }

        /// <summary>
        /// 唤醒
        /// </summary>
        public void Resume()
        {
            // Resume and Play both forward to Decoder.Play, and Suspend and Pause both forward to
            // Decoder.Pause.
            decoder.Play();
        }

        /// <summary>
        /// 挂起
        /// </summary>
        public void Suspend()
        {
            decoder.Pause();
        }



        /// <summary>
        /// 拖动
        /// </summary>
        /// <param name="position"></param>
        public void SeekTo(long position)
        {
            decoder.SeekTo(position);
        }

        /// <summary>
        /// 播放
        /// </summary>
        public void Play()
        {
            decoder.Play();
        }

        /// <summary>
        /// 显示缓冲
        /// </summary>
        /// <param name="callback"></param>
        public void SetOnBufferingUpdateListener(OnBufferingUpdateCallback callback)
        {
            onBufferingUpdateCallback = callback;
        }

        public void SetOnCompletionListener(OnCompletionCallback callback)
        {
            onCompletionCallback = callback;
        }

        public void SetOnErrorListener(OnErrorCallback callback)
        {
            onErrorCallback = callback;
        }

        public void SetOnInfoListener(OnInfoCallback callback)
        {
            onInfoCallback = callback;
        }

        /// <summary>
        /// 显示字幕
        /// </summary>
        /// <param name="callback"></param>
        public void SetOnSubtitleListener(OnSubtitleCallback callback)
        {
            onSubtitleCallback = callback;
        }

        /// <summary>
        /// 设置播放器角度变化
        /// </summary>
        public void SetPlayerOrientationCallback(OrientationCallback callback)
        {
            // The callback is stored statically on PlayerBase, so it applies to both players.
            decoder.SetPlayerOrientationCallback(callback);
        }

        /// <summary>
        /// 获取设备ID
        /// </summary>
        /// <returns>设备ID</returns>
        public string GetDevUid()
        {
            return decoder.GetDevUid();
        }

        /// <summary>
        /// 获取当前播放器API版本号
        /// </summary>
        /// <returns></returns>
        public string GetPlayerAPIVersion()
        {
            // Comes from APIInfo rather than from the core, unlike GetPlayerCoreVersion.
            return APIInfo.API_VER;
        }

        /// <summary>
        /// 获取当前使用播放器内核版本号
        /// </summary>
        /// <returns></returns>
        public string GetPlayerCoreVersion()
        {
            return decoder.GetPlayerCoreVersion();
        }

        /// <summary>
        /// 获取当前媒体正在播放的码率
        /// </summary>
        /// <returns></returns>
        public string GetCurrentMediaBitrate()
        {
            return decoder.GetCurrentMediaBitrate();
        }

        /// <summary>
        /// 获取当前媒体播放画面的长宽
        /// </summary>
        /// <returns></returns>
        public string GetCurrentMediaRatio()
        {
            return decoder.GetCurrentMediaRatio();
        }

        /// <summary>
        /// 获取当前媒体下载视频数据流的大小
        /// </summary>
        /// <returns></returns>
        public long GetCurrentMediaDownloadSize()
        {
            return decoder.GetCurrentMediaDownloadSize();
        }


        /// <summary>
        /// 获取当前媒体正在播放的帧率
        /// </summary>
        /// <returns></returns>
        public int GetCurrentMediaFPS()
        {
            return decoder.GetCurrentMediaFPS();
        }

        public void SetShowSubtitle(bool ifShow)
        {
            // Takes effect for subtitles reported after the change; ones already queued are still
            // shown.
            IsShowSubtitle = ifShow;
        }

        public void SetCinemaScreenTransform(Vector3 vector3)
        {
            // Forwards to the screen storage held by ScreenManager.
            screenManager.screenStorage.SetCinemaScreenTransform(vector3);
        }

        /// <summary>
        /// 切换3D to 2D
        /// </summary>
        /// <param name="showTo2D"></param>
        public void Show3Dto2D(bool showTo2D)
        {
            screenManager.Show3Dto2D(showTo2D);
        }

        private void OnApplicationFocus(bool hasFocus)
        {
            Log.Info("hasFocus:" + hasFocus.ToString());
            // Runs each time the app regains focus. Both storage permissions are passed, but
            // CheckPermission decides from the first one only.
            if (hasFocus)
            {
                AndroidJavaObject manifestPermission = new AndroidJavaClass("android.Manifest$permission");
                string readStorage = manifestPermission.GetStatic<string>("READ_EXTERNAL_STORAGE");
                string writeStorage = manifestPermission.GetStatic<string>("WRITE_EXTERNAL_STORAGE");
                // The Java class handle is disposed once the two permission names are read.
                manifestPermission.Dispose();
            
                
                ActivityHelper.CheckPermission(new string[] { readStorage, writeStorage });
            }
        }
    }
}
