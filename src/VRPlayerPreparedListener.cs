/*
 * Bridges the Java prepared callback to a C# delegate that takes no arguments. The delegate can be
 * replaced at any time, and a null delegate is skipped.
 */
using UnityEngine;

namespace VRPlayerSDK
{
    public class VRPlayerPreparedListener : AndroidJavaProxy
    {
        private GalvorioVRPlayer.OnPreparedCallback preparedCallback;
        public VRPlayerPreparedListener() : base("com.galvorio.cloudplayer.sdk.GalvorioCloudPlayer$OnPreparedListener")
        {
        }

        public void SetPreparedListener(GalvorioVRPlayer.OnPreparedCallback preparedCallback)
        {
            this.preparedCallback = preparedCallback;
        }

        public void onPrepared(AndroidJavaObject dmp)
        {
            Debug.Log("onPrepared: " + dmp);

            preparedCallback?.Invoke();
        }
    }
}
