/*
 * Plays one video into a native media surface and exposes the frame as a Unity texture.
 * initUnityMediaSurface must run first: it creates the core player through PlayerBase.Initialize,
 * stores the media data and initializes the native surface. StartPlayer then configures the
 * player, binds the native surface object and, for OES media, wraps the native texture. Update
 * queues a render-thread event each frame while playing. StopPlayer releases the player, destroys
 * the texture and shuts the surface down.
 */
using System.Runtime.InteropServices;
using UnityEngine;

namespace VRPlayerSDK
{
    public class Player4K : PlayerBase
    {
        [DllImport("GalvorioCloudPlayer")]
        private static extern void Unity_Media_Surface_Init();

        [DllImport("GalvorioCloudPlayer")]
        private static extern void Unity_Media_Surface_SetTextureId(int surfaceTexId);

        [DllImport("GalvorioCloudPlayer")]
        private static extern void Unity_Media_Surface_SetEventBase(int eventBase);

        [DllImport("GalvorioCloudPlayer")]
        private static extern void Unity_Media_Surface_SetTextureParms(int width, int height);

        [DllImport("GalvorioCloudPlayer")]
        private static extern System.IntPtr Unity_Media_Spere_Surface_GetObject();

        [DllImport("GalvorioCloudPlayer")]
        private static extern System.IntPtr Unity_Media_Tile_Surface_GetObject();

        [DllImport("GalvorioCloudPlayer")]
        private static extern System.IntPtr Unity_Media_Spere_Surface_GetNativeTexture();

        [DllImport("GalvorioCloudPlayer")]
        private static extern System.IntPtr Unity_Media_Tile_Surface_GetNativeTexture();

        [DllImport("GalvorioCloudPlayer")]
        private static extern void Unity_Media_Sphere_Surface_Attach();

        [DllImport("GalvorioCloudPlayer")]
        private static extern void Unity_Media_Tile_Surface_Attach();

        [DllImport("GalvorioCloudPlayer")]
        private static extern void Unity_Media_Sphere_Surface_Detach();

        [DllImport("GalvorioCloudPlayer")]
        private static extern void Unity_Media_Tile_Surface_Detach();

        [DllImport("GalvorioCloudPlayer")]
        private static extern long Unity_Media_Tile_Get_TimeStamp();

        [DllImport("GalvorioCloudPlayer")]
        private static extern System.IntPtr Unity_Media_Surface_Plugin_EventCallback();

        /// <summary>
        /// Unity texture id handed to the native surface in StartPlayer when the media is not OES;
        /// StopPlayer resets the native side to 0.
        /// </summary>
        private int nativeTextureId;
        /// <summary>
        /// Only created for OES media in StartPlayer, so GetVideoTexture returns null otherwise and
        /// after StopPlayer.
        /// </summary>
        private Texture2D videoTexture;

        public Texture2D GetVideoTexture()
        {
            return videoTexture;
        }

        public void initUnityMediaSurface(int textureID, PlayerMediaData mediaData)
        {
            Initialize();

            this.mediaData = mediaData;
            Unity_Media_Surface_Init();
            this.nativeTextureId = textureID;
            // Queued through GL.IssuePluginEvent, so the native Initialize handler runs later on
            // the render thread, not during this call.
            IssuePluginEvent(MediaSurfaceEventType.Initialize);
        }

        public override int StartPlayer()
        {
            if (mediaPlayer == null)
            {
                // -1 means initUnityMediaSurface was not called, or StopPlayer has already
                // released the player.
                return -1;
            }

            mediaPlayer.SetLive(mediaData.isLive);
            // The bookmark is scaled by 1000 to the milliseconds that PlayerBase.SetBookmark also
            // passes; for example, a bookmark of 90 becomes 90000.
            mediaPlayer.SetBookmark(System.Convert.ToInt64(mediaData.bookmark) * 1000L);

            string[] drmParam = mediaData.getDrmParam();
            if (drmParam != null)
            {
                mediaPlayer.SetDrmType(1, drmParam);
            }

            // Non-OES media renders into the Unity texture id given at init. OES media instead
            // gets its texture from the native side after ReadyToPlay.
            if (!mediaData.IsOES())
            {
                Unity_Media_Surface_SetTextureId(this.nativeTextureId);
            }
            System.IntPtr surface = Unity_Media_Spere_Surface_GetObject();

            // The surface is sized to the same fixed 4096x2048 as the external texture created
            // below, and this happens before the surface is handed to the player.
            Unity_Media_Surface_SetTextureParms(4096, 2048);
            mediaPlayer.SetMySurface(surface);
            mediaPlayer.SetDataSource(mediaData.playURL);
            mediaPlayer.ReadyToPlay();

            if (mediaData.IsOES())
            {
                System.IntPtr nativeTexture = Unity_Media_Spere_Surface_GetNativeTexture();
                videoTexture = Texture2D.CreateExternalTexture(4096, 2048, TextureFormat.ARGB32, false, false, nativeTexture);
            }

            startPlay = true;
            return 0;
        }

        public override void Update()
        {
            if (mediaData == null) return;
            if(startPlay)
            {
                // Media types ordered before PlayerType8K get the plain Update event; PlayerType8K
                // and later types get UpdateFov.
                if(mediaData.type < PlayerType.PlayerType8K)
                {
                    IssuePluginEvent(MediaSurfaceEventType.Update);
                }
                else
                {
                    IssuePluginEvent(MediaSurfaceEventType.UpdateFov);
                }
            }
        }

        public override void StopPlayer()
        {
            if (mediaPlayer != null)
            {
                Release();
                // Clearing mediaData makes Update return early from now on, so no further events
                // are queued after Shutdown.
                mediaData = null;
                UnityEngine.Object.Destroy(videoTexture);
                videoTexture = null;
                IssuePluginEvent(MediaSurfaceEventType.Shutdown);
                Unity_Media_Surface_SetTextureId(0);
            }

            startPlay = false;
        }

        public void IssuePluginEvent(MediaSurfaceEventType eventType)
        {
            // The event id is the raw enum value with no offset (Update is 2), unlike the 32 and
            // 64 bases used by the 8K player.
            GL.IssuePluginEvent(Unity_Media_Surface_Plugin_EventCallback(), (int)eventType);
        }
    }
}
