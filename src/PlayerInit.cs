/*
 * Runs once, when the player object wakes, to build the player's runtime setup. It finds a fixed
 * child hierarchy of screen, loading and subtitle objects by path, adds the player components to
 * them and wires their fields together. InitScreens runs in dependency order: lighting on the
 * cinema screens, the sphere and FOV models with materials loaded from Resources, Loading,
 * ScreenStorage, PlayerSubtitle, then ScreenManager, which takes the Loading and ScreenStorage
 * instances, and Decoder, which takes the FovModel. Awake then adds DecoderEventHandler and
 * removes only this component, so everything it attached stays on the objects.
 */
using UnityEngine;

namespace VRPlayerSDK
{
    public class PlayerInit : MonoBehaviour
    {
        private void Awake()
        {
            // InitScreens must finish before DecoderEventHandler is added, so the screen, loading
            // and decoder components already exist when the handler's own lifecycle starts.
            Debug.Log("Player Init Awake");
            InitScreens();
            gameObject.AddComponent(typeof(DecoderEventHandler));
            // Destroy removes only this component, and Unity defers the removal until after the
            // current frame. All components added above stay attached.
            Destroy(this);//只用初始化一次

        }

        private void InitScreens()
        {
            // Every path is relative to this object's transform, so the prefab must keep these
            // exact child names and nesting. Each result is dereferenced at once through
            // .gameObject.
            GameObject Screens = transform.Find("screens").gameObject;
            //2Dcinema全景影院屏幕
            GameObject ScreenCinema = transform.Find("screens/CinemaScreen").gameObject;
            //2D屏幕
            GameObject Screen2D = transform.Find("screens/CinemaScreen/2D/screen").gameObject;
            //3D左右屏幕
            GameObject Screen3DLeft = transform.Find("screens/CinemaScreen/3D_LR/screen_L").gameObject;
            GameObject Screen3DRight = transform.Find("screens/CinemaScreen/3D_LR/screen_R").gameObject;
            //3D上下屏幕
            GameObject Screen3DTop = transform.Find("screens/CinemaScreen/3D_UD/screen_U").gameObject;
            GameObject Screen3DDown = transform.Find("screens/CinemaScreen/3D_UD/screen_D").gameObject;

            //VR屏幕
            //2D屏幕
            GameObject Screen360 = transform.Find("screens/2D_360/Sphere").gameObject;
            //3D左右屏幕
            GameObject Screen360Left = transform.Find("screens/3D_LR_360/Sphere_Left").gameObject;
            GameObject Screen360Right = transform.Find("screens/3D_LR_360/Sphere_Right").gameObject;
            //3D上下屏幕
            GameObject Screen360Top = transform.Find("screens/3D_UD_360/Sphere_Up").gameObject;
            GameObject Screen360Down = transform.Find("screens/3D_UD_360/Sphere_Down").gameObject;
            //VR180屏幕
            //2D屏幕
            GameObject Screen180 = transform.Find("screens/2D_180/Screen").gameObject;
            //3D左右屏幕
            GameObject Screen180Left = transform.Find("screens/3D_LR_180/Screen_Left").gameObject;
            GameObject Screen180Right = transform.Find("screens/3D_LR_180/Screen_Right").gameObject;
            //3D上下屏幕
            GameObject Screen180Top = transform.Find("screens/3D_UD_180/Screen_Up").gameObject;
            GameObject Screen180Down = transform.Find("screens/3D_UD_180/Screen_Down").gameObject;
            //8K屏幕
            GameObject Sphere = transform.Find("screens/8K_FOV/SphereModel").gameObject;
            GameObject Fov = transform.Find("screens/8K_FOV/FovModel").gameObject;

            // Holds 19 entries, including the screens root and the cinema root. It is used only
            // for the missing-screen check that follows.
            GameObject[] ScreenList = new GameObject[] { Screens,ScreenCinema,Screen2D, Screen3DLeft, Screen3DRight, Screen3DTop, Screen3DDown, Screen360, Screen360Left, Screen360Right, Screen360Top, Screen360Down, Screen180, Screen180Left, Screen180Right, Screen180Top, Screen180Down, Sphere, Fov };

            foreach (GameObject ScreenGo in ScreenList)
            {
                // Logs one error for each null entry and continues with setup.
                if(ScreenGo == null)
                {
                    Log.Error("[PlayerInit][InitScreens]屏幕初始化失败，有屏幕丢失");
                }
            }
            //配置光照
            Log.Info("[PlayerInit][InitScreens]装载巨幕影院光照脚本");
            // Only the five cinema screens get DynamicGI. The 360, 180 and 8K screens do not.
            Screen2D.AddComponent(typeof(DynamicGI));
            Screen3DLeft.AddComponent(typeof(DynamicGI));
            Screen3DRight.AddComponent(typeof(DynamicGI));
            Screen3DTop.AddComponent(typeof(DynamicGI));
            Screen3DDown.AddComponent(typeof(DynamicGI));

            //挂载8K模型脚本以及shder材质挂载
            Log.Info("[PlayerInit][InitScreens] 挂载并设置8K模型脚本");
            
            // Both materials are loaded by Resources path, so they must sit under a Resources
            // folder with these relative names.
            var matSphere = Resources.Load<Material>("GalvorioVRPlayer/HHSphere");
            var matTile = Resources.Load<Material>("GalvorioVRPlayer/HHTile");

            // On an active object, AddComponent runs SphereModel.Awake immediately, before mat is
            // assigned. SphereModel.Start applies mat to the renderer again later, and it also
            // reads bExtTexOES when it calls the native mesh builder.
            SphereModel sphereScript = Sphere.AddComponent(typeof(SphereModel)) as SphereModel;
            sphereScript.mat = matSphere;
            sphereScript.bExtTexOES = true;

            FovModel fovModelScript = Fov.AddComponent(typeof(FovModel)) as FovModel;
            fovModelScript.mat = matTile;
            fovModelScript.bExtTexOES = true;

            Log.Info("[PlayerInit][InitScreens] 初始化并设置Loading");
            //Loading赋值
            GameObject LoadingGo = transform.Find("Loading").gameObject;
            GameObject LoadingCanvas = transform.Find("Loading/Canvas").gameObject;
            GameObject LoadingBG = transform.Find("Loading/BG").gameObject;
            // Loading gets its canvas and background objects directly, instead of searching for
            // them itself.
            Loading loadingScript =  LoadingGo.AddComponent(typeof(Loading)) as Loading;
            loadingScript.loadingGo =LoadingCanvas;
            loadingScript.backGround = LoadingBG;
            //屏幕管理
            ScreenStorage screenStorage = Screens.AddComponent(typeof(ScreenStorage)) as ScreenStorage;
            screenStorage.CinemaScreen = ScreenCinema;
            screenStorage.Screen2D=Screen2D;
            screenStorage.Screen3DLeft=Screen3DLeft;
            screenStorage.Screen3DRight=Screen3DRight;
            screenStorage.Screen3DTop=Screen3DTop;
            screenStorage.Screen3DDown=Screen3DDown;
            screenStorage.Screen360=Screen360;
            screenStorage.Screen360Left=Screen360Left;
            screenStorage.Screen360Right=Screen360Right;
            screenStorage.Screen360Top=Screen360Top;
            screenStorage.Screen360Down=Screen360Down;
            screenStorage.Screen180=Screen180;
            screenStorage.Screen180Left=Screen180Left;
            screenStorage.Screen180Right=Screen180Right;
            screenStorage.Screen180Top=Screen180Top;
            screenStorage.Screen180Down=Screen180Down;
            screenStorage.Sphere=Sphere;
            screenStorage.Fov=Fov;
            // Start is called by hand so that ScreenList exists now. ScreenManager can then call
            // CloseAllScreens or PrepareScreens before Unity's own Start runs, and that later call
            // rebuilds the same list.
            screenStorage.Start();

            //自定义字幕组件
            Log.Info("[PlayerInit][InitScreens] 初始化并设置字幕插件");
            GameObject PlayerSubTitle = transform.Find("Subtitle").gameObject;
            GameObject PlayerSubTitleText = transform.Find("Subtitle/SubtitleText1").gameObject;
            GameObject PlayerSubTitleText2 = transform.Find("Subtitle/SubtitleText2").gameObject;
            // Both subtitle slots take the UI Text component from their child object. A child
            // without a Text component leaves the field null.
            PlayerSubtitle componentPlayerSubtitle = PlayerSubTitle.AddComponent(typeof(PlayerSubtitle)) as PlayerSubtitle;
            componentPlayerSubtitle.SubtitleText = PlayerSubTitleText.GetComponent<UnityEngine.UI.Text>();
            componentPlayerSubtitle.SubtitleText2 = PlayerSubTitleText2.GetComponent<UnityEngine.UI.Text>();

            // ScreenManager is added to this root object and shares the same Loading and
            // ScreenStorage instances created above.
            ScreenManager screenManager=gameObject.AddComponent(typeof(ScreenManager)) as ScreenManager;
            screenManager.loading = loadingScript;
            screenManager.screenStorage = screenStorage;    
            //初始化解码播放器
            Decoder decoder=gameObject.AddComponent(typeof(Decoder)) as Decoder;
            decoder.m_FovModel = fovModelScript;
        }
    }
}
