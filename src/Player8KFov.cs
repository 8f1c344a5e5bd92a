/*
 * Drives two-layer 8K playback: a full sphere surface plus a field-of-view tile surface, each
 * backed by its own native plugin and exposed as a 3840x1920 external Unity texture.
 * init8KUnityMediaSurface must run first to create the core player and initialize both plugins.
 * StartPlayer binds both surfaces and starts reportOrientation, a background loop that feeds head
 * orientation to the player and records whether it is playing. updateFov, called per frame, uses
 * that flag and the two layers' timestamps to decide whether the tile layer can be used, and
 * GetFovArray returns the matching tile array.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using UnityEngine;

namespace VRPlayerSDK
{
    public class Player8KFov : PlayerBase
    {
        /// <summary>
        /// Render mode per frame: RM_EMPTY when not playing, RM_SPHERE when only the sphere layer
        /// is usable, and RM_FOV when the tile layer's timestamp lines up with the sphere's.
        /// </summary>
        private enum RenderModelEnum
        {
            RM_EMPTY,
            RM_SPHERE,
            RM_FOV,
        };

        [DllImport("GalvorioCloudPlayer")]
        private static extern void Dssr_Native_Sphere_Plugin_Init();

        [DllImport("GalvorioCloudPlayer")]
        private static extern void Dssr_Native_Sphere_Plugin_SetTextureId(int surfaceTexId);

        [DllImport("GalvorioCloudPlayer")]
        private static extern void Dssr_Native_Sphere_Plugin_SetEventBase(int eventBase);

        [DllImport("GalvorioCloudPlayer")]
        private static extern void Dssr_Native_Sphere_Plugin_SetTextureParms(int width, int height);

        [DllImport("GalvorioCloudPlayer")]
        private static extern System.IntPtr Dssr_Native_Sphere_Plugin_GetObject();

        [DllImport("GalvorioCloudPlayer")]
        private static extern System.IntPtr Dssr_Native_Sphere_Plugin_GetNativeTexture();

        [DllImport("GalvorioCloudPlayer")]
        private static extern System.IntPtr Dssr_Native_Sphere_Plugin_GetNativeExtTextureId();

        [DllImport("GalvorioCloudPlayer")]
        private static extern void Dssr_Native_Fov_Plugin_Init();

        [DllImport("GalvorioCloudPlayer")]
        private static extern void Dssr_Native_Fov_Plugin_SetTextureId(int surfaceTexId);

        [DllImport("GalvorioCloudPlayer")]
        private static extern void Dssr_Native_Fov_Plugin_SetEventBase(int eventBase);

        [DllImport("GalvorioCloudPlayer")]
        private static extern void Dssr_Native_Fov_Plugin_SetTextureParms(int width, int height);

        [DllImport("GalvorioCloudPlayer")]
        private static extern System.IntPtr Dssr_Native_Fov_Plugin_GetObject();

        [DllImport("GalvorioCloudPlayer")]
        private static extern System.Int64 Dssr_Native_Fov_Plugin_GetTimeStamp();

        [DllImport("GalvorioCloudPlayer")]
        private static extern System.IntPtr Dssr_Native_Fov_Plugin_GetNativeTexture();

        [DllImport("GalvorioCloudPlayer")]
        private static extern System.IntPtr Dssr_Native_Fov_Plugin_GetNativeExtTextureId();

        [DllImport("GalvorioCloudPlayer")]
        private static extern System.Int64 Dssr_Native_Sphere_Plugin_GetTimeStamp();

        [DllImport("GalvorioCloudPlayer")]
        private static extern System.IntPtr Dssr_Native_Fov_Plugin_EventCallback();

        [DllImport("GalvorioCloudPlayer")]
        private static extern System.IntPtr Dssr_Native_Sphere_Plugin_EventCallback();

        private Texture2D fovTexture;
        private Texture2D SphereTexture;

        public Texture2D GetFovTexture()
        {
            return fovTexture;
        }

        public Texture2D GetSphereTexture()
        {
            return SphereTexture;
        }

        /// <summary>
        /// Set by the reportOrientation loop on each poll; updateFov reads it to pick the render
        /// mode.
        /// </summary>
        private bool isPlaying;

        private RenderModelEnum currRME, prevRME;
        /// <summary>
        /// Holds either the array from GetVrFovArray or the DefaultFovArray instance itself, not a
        /// copy. Writing into an array returned by GetFovArray could therefore change the default
        /// used on later frames.
        /// </summary>
        private byte[] fovArray;

        public byte[] GetFovArray()
		{
            return fovArray;
        }

        public void init8KUnityMediaSurface(PlayerMediaData mediaData)
        {
            Initialize();

            // Both modes start empty and the flag starts false, so updateFov reports no tiles
            // until the loop has seen the player playing.
            currRME = RenderModelEnum.RM_EMPTY;
            prevRME = RenderModelEnum.RM_EMPTY;
            isPlaying = false;
            this.mediaData = mediaData;
            fovArray = DefaultFovArray;
            Dssr_Native_Fov_Plugin_Init();
            Dssr_Native_Sphere_Plugin_Init();
            // The sphere and FOV Initialize events are queued for the render thread with ids 32
            // and 64, because Initialize is 0.
            IssueSpherePluginEvent(MediaSurfaceEventType.Initialize);
            IssueFovPluginEvent(MediaSurfaceEventType.Initialize);
        }

        /// <summary>
        /// A 26-byte tile array (8 header bytes, then the 18 tile slots); all zeros is the value used
        /// whenever tiles are not shown.
        /// </summary>
        private byte[] DefaultFovArray = new byte[26];


        public override int StartPlayer()
        {
            if (mediaPlayer == null)
            {
                // -1 means init8KUnityMediaSurface was not called, or StopPlayer has already
                // released the player.
                return -1;
            }

            mediaPlayer.SetLive(mediaData.isLive);
            mediaPlayer.SetBookmark(System.Convert.ToInt64(mediaData.bookmark) * 1000L);

            string[] drmParam = mediaData.getDrmParam();
            if (drmParam != null)
            {
                mediaPlayer.SetDrmType(1, drmParam);
            }

            System.IntPtr surface = Dssr_Native_Sphere_Plugin_GetObject();
            mediaPlayer.SetSphereSurface(surface);
            mediaPlayer.SetDataSource(mediaData.playURL);

            // Started after the data source is set. The loop ends by itself once Release sets the
            // state to REALSE, or at once if no callback was registered through
            // SetPlayerOrientationCallback.
            ThreadHandle.RunAsync(reportOrientation);

            System.IntPtr surfaceFov = Dssr_Native_Fov_Plugin_GetObject();
            mediaPlayer.SetTileSurface(surfaceFov);
            
            System.IntPtr nativeTextureFov = Dssr_Native_Fov_Plugin_GetNativeExtTextureId();
            System.IntPtr nativeTextureSphere = Dssr_Native_Sphere_Plugin_GetNativeExtTextureId();
            // Both external textures wrap native ids at a fixed 3840x1920 RGBA32 size and are
            // destroyed in StopPlayer.
            fovTexture = Texture2D.CreateExternalTexture(3840, 1920, TextureFormat.RGBA32, false, false, nativeTextureFov);
            SphereTexture = Texture2D.CreateExternalTexture(3840, 1920, TextureFormat.RGBA32, false, false, nativeTextureSphere);

            return 0;
        }

        public override void StopPlayer()
        {
            if (mediaPlayer != null)
            {
                // Release sets the state to REALSE under the lock, which is also what ends the
                // reportOrientation loop.
                Release();
                UnityEngine.Object.Destroy(fovTexture);
                UnityEngine.Object.Destroy(SphereTexture);
                fovTexture = null;
                SphereTexture = null;

                IssueSpherePluginEvent(MediaSurfaceEventType.Shutdown);
                IssueFovPluginEvent(MediaSurfaceEventType.Shutdown);
            }
        }

        public void reportOrientation(object state)
        {
            // 10 ms between polls while orientation is being sent, 100 ms while idle; the value
            // chosen in one pass sets the sleep that follows it.
            int sleepTime = 100;
            int frameCount = 0;

            while (true)
            {
                // The lock is shared with Initialize and Release, so the player cannot be released
                // between the state check and the calls that use it.
                lock (locker)
                {
                    if (playerState == PlayerState.REALSE || GetEulerAnglesCallback == null)
                    {
                        Debug.Log($"playerState {playerState}GetEulerAnglesCallback {GetEulerAnglesCallback}");
                        break;
                    }
                    Vector3 vec3 = GetEulerAnglesCallback();
                    // The Java-backed player calls below run on this worker thread, so it is
                    // attached to the Java VM here and detached before sleeping.
                    AndroidJNI.AttachCurrentThread();
                    isPlaying = mediaPlayer.IsPlaying();

                    // Keeps sending for one more idle iteration after a pause, then stops the
                    // orientation updates and polls every 100 ms.
                    if (isPlaying || frameCount < 1)
                    {
                        if (isPlaying)
                        {
                            frameCount = 0;
                        }
                        else
                        {
                            frameCount++;
                        }

                        // Pitch above 270 is folded to a negative value (350 becomes -10), so
                        // small tilts up and down sit near 0 before being negated below.
                        if (vec3.x > 270)
                        {
                            vec3.x -= 360;
                        }

                        // Yaw is turned by half a circle and stays within 0..360: 30 becomes 210,
                        // and 200 becomes 20.
                        if (vec3.y >= 180)
                        {
                            vec3.y -= 180;
                        }
                        else
                        {
                            vec3.y += 180;
                        }
                        // Yaw goes first, then negated pitch; with x 350 and y 30 the player
                        // receives (210, 10).
                        mediaPlayer.SetOrientation(vec3.y, -vec3.x);
                        sleepTime = 10;
                    }
                    else
                    {
                        sleepTime = 100;
                    }
                    AndroidJNI.DetachCurrentThread();
                }
                Thread.Sleep(sleepTime);
            }
        }

        public void updateFov()
        {
            // Does nothing once the player has been released or was never created.
            if (mediaPlayer == null)
            {
                return;
            }
            if (!isPlaying)
            {
              // Not playing: no plugin events are queued this frame, and the tile array falls back
              // to zeros.
              currRME = RenderModelEnum.RM_EMPTY;
              ResetFovIndex2Tile();     
            }
            else
            {
              currRME = RenderModelEnum.RM_SPHERE;
              // The FOV event is queued before the tile timestamp is read. Every playing path
              // below also queues the sphere event.
              IssueFovPluginEvent(MediaSurfaceEventType.Update);
              long tileTimeStamp = Dssr_Native_Fov_Plugin_GetTimeStamp();
              
              // A zero tile timestamp is treated as no usable tile frame: only the sphere event is
              // queued, the mode stays RM_SPHERE and the array is reset.
              if (tileTimeStamp == 0)
              {
                Debug.Log($"[8KFOV]IssueSpherePluginEvent->tileTimeStamp：{tileTimeStamp}|EventType:{MediaSurfaceEventType.Update}");
                IssueSpherePluginEvent(MediaSurfaceEventType.Update);
                ResetFovIndex2Tile();
                return;
              }
          
              // The tile array is fetched for the tile frame's own timestamp before the check
              // below, which may still discard it.
              fovArray = mediaPlayer.GetVrFovArray(tileTimeStamp);
              long baseTimeStamp = Dssr_Native_Sphere_Plugin_GetTimeStamp();
              // Integer division by 1,000,000 comes before the comparison with 100. For example,
              // base 250,000,000 and tile 100,000,000 give 150, so the tiles are dropped; a gap of
              // 99,999,999 gives 99 and passes.
              long timeStampDiff = (baseTimeStamp - tileTimeStamp) / 1000000;
              if (Mathf.Abs(timeStampDiff) > 100f)
              {
                Debug.Log($"[updateFov] baseTimeStamp:{baseTimeStamp}tileTimeStamp:{tileTimeStamp}");
                Debug.Log($"[8KFOV]IssueSpherePluginEvent->timeStampDiff：{timeStampDiff}|EventType:{MediaSurfaceEventType.Update}");
                IssueSpherePluginEvent(MediaSurfaceEventType.Update);
                ResetFovIndex2Tile();
                return;
              }
          
              // Only this path reaches RM_FOV and keeps the fetched tile array.
              currRME = RenderModelEnum.RM_FOV;
              IssueSpherePluginEvent(MediaSurfaceEventType.Update);
            }
        }

        /// <summary>
        /// Restores the zeroed array and records the current mode in prevRME, which is written only
        /// here and in init.
        /// </summary>
        private void ResetFovIndex2Tile()
        {
          fovArray = DefaultFovArray;
          prevRME = currRME;
        }

        public void IssueSpherePluginEvent(MediaSurfaceEventType type)
        {
            // Sphere ids start at 32 (Update gives 34) and FOV ids start at 64 (Update gives 66),
            // which keeps the two plugins' id ranges apart.
            GL.IssuePluginEvent(Dssr_Native_Sphere_Plugin_EventCallback(), EVENT_SPHERE + (int)type);
        }

        public void IssueFovPluginEvent(MediaSurfaceEventType type)
        {
            GL.IssuePluginEvent(Dssr_Native_Fov_Plugin_EventCallback(), EVENT_8KFOV + (int)type);
        }
    }
}
