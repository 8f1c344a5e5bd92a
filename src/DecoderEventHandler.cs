/*
 * Subscribes to the Decoder's playback events in Awake and relays them to the callbacks held on
 * GalvorioVRPlayer. Buffering, prepared and subtitle events are queued on
 * GalvorioVRPlayer.ExecuteOnMainThread and run from its Update. Info, completion and error events
 * are relayed on the thread that raised them. The prepared path binds the new textures to the
 * screens and, for 8K media, enables FOV updates.
 */
using System;
using UnityEngine;

namespace VRPlayerSDK
{
    /// <summary>
    /// Connects decoder events to the player's public callbacks and screens; it needs Decoder,
    /// GalvorioVRPlayer and ScreenManager on the same GameObject.
    /// </summary>
    public class DecoderEventHandler : MonoBehaviour
    {
        private Decoder decoder;
        private GalvorioVRPlayer galvorioVRPlayer;
        private ScreenManager screenManager;


        /// <summary>
        /// Subscribing in Awake puts the handlers in the Decoder before any Play*Movie call copies
        /// them into a player.
        /// </summary>
        private void Awake()
        {
            Log.Info("["+nameof(DecoderEventHandler)+"]"+ "[Start]");
            decoder = gameObject.GetComponent<Decoder>();
            galvorioVRPlayer = gameObject.GetComponent<GalvorioVRPlayer>();
            screenManager = gameObject.GetComponent<ScreenManager>();
            InitDecoderEventHandler();
        }
        
        private void InitDecoderEventHandler()
        {
            decoder.SetOnBufferingUpdateListener(OnCoreBufferingHandler);
            decoder.SetOnCompletionListener(OnCorePlayCompleteHandler);
            decoder.SetOnErrorListener(OnCoreErrorHandler);
            decoder.SetOnInfoListener(OnCoreInfoHandler);
            decoder.SetOnSubtitleListener(OnCoreSubtitleHandler);
            // The core reports prepared on its own thread; the handler binds textures, so it is
            // queued for the main thread like the buffering handler.
            decoder.SetPlayerPreparedListener(() => GalvorioVRPlayer.ExecuteOnMainThread.Enqueue(OnCorePreparedHandler));
        }

        private void OnCorePreparedHandler()
        {
            var playerMediaData = galvorioVRPlayer.GetMediaData();
            Log.Info("["+nameof(DecoderEventHandler)+"]" + "[" + nameof(OnCorePreparedHandler) + "]" + playerMediaData);
            // Returns without binding textures or calling back when no media is set, as after
            // Release.
            if(playerMediaData == null)return;
            Log.Info("["+nameof(DecoderEventHandler)+"]" + "[" + nameof(OnCorePreparedHandler) + "]" + playerMediaData.type);
            // The else-if relies on enum order: any type at or above PlayerType2D_360 shows the
            // one video texture in both slots. Types below it bind nothing but still get the
            // prepared callback.
            if (playerMediaData.type == PlayerType.PlayerType8K)
            {
                screenManager.UpdateScreenTexture(decoder.GetSphereTexture(),decoder.GetFOVTexture());
                decoder.SetBeginUpdateFov(true);
            }
            else if (playerMediaData.type >= PlayerType.PlayerType2D_360)
            {
                screenManager.UpdateScreenTexture(decoder.GetVideoTexture(),decoder.GetVideoTexture());
            }
            galvorioVRPlayer.onPreparedCallback?.Invoke();
        }
        
        private void OnCoreInfoHandler(int what, int extra = 0)
        {
            galvorioVRPlayer.onInfoCallback?.Invoke(what,extra);
        }

        private void OnCoreBufferingHandler(int percent)
        {
            GalvorioVRPlayer.ExecuteOnMainThread.Enqueue(() =>
            {
                Log.Info("["+nameof(DecoderEventHandler)+"]" + "[" + nameof(OnCoreBufferingHandler) + "]" + percent);
                // Reaching 100 percent hides the loading view and runs the prepared handler again,
                // so textures are rebound and onPreparedCallback can fire more than once per
                // media.
                if (percent >= 100)
                {
                    screenManager.ShowLoading(false);
                    OnCorePreparedHandler();
                }

                galvorioVRPlayer.onBufferingUpdateCallback?.Invoke(percent);
            });
        }

        private void OnCoreSubtitleHandler(int index, bool isshow, String subtitle)
        {
            // The flag is read on the reporting thread, so subtitles that arrive while it is false
            // are dropped, not queued.
            if (!galvorioVRPlayer.IsShowSubtitle)
            {
                return;
            }
            GalvorioVRPlayer.ExecuteOnMainThread.Enqueue(() =>
            {
                galvorioVRPlayer.playerSubtitle.SetSubtitle(index, isshow, subtitle);
                galvorioVRPlayer.onSubtitleCallback?.Invoke(index, isshow, subtitle);
                
            });
        }

        private void OnCorePlayCompleteHandler()
        {
            galvorioVRPlayer.onCompletionCallback?.Invoke();
        }

        private void OnCoreErrorHandler(int what)
        {
            // DynamicInvoke passes the int through reflection, with the same effect as a direct
            // call.
            galvorioVRPlayer.onErrorCallback?.DynamicInvoke(what);
        }

        private void Update()
        {
        }
    }
}
