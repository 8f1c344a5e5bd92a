// Stand-in for the Unity engine's math types: only the members the SDK and the example use.
namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Quaternion
    {
    }

    public static class Mathf
    {
        public static float Abs(float value)
        {
            return System.Math.Abs(value);
        }
    }
}
