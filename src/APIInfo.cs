/*
 * Holds the API version string returned by GalvorioVRPlayer.GetPlayerAPIVersion.
 */
namespace VRPlayerSDK
{
    public class APIInfo
    {
        public APIInfo(){}
        public static string API_VER = "1.0.12_202000304";
    }
}
