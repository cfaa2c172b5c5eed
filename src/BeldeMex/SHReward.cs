/*
 * Fetches and shows the sign-in reward panel. The account is posted; on code 1 the first now_day
 * day markers are lit, otherwise the panel is hidden. The reply's prop list reaches the bag in
 * both cases, and the callback runs after every request, including a network error.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BeldeMex
{
    public class SHReward : MonoBehaviour
    {
        private Transform Selects;

        public static SHReward Get { get; private set; }

        void Awake()
        {
            Get = this;

            // Needs child 1 of child 0 to hold one marker per day.
            Selects = transform.GetChild(0).GetChild(1);
        }

        /// <summary>
        /// 显示奖励
        /// </summary>
        public void ShowReward(System.Action action = null)
        {
            transform.GetChild(0).gameObject.SetActive(true);

            StartCoroutine(GetReward(action));
        }

        /// <summary>
        /// 更新奖励
        /// </summary>
        public void RefreshReward(System.Action action = null)
        {
            StartCoroutine(GetReward(action));
        }

        IEnumerator GetReward(System.Action action = null)
        {
            WWWForm form = new WWWForm();
            form.AddField("account", Data.loginData.data.account);
            WWW www = new WWW(Constants.base_url + Constants.GetReward, form);
            yield return www;
            
            if(www.error==null)
            {
                Debug.Log("签到信息：" + www.text);
                SeverRewardData data = JsonUtility.FromJson<SeverRewardData>(www.text);

                if (data.code == 1)
                {
                    SetRewardData(data.data);
                }
                else
                {
                    transform.GetChild(0).gameObject.SetActive(false);
                }

                // Applied even when code is not 1, so the bag is synced whenever the request
                // itself got through.
                SHBagManager.Get.SetData(data.prop);
            }
            else
            {
                Debug.LogError(www.error);
            }

            action?.Invoke();
                
            
        }

        private void SetRewardData(NowReward nowReward)
        {

            for (int i = 0; i < Selects.childCount; i++)
            {
                // With now_day 3, children 0 to 2 are active and the rest are hidden.
                Selects.GetChild(i).gameObject.SetActive(i + 1 <= nowReward.now_day);
            }
        }
    }
}
