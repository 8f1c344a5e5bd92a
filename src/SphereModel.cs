/*
 * Builds a sphere mesh from geometry produced by a native library. Awake adds a MeshFilter and
 * MeshRenderer and clears the mesh. Start applies mat, then calls initSphereMesh to fill four
 * unmanaged buffers. It copies them into managed arrays, packs them into per-vertex vectors,
 * assigns them to the mesh and frees the buffers. mat and bExtTexOES must be set before Start
 * runs.
 */
using System;
using UnityEngine;
using System.Runtime.InteropServices;

namespace VRPlayerSDK
{
  public class SphereModel : MonoBehaviour
  {
        [SerializeField] public Material mat;  
        [SerializeField] public bool bExtTexOES = false;
        private Mesh mesh;

        /// <summary>
        /// All four buffer sizes derive from this constant, and the triangle index count equals the
        /// vertex count.
        /// </summary>
        private const int VertexCount = 15552; //顶点数量

        private int[] vertexTriangles = new int[VertexCount]; //三角形三个顶点序号
        private Vector3[] vertexPositionMap = new Vector3[VertexCount]; //顶点坐标Vector3
        private Vector3[] vertexNormalMap = new Vector3[VertexCount]; //顶点法向量Vector3
        private Vector2[] texturePositionMap = new Vector2[VertexCount]; //映射坐标Vector2

        private float[] vertexPositionList = new float[VertexCount*3]; //顶点坐标float
        private float[] vertexNormalList = new float[VertexCount*3]; //顶点法向量float
        private float[] texturePositionList = new float[VertexCount*2]; //映射坐标float

        /// <summary>
        /// The native export must take exactly these arguments, in the order vertices, normals,
        /// uvs, triangles, followed by the flag.
        /// </summary>
        [DllImport("GalvorioCloudPlayer")]
        static extern public void initSphereMesh(System.IntPtr vertices, System.IntPtr normals, System.IntPtr uvs, System.IntPtr triangles, bool bExtTexOES);

        private void Awake()
        {
            InitMeshModel();
        }

        private void Start() 
        {
            gameObject.GetComponent<MeshRenderer>().material = mat;
            CreateSphereMeshInfo();
        }

        private void SetLogInfo()
        {
        
        }

        //初始化Mesh模型
        private void InitMeshModel()
        {
            //添加组件
            gameObject.AddComponent<MeshFilter>();
            gameObject.AddComponent<MeshRenderer>();
            // When the component is added at runtime, mat can still be null here, which is why
            // Start assigns it again.
            gameObject.GetComponent<MeshRenderer>().material = mat;

            //获取Mesh信息
            mesh = GetComponent<MeshFilter>().mesh;  
            mesh.Clear(); //清空Mesh原信息   
        }

      //创建球信息

        private void CreateSphereMeshInfo()
        {
            // Each float or int is 4 bytes. Example: 15552 × 4 × 3 = 186624 bytes for positions,
            // 124416 for UVs and 62208 for triangle indices.
            int vertexPositionBytes = VertexCount*4*3; //顶点坐标
            int texturePositionBytes = VertexCount*4*2; //映射坐标
            int vertexNormalBytes = vertexPositionBytes; //法向量坐标
            int vertexTrianglesBytes = VertexCount*4; //顶点序号

            IntPtr intPtrVertexPosition = Marshal.AllocHGlobal(vertexPositionBytes);
            IntPtr intPtrTexturePosition = Marshal.AllocHGlobal(texturePositionBytes);
            IntPtr intPtrVertexNormal = Marshal.AllocHGlobal(vertexNormalBytes);
            IntPtr intPtrVertexTriangles = Marshal.AllocHGlobal(vertexTrianglesBytes);
            // The argument order differs from the allocation order: normals are passed second and
            // UVs third.
            initSphereMesh(intPtrVertexPosition, intPtrVertexNormal, intPtrTexturePosition, intPtrVertexTriangles, bExtTexOES);
            Marshal.Copy(intPtrVertexPosition, vertexPositionList, 0, VertexCount*3);
            Marshal.Copy(intPtrTexturePosition, texturePositionList, 0,VertexCount*2);
            Marshal.Copy(intPtrVertexNormal, vertexNormalList, 0,VertexCount*3);
            Marshal.Copy(intPtrVertexTriangles, vertexTriangles, 0, VertexCount);

            // j, k and l are read cursors into the flat arrays. C# evaluates arguments left to
            // right, so for i = 1 the position reads entries 3, 4 and 5 as x, y and z.
            int j = 0;
            int k = 0;
            int l = 0;
            for(int i = 0; i < VertexCount; i++)
            {
                vertexPositionMap[i] = new Vector3(vertexPositionList[j++], vertexPositionList[j++], vertexPositionList[j++]);
                vertexNormalMap[i] = new Vector3(vertexNormalList[k++], vertexNormalList[k++], vertexNormalList[k++]);
                texturePositionMap[i] = new Vector2(texturePositionList[l++], texturePositionList[l++]);    
            }

            //Mesh信息赋值
            mesh.vertices = vertexPositionMap;
            mesh.triangles = vertexTriangles;
            mesh.normals = vertexNormalMap;
            mesh.uv = texturePositionMap;

            // The unmanaged buffers are freed only after Marshal.Copy, because the managed arrays
            // hold copies of the data.
            Marshal.FreeHGlobal(intPtrVertexPosition);
            Marshal.FreeHGlobal(intPtrTexturePosition);
            Marshal.FreeHGlobal(intPtrVertexNormal);
            Marshal.FreeHGlobal(intPtrVertexTriangles);
        }
    }
}
