/*
 * Bridges the Java subtitle callback. It reads the index, isShow and subtitle fields from the Java
 * subtitle object and passes them to the C# delegate; param is ignored.
 */
using UnityEngine;

namespace VRPlayerSDK
{
    public class VRPlayerSubtitleListener : AndroidJavaProxy
    {
        private GalvorioVRPlayer.OnSubtitleCallback callback;

        public VRPlayerSubtitleListener() : base("com/galvorio/cloudplayer/sdk/GalvorioCloudPlayer$OnUpdateSubtitleListener")
        {
        }

        public void SetSubtitleListener(GalvorioVRPlayer.OnSubtitleCallback subtitle)
        {
            callback = subtitle;
        }

        public void onUpdateSubtitle(AndroidJavaObject dmp, AndroidJavaObject hcpSubtitle, int param)
        {
            // These field names and types must match the Java class, or Get fails at runtime.
            int index = hcpSubtitle.Get<int>("index");
            bool isShow = hcpSubtitle.Get<bool>("isShow");
            string subtitle = hcpSubtitle.Get<string>("subtitle");

            Debug.Log(VRPlayerCore.TAG + "onSubtitleUpdate: " + index + isShow + subtitle);

            callback?.Invoke(index, isShow, subtitle);
        }
    }
}
