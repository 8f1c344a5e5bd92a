// Stand-in for the Unity engine's rendering side: textures with native handles, materials, renderers,
// meshes, the Resources folder and GL.IssuePluginEvent. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace UnityEngine
{
    public enum TextureFormat
    {
        ARGB32,
        RGBA32,
    }

    public class Texture : Object
    {
        private static long lastHandle = 0x1000;

        internal IntPtr nativePtr;

        public int width { get; internal set; }

        public int height { get; internal set; }

        internal static IntPtr NewHandle()
        {
            return new IntPtr(Interlocked.Increment(ref lastHandle));
        }

        public IntPtr GetNativeTexturePtr()
        {
            return nativePtr;
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            nativePtr = NewHandle();
        }

        public static Texture2D CreateExternalTexture(int width, int height, TextureFormat format, bool mipChain, bool linear, IntPtr nativeTex)
        {
            return new Texture2D(width, height) { nativePtr = nativeTex };
        }
    }

    public class RenderTexture : Texture
    {
        public bool Create()
        {
            if (nativePtr == IntPtr.Zero)
            {
                nativePtr = NewHandle();
            }
            return true;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public void SetTexture(string name, Texture value)
        {
            textures[name] = value;
        }

        public Texture GetTexture(string name)
        {
            return textures.TryGetValue(name, out Texture texture) ? texture : null;
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
            offsets[name] = value;
        }

        public Vector2 GetTextureOffset(string name)
        {
            return offsets.TryGetValue(name, out Vector2 offset) ? offset : new Vector2(0f, 0f);
        }
    }

    public class Renderer : Component
    {
        public Material material { get; set; }

        /// <summary>
        /// How often UpdateGIMaterials has been called.
        /// </summary>
        public int giMaterialUpdates { get; private set; }

        public void UpdateGIMaterials()
        {
            giMaterialUpdates++;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        private Mesh instance;

        public Mesh mesh
        {
            get { return instance ?? (instance = new Mesh()); }
        }
    }

    public class Mesh : Object
    {
        private Vector3[] vertexArray = new Vector3[0];
        private int[] triangleArray = new int[0];
        private Vector3[] normalArray = new Vector3[0];
        private Vector2[] uvArray = new Vector2[0];

        public Vector3[] vertices
        {
            get { return vertexArray; }
            set { vertexArray = (Vector3[])value.Clone(); }
        }

        public int[] triangles
        {
            get { return triangleArray; }
            set { triangleArray = (int[])value.Clone(); }
        }

        public Vector3[] normals
        {
            get { return normalArray; }
            set { normalArray = (Vector3[])value.Clone(); }
        }

        public Vector2[] uv
        {
            get { return uvArray; }
            set { uvArray = (Vector2[])value.Clone(); }
        }

        public void Clear()
        {
            vertexArray = new Vector3[0];
            triangleArray = new int[0];
            normalArray = new Vector3[0];
            uvArray = new Vector2[0];
        }
    }

    /// <summary>
    /// Loads assets from the Resources folder beside the program; a texture asset's m_Width and
    /// m_Height give its size.
    /// </summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            if (!Directory.Exists(folder))
            {
                return null;
            }
            foreach (string file in Directory.GetFiles(folder, Path.GetFileName(path) + ".*"))
            {
                if (file.EndsWith(".meta"))
                {
                    continue;
                }
                T asset = (T)Activator.CreateInstance(typeof(T), true);
                asset.name = Path.GetFileName(path);
                if (asset is Texture texture)
                {
                    foreach (string line in File.ReadLines(file))
                    {
                        string[] pair = line.Trim().Split(": ");
                        if (pair[0] == "m_Width")
                        {
                            texture.width = int.Parse(pair[1]);
                        }
                        else if (pair[0] == "m_Height")
                        {
                            texture.height = int.Parse(pair[1]);
                        }
                    }
                }
                return asset;
            }
            return null;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            assetToUnload.destroyed = true;
        }
    }

    public static class GL
    {
        /// <summary>
        /// Calls the native plugin's event function on this thread, there and then.
        /// </summary>
        public static unsafe void IssuePluginEvent(IntPtr callback, int eventID)
        {
            ((delegate* unmanaged<int, void>)callback)(eventID);
        }
    }
}
