/*
 * Bridges the Java player's completion callback to a C# delegate. onCompletion is matched by name
 * from Java and only logs when no delegate is set.
 */
using UnityEngine;

namespace VRPlayerSDK
{
	public class VRPlayerCompletionListener : AndroidJavaProxy
    {
        private GalvorioVRPlayer.OnCompletionCallback callback;

        public VRPlayerCompletionListener() : base("com/galvorio/cloudplayer/sdk/GalvorioCloudPlayer$OnCompletionListener")
        {
        }

        public void SetCompletionListener(GalvorioVRPlayer.OnCompletionCallback completion)
        {
            callback = completion;
        }

        public void onCompletion(AndroidJavaObject dmp)
        {
            Debug.Log(VRPlayerCore.TAG + "onCompletion");

            callback?.Invoke();
        }
    }
}
