/*
 * Bridges the Java info callback. extra arrives as an object and is converted to an int with
 * Convert.ToInt32, which gives 0 for null and throws for values it cannot convert.
 */
using UnityEngine;

namespace VRPlayerSDK
{
	public class VRPlayerOnInfoListener : AndroidJavaProxy
    {
        private GalvorioVRPlayer.OnInfoCallback onInfoCallback;

        public VRPlayerOnInfoListener() : base("com.galvorio.cloudplayer.sdk.GalvorioCloudPlayer$OnInfoListener")
        {
        }

        public void SetOnInfoListener(GalvorioVRPlayer.OnInfoCallback onInfo)
        {
            onInfoCallback = onInfo;
        }

        public void onInfo(AndroidJavaObject dmp, int what, System.Object extra)
        {
            Debug.Log("onInfo: " + dmp);

            onInfoCallback?.Invoke(what, System.Convert.ToInt32(extra));
        }
    }
}
