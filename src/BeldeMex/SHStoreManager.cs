/*
 * Builds the store list and handles purchases. StoreInit clones the template slot once per item,
 * and BuyProp shows an overlay, posts the purchase, then updates the gem count and adds the bought
 * item to the bag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BeldeMex
{
    public class SHStoreManager : MonoBehaviour
    {

        /// <summary>
        /// 盒子
        /// </summary>
        public Transform Box;
        public GameObject Stop;
        public Transform BagPos;
        public ScrollRect list;
        public static SHStoreManager Get { get; private set; }

        void Awake()
        {
            Get = this;

            SHPropMove.BagPos = BagPos;
        }

        public void StoreInit(List<PropData> datas)
        {
            // The running index points at each new clone only when Box starts with just the
            // template child.
            int index = 0;
            foreach (PropData data in datas)
            {
                index++;
                Instantiate(Box.GetChild(0).gameObject, Box);

                GameObject obj = Box.GetChild(index).gameObject;
                obj.SetActive(true);

                SHPropItem item = obj.GetComponent<SHPropItem>();
                item.SetData(data);
            }
        }
        public void LeftMove(bool isleft)
        {
            if (isleft)
            {
                list.horizontalNormalizedPosition -= 0.1f;
            }
            else
            {
                list.horizontalNormalizedPosition += 0.1f;
            }
        }    

        public void BuyProp(PropData data, System.Action<bool> action = null)
        {

            Stop.SetActive(true);
            // Both overlay children stay hidden while waiting; a failure shows child 0 and leaves
            // the overlay up.
            Stop.transform.GetChild(0).gameObject.SetActive(false);
            Stop.transform.GetChild(1).gameObject.SetActive(false);

            StartCoroutine(OnBuyProp(data.Type, data.ID, (bool b) =>
            {
                if (b)
                {
                    Stop.SetActive(false);
                    action?.Invoke(true);
                }               
                else
                {
                    Stop.transform.GetChild(0).gameObject.SetActive(true);
                }
                    
            }));
        }

        IEnumerator OnBuyProp(int type, int id, System.Action<bool> action = null)
        {
            WWWForm form = new WWWForm();
            form.AddField("account", Data.loginData.data.account);
            form.AddField("type", type);
            form.AddField("id", id);
            WWW www = new WWW(Constants.base_url + Constants.ShopProp, form);
            yield return www;

            if (www.error == null)
            {
                Debug.Log("购买数据：" + www.text);

                ShopData data = JsonUtility.FromJson<ShopData>(www.text);
                if (data.code == 300 || data.code == 500)
                {
                    // The callback is not invoked here, so the overlay stays up.
                    SHPhotonGameManager.Instance.WebCodeJudge(data.code);

                }
                else if (data.code == 1)
                {

                    // The reply must hold at least two entries in this order: prop[0] gives the
                    // gem count and prop[1] the bought item. Its amount becomes the bag total,
                    // because AddProp sets counts rather than adding.
                    UnityUISingleton<SelfDataManager>.Instance.SetGemCount(data.prop[0].amount);

                    SHBagManager.Get.AddProp(BeldeMexManager.Get.GetProp(data.prop[1].type, data.prop[1].id), data.prop[1].amount);

                    action?.Invoke(true);
                }
                else
                    action?.Invoke(false);
            }
            else
            {
                Debug.LogError(www.error);
                action?.Invoke(false);
            }
        }
    }
}
