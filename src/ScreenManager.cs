/*
 * Tracks the one or two screens that are active for the current media and pushes video frames into
 * their materials. PrepareScreens stores the media data, has ScreenStorage activate the matching
 * screens and caches their MeshRenderers as screen A and screen B. UpdateScreenTexture and
 * GetScreenTextureID then work from those cached renderers, or from the storage's RenderTexture
 * for cinema types. Until PrepareScreens has run, or after CloseAllScreens, they do nothing or
 * return 0. The force-2D flag is kept across media changes and reapplied on each prepare.
 */
using UnityEngine;

namespace VRPlayerSDK {
    public class ScreenManager : MonoBehaviour
    {
        /// <summary>
        /// 缓冲界面实例
        /// </summary>
        public Loading loading;

        /// <summary>
        /// 屏幕仓库管理实例
        /// </summary>
        [Header("屏幕仓库管理")]
        public ScreenStorage screenStorage;

        /// <summary>
        /// 当前播放资源的材质A
        /// </summary>
        private GameObject ScreenA = null;

        /// <summary>
        /// 当前播放资源的材质B
        /// </summary>
        private GameObject ScreenB = null;

        /// <summary>
        /// 当前播放资源的材质Renderer A
        /// </summary>
        private Renderer ScreenARenderer = null;

        /// <summary>
        /// 当前播放资源的材质Renderer B
        /// </summary>
        private Renderer ScreenBRenderer = null;

        /// <summary>
        /// 仅2D显示,支持2D,3D_LR,3D_UD显示2D
        /// </summary>
        private bool force2D = false;
        /// <summary>
        /// 当前正在播放的片源信息
        /// </summary>
        private PlayerMediaData mediaData = null;

        /// <summary>
        /// 强制显示2D(仅左眼or上眼)
        /// </summary>
        /// <param name="ifShow2D">true:显示 false:不显示</param>
        public void Show3Dto2D(bool ifShow2D)
        {
            Log.Info("[ScreenManager][Show3Dto2D]" + ifShow2D);
            // The flag is stored even when no media is loaded, so the next PrepareScreens applies
            // it.
            this.force2D = ifShow2D;
            // Does nothing when mediaData is null; PrepareScreens applies the stored value to the
            // next media.
            ForceScreenBto2D(force2D);
        }

