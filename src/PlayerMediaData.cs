using System;
using UnityEngine;
namespace VRPlayerSDK
{
    /* 播放参数
     * type:播放片源参数类型
     * Url:播放器URL
     * isLive:此视频是否为直播
     * bookmark:播放时间(书签功能)
     * is8kfov:在播放8K类型的片源时,表示是不是要准备播放器8K fov 模式
    */
    [Serializable]
    public class PlayerMediaData
    {
        /// <summary>
        /// 播放片源参数类型
        /// </summary>
        public PlayerType type;
        /// <summary>
        /// 播放器URL
        /// </summary>
        public string playURL;
        /// <summary>
        /// 此视频是否为直播
        /// </summary>
        public bool isLive;
        /// <summary>
        /// 播放时间(书签功能)
        /// </summary>
        public string bookmark;
        /// <summary>
        /// 在播放8K类型的片源时,表示是不是要准备播放器8K fov 模式
        /// </summary>
        public bool is8kfov;
        /// <summary>
        /// 媒资id
        /// </summary>
        public string mediaID;
        /// <summary>
        /// 直播info id
        /// </summary>
        public string id;
        /// <summary>
        /// drm contentID
        /// </summary>
        public string contentID;
        /// <summary>
        /// 自定义参数
        /// </summary>
        private string[] drmParam;

        public override string ToString()
        {
            return "type: " + type
                + ", playURL: " + playURL
                + ", isLive:" + isLive
                + ", bookmark:" + bookmark
                + ", is8kfov:" + is8kfov;

        }
        /// <summary>
        /// Relies on enum order: every type from PlayerType2D_360 upward counts as OES, and the
        /// cinema types below it do not.
        /// </summary>
        public bool IsOES()
        {
            return type >= PlayerType.PlayerType2D_360;
        }

        //drm 参数
        public string[] getDrmParam()
        {
            return drmParam;
        }
        /// <summary>
        /// Fixed five-slot layout; slots 1 and 3 are always null. A null localPath falls back to
        /// the default path.
        /// </summary>
        public void setDrmParam(string server, string drmContentId, string localPath)
        {
            drmParam = new[]{
                server,//drm server地址
                null,
                drmContentId,//drm contentID
                null,
                localPath==null?"/sdcard/noveldrmlog/":localPath,//缓存和日志路径
            };
        }
    }
    public class DRMInfo
    {
        public DRMInfo()
        {

        }
    }
}
