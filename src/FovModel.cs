/*
 * Builds a mesh for 8K field-of-view playback from geometry computed by a native library. Awake
 * attaches a MeshFilter and MeshRenderer, and Start initialises the native mesh. Each UpdateFov
 * call sends the tile bytes to native code, copies back vertices, UVs and indices through
 * unmanaged buffers, and rebuilds the Unity mesh. OnDestroy frees those buffers and the native
 * mesh.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace VRPlayerSDK
{
    public class FovModel : MonoBehaviour
    {
        [SerializeField]
        public Material mat;
        private Mesh mesh;

        /// <summary>
        /// Capacity of every vertex, UV and index buffer; the native vertex count must stay within
        /// it.
        /// </summary>
        private const int VertexCount = 15552;

        [SerializeField]
        public bool bExtTexOES;

        private Vector3[] vertexPositionMap = new Vector3[VertexCount];
        private Vector2[] texturePositionMap = new Vector2[VertexCount];

        /// <summary>
        /// Unmanaged buffers that the native updateFov writes into, sized in floats or ints per
        /// vertex and owned by this component until OnDestroy.
        /// </summary>
        private IntPtr vertexPositionMemory = Marshal.AllocHGlobal(VertexCount * 3 * sizeof(float));
        private IntPtr texturePositionMemory = Marshal.AllocHGlobal(VertexCount * 2 * sizeof(float));
        private IntPtr triangleMemory = Marshal.AllocHGlobal(VertexCount * sizeof(int));
        
        private float[] vertexPositionList = new float[VertexCount * 3];
        private float[] texturePositionList = new float[VertexCount * 2];
        private int[] triangles = new int[VertexCount];
        public const int FOV_ARRAY_LEN = 18;
        /// <summary>
        /// Holds the 18 tile bytes passed to native code on each update.
        /// </summary>
        private IntPtr tileMemory = Marshal.AllocHGlobal(FOV_ARRAY_LEN);


     


        private void Awake()
        {   
            InitMeshModel();
        }

        private void Start()
        {
            Debug.Log("[8kFOV] initFovMesh bExtTexOES = " + bExtTexOES.ToString());
            initFovMesh(bExtTexOES);
            gameObject.GetComponent<MeshRenderer>().material = mat;

        }

        private void OnDestroy()
        {
            Marshal.FreeHGlobal(vertexPositionMemory);
            Marshal.FreeHGlobal(texturePositionMemory);
            Marshal.FreeHGlobal(triangleMemory);
            Marshal.FreeHGlobal(tileMemory);
            deallocFovMesh();
        }
        
        [DllImport("GalvorioCloudPlayer")]
        public static extern void initFovMesh(bool bExtTexOES);

        [DllImport("GalvorioCloudPlayer")]
        public static extern void updateFov(IntPtr fovIdx2tile, int len, IntPtr vertices, IntPtr uvs, IntPtr triangles);

       
        [DllImport("GalvorioCloudPlayer")]
        public static extern int getVertexCount();

        [DllImport("GalvorioCloudPlayer")]
        public static extern void deallocFovMesh();
        

        public void UpdateFov(byte[] fovIdx2tile)
        {
            // Clearing first drops the old triangles, so assigning the new vertex array cannot
            // conflict with indices from the previous update.
            mesh.Clear();

            vertexPositionMap.Initialize();
            texturePositionMap.Initialize();
            triangles = new int[VertexCount];


            // Copies bytes 8 through 25 of the input, so the caller's array needs at least 26
            // entries.
            Marshal.Copy(fovIdx2tile, 8, tileMemory, FOV_ARRAY_LEN);
            updateFov(tileMemory, FOV_ARRAY_LEN, vertexPositionMemory, texturePositionMemory, triangleMemory);

            // Must not exceed VertexCount, or the copies below overrun the managed arrays.
            var length = getVertexCount();

            Marshal.Copy(vertexPositionMemory, vertexPositionList, 0, length * 3);
            Marshal.Copy(texturePositionMemory, texturePositionList, 0, length * 2);
            Marshal.Copy(triangleMemory, triangles, 0, length);
            var j = 0;
            var k = 0;
            // Unpacks the flat arrays: vertex i reads position floats 3i to 3i+2 and UV floats 2i
            // and 2i+1, so i = 2 reads positions 6..8 and UVs 4..5. The two k++ run left to right,
            // giving U then V.
            for (var i = 0; i < length; i++)
            {
                vertexPositionMap[i] = new Vector3(vertexPositionList[j], vertexPositionList[j + 1],
                    vertexPositionList[j + 2]);
                j += 3;
                texturePositionMap[i] = new Vector2(texturePositionList[k++], texturePositionList[k++]);
            }

            mesh.vertices = vertexPositionMap;
            mesh.triangles = triangles;
            mesh.uv = texturePositionMap;

        }
        
        /// <summary>
        /// Writes one vertex from native code. An index outside 0..VertexCount-1 is logged and
        /// ignored.
        /// </summary>
        public void FovModeMeshCallback(float vertexX, float vertexY, float vertexZ, float uvX, float uvY, int index)
        {
            if (index < 0 || index >= VertexCount)
            {
                Debug.Log("[8kFOV]vertexX = " + vertexX + ", vertexY=" + vertexY + ", vertexZ=" + vertexZ + ", uvX=" + uvX + ", uvY=" + uvY + ", index=" + index);
                return;
            }

           
            var vertex = new Vector3(vertexX, vertexY, vertexZ);
            var uv = new Vector2(uvX, uvY);
            vertexPositionMap[index] = vertex;
            
            texturePositionMap[index] = uv;
            // Each vertex index is its own triangle index, so the index list walks the vertices in
            // order and every three of them form one triangle.
            triangles[index] = index;
        }

        private void InitMeshModel()
        {
            gameObject.AddComponent<MeshFilter>();
            gameObject.AddComponent<MeshRenderer>();

           
            gameObject.GetComponent<MeshRenderer>().material = mat;

            // MeshFilter.mesh gives this object its own mesh instance, which UpdateFov rewrites on
            // each call.
            mesh = GetComponent<MeshFilter>().mesh;
            mesh.Clear();
        }
    }
}