        /// <summary>
        /// 强制右屏幕以2D播放
        /// </summary>
        /// <param name="ifForce">true:强制显示2D</param>
        private void ForceScreenBto2D(bool ifForce)
        {
            if (mediaData == null)
            {
                return;
            }

            Log.Info("[ScreenManager][ForceScreenBto2D]" + ifForce + mediaData.type);
            // Only the 360 and 180 stereo types remap screen B. Cinema 3D types, mono types and 8K
            // are left unchanged.
            switch (mediaData.type)
            {
                case PlayerType.PlayerType3D_LR_360:
                case PlayerType.PlayerType3D_LR_180:
                    if (ifForce)
                    {//以左眼图片进行UV重映射
                        // Reading .material gives this renderer its own material instance, so the
                        // offset change does not affect other objects. An offset of 0 makes screen
                        // B sample from the same origin as screen A, so both eyes see the left
                        // image.
                        ScreenBRenderer.material.SetTextureOffset("_MainTex", new Vector2(0f, 0f));
                    }
                    else
                    {//恢复右眼图片进行UV重映射
                        // A horizontal offset of 0.5 moves screen B back to the right half of the
                        // frame.
                        ScreenBRenderer.material.SetTextureOffset("_MainTex", new Vector2(0.5f, 0f));
                    }
                    break;
                case PlayerType.PlayerType3D_UD_360:
                case PlayerType.PlayerType3D_UD_180:
                    if (ifForce)
                    {//以上眼图片进行UV重映射
                        ScreenBRenderer.material.SetTextureOffset("_MainTex", new Vector2(0f, 0f));
                    }
                    else
                    {//恢复下眼图片进行UV重映射
                        // For top-bottom sources the offset is vertical instead, 0.5 on the y
                        // axis.
                        ScreenBRenderer.material.SetTextureOffset("_MainTex", new Vector2(0f, 0.5f));
                    }
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// 展示loading
        /// </summary>
        /// <param name="ifShow"></param>
        public void ShowLoading(bool ifShow)
        {
            Log.Info("[ScreenManager][ShowLoading]" + ifShow);
            // With no Loading assigned, the call only logs the request.
            if (loading == null)
            {
                return;
            }
            if (ifShow)
            {
                loading.Show();
            }
            else
            {
                loading.Hide();
            }
        }

        /// <summary>
        /// Returns 0 when no media is prepared or no texture is found. Cinema types, including
        /// Invalid, read the storage's RenderTexture. All other types read the main texture of
        /// screen A's material.
        /// </summary>
        public int GetScreenTextureID()
        {
            if (mediaData == null)
            {
                return 0;
            }
            int textureID = 0;
            switch (mediaData.type)
            {
                case PlayerType.Invalid:
                case PlayerType.PlayerType2D:
                case PlayerType.PlayerType3D_LR:
                case PlayerType.PlayerType3D_UD:
                    //从全景影院获取texture
                    if (screenStorage.ScreenRenderTexture != null)
                    {
                        textureID = (int)screenStorage.ScreenRenderTexture.GetNativeTexturePtr();
                        Log.Info("[ScreenManager][GetScreenTextureID] GetTexture from cinema,textureID=" + textureID);
                    }
                    else
                    {
                        Log.Error("[ScreenManager][GetScreenTextureID] can not find screenStorage.ScreenRenderTexture");
                    }
                    break;
                // The default branch also covers 8K, where screen A is the sphere model's
                // renderer.
                default:
                    //从材质球中获取
                    if (ScreenARenderer != null)
                    {
                        Material mat = ScreenARenderer.material;
                        if (mat.mainTexture != null)
                        {
                            textureID = (int)mat.mainTexture.GetNativeTexturePtr();
                            Log.Info("[ScreenManager][GetScreenTextureID] GetTexture from ScreenARenderer,textureID=" + textureID);
                        }
                        else
                        {
                            Log.Error("[ScreenManager][GetScreenTextureID] can not find screen mainTexture");
                        }
                    }
                    break;
            }
            Log.Info("[ScreenManager][GetScreenTextureID] textureId=" + textureID);
            return textureID;
        }

        /// <summary>
        /// 更新8k视频需要的fovIdx2tile数据，用于刷新显示当前视野
        /// </summary>
        /// <param name="fovIdx2tile">视野数据</param>
        public void Update8KFOVScreen(byte[] fovIdx2tile)
        {
            // Only forwards the data. ScreenStorage looks up the FovModel on each call.
            screenStorage.Update8KFOVScreen(fovIdx2tile);
        }

        /// <summary>
        /// The main textures are cleared before the renderer references are dropped, so the
        /// materials no longer hold the last frame. Clearing mediaData turns later ForceScreenBto2D
        /// calls into no-ops and makes GetScreenTextureID return 0.
        /// </summary>
        public void CloseAllScreens()
        {
            screenStorage.CloseAllScreens();
            ScreenA = null;
            ScreenB = null;
            if (ScreenARenderer != null)
            {
                ScreenARenderer.material.mainTexture = null;
            }
            if (ScreenBRenderer != null)
            {
                ScreenBRenderer.material.mainTexture = null;
                ScreenBRenderer = null;
            }
            ScreenARenderer = null;
            ScreenBRenderer = null;
            mediaData = null;
        }

        /// <summary>
        /// 根据片源参数来配置屏幕
        /// </summary>
        /// <param name="mediaData">片源参数</param>
        public void PrepareScreens(PlayerMediaData mediaData)
        {
            Log.Info("[ScreenManager][PrepareScreens]");
            // The media data is stored first, so the ForceScreenBto2D call at the end switches on
            // the new type.
            this.mediaData = mediaData;
            //获取屏幕摆放的GameObject 以及renderer
            GameObject[] gameObjects = screenStorage.PrepareScreens(mediaData);

            // The returned array always has two slots. Slot 1 is null for mono types, and both
            // slots are null for unhandled types, which leaves both renderers null.
            ScreenA = gameObjects[0];
            ScreenB = gameObjects[1];
            ScreenARenderer = null;
            ScreenBRenderer = null;

            if (ScreenA != null)
            {
                ScreenARenderer = ScreenA.transform.GetComponent<MeshRenderer>();

            }

            if (ScreenB != null)
            {
                ScreenBRenderer = ScreenB.transform.GetComponent<MeshRenderer>();
            }
            // Reapplies the stored force-2D choice to the newly selected screen B.
            ForceScreenBto2D(force2D);

        }

        /// <summary>
        /// 赋值屏幕显示内容
        /// </summary>
        /// <param name="textureA">视频帧A</param>
        /// <param name="textureB">视频帧B</param>
        public void UpdateScreenTexture(Texture2D textureA, Texture2D textureB)
        {
            Log.Info("[ScreenManager][UpdateScreenTexture]");
            // A null texture leaves that screen's previous frame in place.
            if (ScreenARenderer != null)
            {
                if (textureA != null)//渲染视频帧A
                {
                    Log.Info("[ScreenManager][UpdateScreenTexture] UpdateA");
                    ScreenARenderer.material.mainTexture = textureA;
                }
            }

            if (ScreenBRenderer != null)
            {
                if (textureB != null)//渲染视频帧B
                {
                    Log.Info("[ScreenManager][UpdateScreenTexture] UpdateB");
                    ScreenBRenderer.material.mainTexture = textureB;
                }
            }
        }

        void Start()
        {

        }

        void Update()
        {
        }
    }


}
