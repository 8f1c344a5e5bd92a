/*
 * Holds references to every screen object and activates the pair that matches a media type.
 * PrepareScreens first turns off every screen in ScreenList, then releases any loaded
 * RenderTexture. It activates the screens for the type and returns them in a two-slot array, with
 * screen A first. For cinema types it reloads the RenderTexture and sets it as the emission map on
 * the returned screens. ScreenList is built in Start, so Start must run before CloseAllScreens or
 * PrepareScreens.
 */
using UnityEngine;

namespace VRPlayerSDK
{
    public class ScreenStorage : MonoBehaviour
    {
        /// <summary>
        /// 巨幕影院，承载动态光照处理（目前仅在示例APP中使用了该功能）
        /// </summary>
        [Header("巨幕影院2D屏幕")]
        public GameObject CinemaScreen;
        public GameObject Screen2D;

        /// <summary>
        /// 巨幕影院3D左右屏幕
        /// </summary>
        public GameObject Screen3DLeft;
        public GameObject Screen3DRight;

        /// <summary>
        /// 巨幕影院3D上下屏幕
        /// </summary>
        public GameObject Screen3DTop;
        public GameObject Screen3DDown;

        /// <summary>
        /// 360（FOV）模式下屏幕
        /// </summary>
        public GameObject Screen360;

        /// <summary>
        /// 360（FOV）模式下3D左右屏幕
        /// </summary>
        public GameObject Screen360Left;
        public GameObject Screen360Right;

        /// <summary>
        /// 360（FOV）模式下3D上下屏幕
        /// </summary>
        public GameObject Screen360Top;
        public GameObject Screen360Down;

        /// <summary>
        /// 180（FOV）模式下屏幕
        /// </summary>
        public GameObject Screen180;

        /// <summary>
        /// 180（FOV）模式下3D左右屏幕
        /// </summary>
        public GameObject Screen180Left;
        public GameObject Screen180Right;

        /// <summary>
        /// 180（FOV）模式下3D上下屏幕
        /// </summary>
        public GameObject Screen180Top;
        public GameObject Screen180Down;

        /// <summary>
        /// 8k基本模型
        /// </summary>
        public GameObject Sphere;

        /// <summary>
        /// 8koff模型
        /// </summary>
        public GameObject Fov;

        /// <summary>
        /// 所有屏幕的列表
        /// </summary>
        private GameObject[] ScreenList;

        /// <summary>
        /// 巨幕影院中渲染的材质
        /// </summary>
        public RenderTexture ScreenRenderTexture = null;

        /// <summary>
        /// 关闭所有的屏幕
        /// </summary>
        public void CloseAllScreens()
        {
            // ScreenList leaves out CinemaScreen and this root object, so those stay active while
            // every listed screen is turned off.
            for (int i = 0; i < ScreenList.Length; i++)
            {
                ScreenList[i].SetActive(false);
            }
        }


        /// <summary>
        /// 更新8k视频需要的fovIdx2tile数据，用于刷新显示当前视野
        /// </summary>
        /// <param name="fovIdx2tile">视野数据</param>
        public void Update8KFOVScreen(byte[] fovIdx2tile)
        {
            // If the FOV object has no FovModel, the data is dropped without a log.
            FovModel fovModel = Fov.GetComponent<FovModel>();
            if (fovModel != null)
            {
                fovModel.UpdateFov(fovIdx2tile);
            }
        }

