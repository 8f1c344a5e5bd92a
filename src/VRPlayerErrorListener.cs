/*
 * Bridges the Java player's error callback to a C# delegate. Only the what code reaches the
 * delegate; extra is only written to the log.
 */
using UnityEngine;

namespace VRPlayerSDK
{
	public class VRPlayerErrorListener : AndroidJavaProxy
    {
        public GalvorioVRPlayer.OnErrorCallback callback;

        public VRPlayerErrorListener() : base("com/galvorio/cloudplayer/sdk/GalvorioCloudPlayer$OnErrorListener")
        {
        }

        public void SetErrorListener(GalvorioVRPlayer.OnErrorCallback callback)
        {
            this.callback = callback;
        }

        public void onError(AndroidJavaObject dmp, int what, string extra)
        {
            Debug.Log(VRPlayerCore.TAG + "onError" + what + "extra:" + extra);

            callback?.Invoke(what);
        }
    }
}
