/*
 * Drives one slot in the store or the bag list. SetData fills it and wires its button to buy
 * (number -1, which shows the cost) or to use (which shows the count). Clicking the slot opens its
 * tip bar and closes the one opened before, tracked through a static shared by all slots. A
 * successful buy or use plays a pooled fly-out animation that starts at the icon.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace BeldeMex
{
    public class SHPropItem : MonoBehaviour, IPointerClickHandler
    {

        /// <summary>
        /// 图标
        /// </summary>
        public Image Icon;

        /// <summary>
        /// 数量
        /// </summary>
        public Text Number;

        /// <summary>
        /// 使用按钮
        /// </summary>
        public Button UseBtn;

        /// <summary>
        /// 提示
        /// </summary>
        public GameObject TipBar;

        public Text ShowName;

        public Text UseTip;

        public Text ShowTip;

        private PropData Data;
        /// <summary>
        /// Tip bar opened last across all slots, so only one stays open at a time.
        /// </summary>
        private static GameObject SelectBtn;
        private int Amount;
        /// <summary>
        /// Loaded from Resources once and shared by all slots; the pool hands out instances of it.
        /// </summary>
        private static GameObject PropMoveAni;
        void OnEnable()
        {
            TipState(false);
        }

        /// <summary>
        /// 设置已购买道具数据
        /// </summary>
        /// <param name="data"></param>
        public void SetData(PropData data, int number = -1)
        {
            Data = data;
            Icon.sprite = BeldeMexManager.Get.GetPropImage(Data.AbName);
            // Clears the old handler so calling SetData again does not stack buy and use on one
            // click.
            UseBtn.onClick.RemoveAllListeners();

            if (number == -1)
            {
                Number.text = Data.Cost.ToString();
                UseBtn.onClick.AddListener(OnBuyBtnClick);
            }
            else
            {
                Number.text = "x" + number.ToString();
                UseBtn.onClick.AddListener(OnBagBtnClick);
                Amount = number;
            }


            ShowName.text = data.ShowName;
            UseTip.text = data.UseExplain;
            ShowTip.text = data.EffectExplain;
        }

        //改变我的领地物体显示
        public void ChangeNumber(int num = 1)
        {
            // Assigns rather than adds. Zero or below hides the slot, but the bag keeps it mapped
            // for later updates.
            Amount = num;
            if (Amount <= 0)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
            }
            Number.text = "x" + Amount.ToString();


        }


        private void TipState(bool b = true)
        {

            if (b)
            {
                if (SelectBtn != null)
                {
                    SelectBtn.SetActive(false);
                }
                SelectBtn = TipBar;
            }
            TipBar.SetActive(b);
            if (b)
            {
                // Rebuilds the layout at once so the bar sizes to its new text on the frame it
                // opens.
                LayoutRebuilder.ForceRebuildLayoutImmediate(TipBar.GetComponent<RectTransform>());
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            TipState();
        }

        /// <summary>
        /// 购买道具
        /// </summary>
        public void OnBuyBtnClick()
        {
            SHStoreManager.Get.BuyProp(Data, (b) =>
            {
                if (b)//购买成功
                {
                    CreatBuyAni();
                }
            });
        }

        /// <summary>
        /// 使用道具
        /// </summary>
        public void OnBagBtnClick()
        {
            SHBagManager.Get.UseProp(Data, (b) =>
            {
                if (b)
                {
                    CreatUseAni();
                }
            });
        }

        private void CreatBuyAni()
        {
            if (PropMoveAni == null)
            {
                PropMoveAni = Resources.Load<GameObject>("PropMove");
            }
            GameObject obj = SHPoolManager.Get.GetObject(PropMoveAni);
            // Parented to the icon to zero its local pose, then moved under the store; SetParent
            // keeps world position by default, so it starts on the icon. The callback returns it
            // to the pool when the move ends.
            obj.transform.SetParent(Icon.transform);
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;
            obj.transform.localRotation = Quaternion.identity;
            obj.transform.SetParent(SHStoreManager.Get.transform);
            obj.GetComponent<SHPropMove>().SetBuyMove(Icon.sprite, () =>
            {
                SHPoolManager.Get.Recycle(obj);
            });


        }

        private void CreatUseAni()
        {
            if (PropMoveAni == null)
            {
                PropMoveAni = Resources.Load<GameObject>("PropMove");
            }
            GameObject obj = SHPoolManager.Get.GetObject(PropMoveAni);
            obj.transform.SetParent(Icon.transform);
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;
            obj.transform.localRotation = Quaternion.identity;
            // Same placement as the buy animation, but placed under the bag panel and using the
            // use movement.
            obj.transform.SetParent(SHBagManager.Get.transform);
            obj.GetComponent<SHPropMove>().SetUseMove(Icon.sprite, () =>
            {
                SHPoolManager.Get.Recycle(obj);
            });

        }
    }
}