        /// <summary>
        /// 准备展示屏幕
        /// </summary>
        /// <param name="mediaData">视频参数</param>
        /// <returns>
        /// 返回两个GameObject得数组
        /// gameObjects[0]屏幕obj
        /// gameObjects[1]屏幕obj(非必填)
        /// </returns>
        public GameObject[] PrepareScreens(PlayerMediaData mediaData)
        {
            // Turning everything off first leaves only the screens chosen below active.
            CloseAllScreens();
            //移除巨幕影院中屏幕的画面
            Detach4KScreenTexture();

            // Slot 0 becomes ScreenManager's screen A and slot 1 its screen B.
            GameObject[] gameObjects = new GameObject[2];
            switch (mediaData.type)
            {
                // Example: PlayerType3D_LR activates both cinema eye screens, with the left eye in
                // slot 0 and the right eye in slot 1.
                case PlayerType.PlayerType2D:
                    Screen2D.SetActive(true);
                    gameObjects[0] = Screen2D;
                    gameObjects[1] = null;
                    break;
                case PlayerType.PlayerType3D_LR:

                    Screen3DLeft.SetActive(true);
                    Screen3DRight.SetActive(true);
                    gameObjects[0] = Screen3DLeft;
                    gameObjects[1] = Screen3DRight;
                    break;
                case PlayerType.PlayerType3D_UD:
                    Screen3DTop.SetActive(true);
                    Screen3DDown.SetActive(true);
                    gameObjects[0] = Screen3DTop;
                    gameObjects[1] = Screen3DDown;
                    break;
                case PlayerType.PlayerType2D_360:
                    Screen360.SetActive(true);
                    gameObjects[0] = Screen360;
                    gameObjects[1] = null;
                    break;
                case PlayerType.PlayerType3D_LR_360:
                    Screen360Left.SetActive(true);
                    Screen360Right.SetActive(true);
                    gameObjects[0] = Screen360Left;
                    gameObjects[1] = Screen360Right;
                    break;
                case PlayerType.PlayerType3D_UD_360:
                    Screen360Top.SetActive(true);
                    Screen360Down.SetActive(true);
                    gameObjects[0] = Screen360Top;
                    gameObjects[1] = Screen360Down;
                    break;
                case PlayerType.PlayerType2D_180:
                    Screen180.SetActive(true);
                    gameObjects[0] = Screen180;
                    gameObjects[1] = null;
                    break;
                case PlayerType.PlayerType3D_LR_180:
                    Screen180Left.SetActive(true);
                    Screen180Right.SetActive(true);
                    gameObjects[0] = Screen180Left;
                    gameObjects[1] = Screen180Right;
                    break;
                case PlayerType.PlayerType3D_UD_180:
                    Screen180Top.SetActive(true);
                    Screen180Down.SetActive(true);
                    gameObjects[0] = Screen180Top;
                    gameObjects[1] = Screen180Down;
                    break;
                // For 8K both models are active, and the FOV model fills slot 1, so
                // ScreenManager's screen B is the FOV model's renderer.
                case PlayerType.PlayerType8K:
                    Sphere.SetActive(true);
                    Fov.SetActive(true);
                    gameObjects[0] = Sphere;
                    gameObjects[1] = Fov;
                    break;
                // Invalid and any other unlisted type activate nothing and return two nulls.
                default:
                    gameObjects[0] = null;
                    gameObjects[1] = null;
                    break;
            }
            //处理巨幕影院中2D，3D渲染 点播{0} 直播{1}
            switch (mediaData.type)
            {
                // Invalid still loads the RenderTexture even though both slots are null.
                // GetScreenTextureID can therefore still return its pointer.
                case PlayerType.Invalid:
                case PlayerType.PlayerType2D:
                case PlayerType.PlayerType3D_LR:
                case PlayerType.PlayerType3D_UD:
                    Attach4KScreenTexture();
                    if (gameObjects[0] != null)
                    {
                        Renderer renderer = gameObjects[0].transform.GetComponent<MeshRenderer>();
                        // Both eye screens receive the same RenderTexture as their emission map.
                        renderer.material.SetTexture("_EmissionMap", ScreenRenderTexture);
                    }
                    if (gameObjects[1] != null)
                    {
                        Renderer renderer = gameObjects[1].transform.GetComponent<MeshRenderer>();
                        renderer.material.SetTexture("_EmissionMap", ScreenRenderTexture);
                    }
                    break;
                default:
                    break;
            }
            return gameObjects;
        }

        private void Attach4KScreenTexture()
        {
            // The texture is loaded only when none is held. PrepareScreens releases it first, so
            // each cinema preparation loads it again and calls Create to allocate it.
            if (ScreenRenderTexture == null)
            {
                //按照巨幕影院中设置的分辨率生成
                //3840 2160 
                ScreenRenderTexture = Resources.Load<RenderTexture>("GalvorioVRPlayer/VideoRenderTexture");
                ScreenRenderTexture.Create();
            }
        }

        /// <summary>
        /// 初始化本脚本后，可以调用这个方法来调整全景影院屏幕的位置（点播和 3dof-pano 直播生效）（非必穿）
        /// </summary>
        /// <param name="vector3"></param>
        public void SetCinemaScreenTransform(Vector3 vector3)
        {
            Log.Info("SetCinemaScreenTransform");
            // Position is set relative to the cinema screen's parent.
            CinemaScreen.transform.localPosition = vector3;
        }

        private void Detach4KScreenTexture()
        {
            if (ScreenRenderTexture != null)
            {
                // UnloadAsset is followed by clearing the field, so the next attach loads the
                // asset again.
                Resources.UnloadAsset(ScreenRenderTexture);
                ScreenRenderTexture = null;
            }
        }

        private void Awake()
        {
        }

        // Use this for initialization
        public void Start()
        {
            // Holds 17 screens, without CinemaScreen. PlayerInit calls this directly, and Unity
            // calls it again later, and both calls build the same list.
            ScreenList = new GameObject[] { Screen2D, Screen3DLeft, Screen3DRight, Screen3DTop, Screen3DDown, Screen360, Screen360Left, Screen360Right, Screen360Top, Screen360Down, Screen180, Screen180Left, Screen180Right, Screen180Top, Screen180Down, Sphere, Fov };
        }


        // Update is called once per frame
        void Update()
        {

        }
    }
}
