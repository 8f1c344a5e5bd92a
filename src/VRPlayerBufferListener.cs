/*
 * Receives the Java player's buffering update through AndroidJavaProxy and forwards the percentage
 * to the registered C# callback. onBufferingUpdate must keep its name and signature, because the
 * Java side calls it by name.
 */
using UnityEngine;

namespace VRPlayerSDK
{
    public class VRPlayerBufferListener : AndroidJavaProxy
    {

        private GalvorioVRPlayer.OnBufferingUpdateCallback callback;

        public VRPlayerBufferListener() : base("com/galvorio/cloudplayer/sdk/GalvorioCloudPlayer$OnBufferingUpdateListener")
        {
        }

        public void SetBufferListener(GalvorioVRPlayer.OnBufferingUpdateCallback bufferingCallback)
        {
            callback = bufferingCallback;
        }

        public void onBufferingUpdate(AndroidJavaObject dmp, int percent)
        {
            Debug.Log(VRPlayerCore.TAG + "onBufferingUpdate: percent = " + percent);

            callback?.Invoke(percent);
        }
    }
}
