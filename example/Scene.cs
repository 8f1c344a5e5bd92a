/*
 * Builds the player's object tree from slash-separated paths, with Child creating only the
 * segments that are still missing. Every screen outside 8K_FOV gets a MeshRenderer with a 16x16
 * "blank" texture, so any other texture there shows up as a change in Program's status output.
 * AddPlayer then attaches the component, and FovVertexCount reads back the mesh on the FOV model.
 */
using UnityEngine;
using UnityEngine.UI;
using VRPlayerSDK;

namespace VRPlayerExample
{
    /// <summary>
    /// Builds the objects that the SDK's prefab holds, and adds the player to them as the engine
    /// would load the prefab.
    /// </summary>
    public static class Scene
    {
        /// <summary>
        /// Both Build and Program.Status walk this list, so a path added here is both created and
        /// reported.
        /// </summary>
        public static readonly string[] ScreenPaths =
        {
            "screens/CinemaScreen/2D/screen",
            "screens/CinemaScreen/3D_LR/screen_L",
            "screens/CinemaScreen/3D_LR/screen_R",
            "screens/CinemaScreen/3D_UD/screen_U",
            "screens/CinemaScreen/3D_UD/screen_D",
            "screens/2D_360/Sphere",
            "screens/3D_LR_360/Sphere_Left",
            "screens/3D_LR_360/Sphere_Right",
            "screens/3D_UD_360/Sphere_Up",
            "screens/3D_UD_360/Sphere_Down",
            "screens/2D_180/Screen",
            "screens/3D_LR_180/Screen_Left",
            "screens/3D_LR_180/Screen_Right",
            "screens/3D_UD_180/Screen_Up",
            "screens/3D_UD_180/Screen_Down",
            "screens/8K_FOV/SphereModel",
            "screens/8K_FOV/FovModel",
        };

        public const string FovModelPath = "screens/8K_FOV/FovModel";

        public static GameObject Build()
        {
            GameObject root = new GameObject("GalvorioVRPlayer");
            foreach (string path in ScreenPaths)
            {
                GameObject screen = Child(root, path);
                // The 8K_FOV objects get no renderer here, and Program.Status skips them while
                // they lack one.
                if (!path.StartsWith("screens/8K_FOV/"))
                {
                    Material material = new Material();
                    material.mainTexture = new Texture2D(16, 16) { name = "blank" };
                    screen.AddComponent<MeshRenderer>().material = material;
                }
            }
            Child(root, "Loading/Canvas");
            Child(root, "Loading/BG");
            Child(root, "Subtitle/SubtitleText1").AddComponent<Text>();
            Child(root, "Subtitle/SubtitleText2").AddComponent<Text>();
            return root;
        }

        /// <summary>
        /// Adds GalvorioVRPlayer with its log level set before it wakes, as a prefab's saved value would be.
        /// </summary>
        public static GalvorioVRPlayer AddPlayer(GameObject root, PlayerLogLevel logLevel)
        {
            // AddComponent on an inactive object defers the component's Awake until
            // SetActive(true), and that is what lets LogLevel be set first.
            root.SetActive(false);
            GalvorioVRPlayer player = root.AddComponent<GalvorioVRPlayer>();
            player.LogLevel = logLevel;
            root.SetActive(true);
            return player;
        }

        /// <summary>
        /// The vertices of the FOV model's mesh that its non-degenerate triangles use.
        /// </summary>
        public static int FovVertexCount(GameObject root)
        {
            int[] triangles = root.transform.Find(FovModelPath).GetComponent<MeshFilter>().mesh.triangles;
            int count = 0;
            // Adds three for each triangle whose first two indices differ, so [0,1,2, 5,5,5] gives
            // 3. A vertex shared by two triangles counts once per triangle, and the i + 2 bound
            // ignores a trailing incomplete triple.
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                if (triangles[i] != triangles[i + 1])
                {
                    count += 3;
                }
            }
            return count;
        }

        /// <summary>
        /// Walks the segments from the root and reuses any child that already exists. After
        /// "screens/CinemaScreen/3D_LR/screen_L", the path ".../3D_LR/screen_R" creates only
        /// screen_R.
        /// </summary>
        private static GameObject Child(GameObject root, string path)
        {
            Transform parent = root.transform;
            foreach (string childName in path.Split('/'))
            {
                Transform child = parent.Find(childName);
                if (child == null)
                {
                    child = new GameObject(childName).transform;
                    child.SetParent(parent);
                }
                parent = child;
            }
            return parent.gameObject;
        }
    }
}
