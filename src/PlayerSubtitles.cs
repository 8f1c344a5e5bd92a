/*
 * Shows subtitle entries in two Text slots. The first entry shown while slot one is free goes into
 * SubtitleText, and CurrentIndex records its index. Any further shown entries are appended to
 * SubTitleData, and the whole list is joined with CRLF into SubtitleText2. Hiding the CurrentIndex
 * entry clears slot one. Hiding any other index removes every list entry with that index and
 * rebuilds slot two. ResetSubtitle empties both slots and the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VRPlayerSDK
{
    //单条字幕
    public class SubTitleText
    {
        /// <summary>
        /// SetSubtitle matches show and hide calls by this value.
        /// </summary>
        public int index;
        public string subTitle;
    }

    /* 字幕接口
     * 目前仅支持外挂字幕的展示，外挂字幕文件必须为vtt格式
     * 在准备好片源之后，监听OnPrepared事件，此时获取SDK返回的字幕信息index以及字幕内容，赋值给mediaData
     * 即可通过
    */
    public class PlayerSubtitle : MonoBehaviour
    {
        /// <summary>
        /// 显示字幕内容的UI组件
        /// </summary>
        public Text SubtitleText;
        public SubTitleText SubTitleText1 = null;
        public Text SubtitleText2 = null;

        /// <summary>
        /// 字幕列表
        /// </summary>
        public List<SubTitleText> SubTitleData= new List<SubTitleText>();

        /// <summary>
        /// 当前字幕流下标
        /// </summary>
        [HideInInspector] public int CurrentIndex = -1;

        [HideInInspector] public string CurrentIndex2;

        /// <summary>
        /// 更新UI字幕内容
        /// </summary>
        /// <param name="index">字幕index</param>
        /// <param name="isshow">是否显示一条字幕</param>
        /// <param name="subtitle">字幕内容</param>
        public void SetSubtitle(int index, bool isshow, string subtitle)
        {
            Debug.Log("[proxy]setSubtitle" + index + isshow + subtitle);
            SubTitleText sub = new SubTitleText() { index =index , subTitle = subtitle};
            Debug.Log("[PlayerSubtitle]setSubtitle" + CurrentIndex);
            // Example: with CurrentIndex 3, SetSubtitle(3, false, x) clears slot one, sets
            // CurrentIndex back to -1 and returns without touching the list.
            if (sub.index == CurrentIndex && isshow == false) {
                //移除当前字幕流
                SubtitleText.text = "";
                SubtitleText.gameObject.SetActive(false);
                CurrentIndex = -1;
                return;
            }

            // While slot one is free, a shown entry goes there, even if slot two already holds
            // list entries.
            if (CurrentIndex == -1 && isshow == true)
            {
                SubtitleText.text = sub.subTitle;
                SubtitleText.gameObject.SetActive(true);
                CurrentIndex = sub.index;
                return;
            }

            // Entries with the same index can be added more than once, and one hide call removes
            // all of them.
            if(isshow)
            {
                SubTitleData.Add(sub);
            }
            else
            {
                // Walks backward so RemoveAt does not skip the entry that follows a removal.
                for(int i = SubTitleData.Count - 1; i >= 0; i--)
                {
                    if(sub.index == SubTitleData[i].index)
                    {
                        SubTitleData.RemoveAt(i);
                    }
                }
            }
            // Example: list entries "a" and "b" give "a\r\nb". An empty list hides slot two.
            if (SubTitleData.Count != 0)
            {
                string subContent = "";
                for (int i = 0; i < SubTitleData.Count; i++)
                {
                    if (i != 0)
                    {
                        subContent += "\r\n";
                    }
                    subContent += SubTitleData[i].subTitle;
                }
                SubtitleText2.text = subContent;
                SubtitleText2.gameObject.SetActive(true);
            }
            else
            {
                SubtitleText2.text = "";
                SubtitleText2.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 重置UI字幕内容
        /// </summary>
        public void ResetSubtitle()
        {
            SubtitleText.text = "";
            SubtitleText.gameObject.SetActive(false);

            SubtitleText2.text = "";
            SubtitleText2.gameObject.SetActive(false);
            SubTitleData.Clear();
            // A value of -1 marks slot one as free for the next shown entry.
            CurrentIndex = -1;
        }
    }
}
