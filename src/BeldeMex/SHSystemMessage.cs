/*
 * Runs the message panel. Offline messages are fetched through WebTools, and each becomes a
 * formatted line added at the top of the list with a sound. Closing the panel also clears the
 * message red point on UIContentManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
using System;


namespace BeldeMex
{
    public class SHSystemMessage : UnityUISingleton<SHSystemMessage>
    {
        /// <summary>
        /// 无通知时展示的内容
        /// </summary>
        public GameObject noContentObj;

        /// <summary>
        /// 系统通知预设（条）
        /// </summary>
        public Transform messagePrefab;

        /// <summary>
        /// 对话通知预设（条）
        /// </summary>
        public Transform diaMsgPrefab;

        public AudioClip clip;



        void Start()
        {
            // The templates are hidden so only clones show; each clone is activated when it is
            // created.
            messagePrefab.gameObject.SetActive(false);
            diaMsgPrefab.gameObject.SetActive(false);
        }

        void Update()
        {

        }


        public OfflineMssageList offlineMssageList;
        public void GetOfflineMsg()
         {
             StartCoroutine(WebTools.GetOfflineMsg((bool result,string info) =>
            {
                if (result)
                {
                    Debug.Log("获取离线消息成功："+info);
                    offlineMssageList=Tools.JsonToClass<OfflineMssageList>(info);
                    SetOfflineMessages();
                }
                else 
                {
                    Debug.Log("获取离线消息失败："+info);
                }
            }));
        }

        public void SetOfflineMessages()
        {
            // A null or empty list adds nothing and does not open the panel.
            if (offlineMssageList!=null&&offlineMssageList.data != null && offlineMssageList.data.Count>0)
            {
                foreach (var item in offlineMssageList.data)
                {
                    // Each entry's user and block count fill the text, and its date becomes the
                    // time shown.
                    string content="你被"+item.user+"收购了"+item.blocks+"块土地，快去看看吧";
                    AddMsg(content,item.date);
                }

                Show();
            }
        }

        /// <summary>
        /// 新增消息
        /// </summary>
        /// <param name="_content">文本内容</param>
        /// <param name="_time">时间</param>
        /// <param name="isSysMsg">是否是系统消息</param>
        public void AddMsg(string _content, string _time, bool isSysMsg = true)
        {
            // The clip plays once per message, so five offline messages play it five times.
            AudioController.Instance.PlayByClip(clip);
            CreateMsgItem(_content, _time,isSysMsg);
            if (noContentObj.activeSelf)
            {
                noContentObj.SetActive(false);
            }
        }
        /// <summary>
        /// 创建对应消息item
        /// </summary>
        /// <param name="_content">文本内容</param>
        /// <param name="_time">时间</param>
        /// <param name="isSysMsg">是否是系统消息</param>
        private void CreateMsgItem(string _content, string _time, bool isSysMsg = true)
        {
            // Both kinds are cloned under the system template's parent, and SetAsFirstSibling puts
            // the newest at the top.
            Transform _item = Instantiate(isSysMsg ? messagePrefab : diaMsgPrefab, messagePrefab.parent);
            _item.GetComponent<SHSystemMsgItem>().SetContent(_content, _time);
            _item.gameObject.SetActive(true);
            _item.SetAsFirstSibling();
        }
        public override void Close()
        {
            base.Close();
            UnityUISingleton<UIContentManager>.Instance.SetMsgRedPointState(false);
        }








    }

    /// <summary>
    /// Shaped to match the offline-message reply; field names must match its keys.
    /// </summary>
    [Serializable]
    public class OfflineMssageList{
        public List<OfflineMssage> data;
    }

    [Serializable]
    public class OfflineMssage{
        public string user;
        public int blocks;
        public string date;
    }

}
