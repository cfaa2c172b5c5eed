/*
 * Shows the local player's active buffs as icons with live countdown tooltips. SetBuff creates the
 * dictionaries on first use, registers a new id, starts a one-second countdown coroutine and
 * clones buffPrefab as its icon; a repeated id is ignored. All four dictionaries are keyed by buff
 * id and emptied together by StopTimer, which runs when a countdown reaches zero. A looping fade
 * on buffImage runs while any countdown is tracked and stops when the last one ends.
 */
using DevionGames.UIWidgets;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BeldeMex
{
    public class SelfBuffsCtrl : MonoBehaviour
    {
        public Image buffImage;
        /// <summary>
        /// Remaining seconds per buff id.
        /// </summary>
        Dictionary<string, int> buffDics;//key=Buff ID
        Dictionary<string, Coroutine> buffTimer;//Buff倒计时
        Dictionary<string, TooltipTrigger> buffIconTip;
        Dictionary<string, PropData> propDataDics;
        public Transform buffPrefab;
        // Start is called before the first frame update
        private Sequence sequence;
        void Start()
        {

        }

        private void Update()
        {
        }

        /*思路
         * 1、展示Buff，并显示计时时间
         * 2、用协程实现计时器，当我们计时结束，删除对应的item
         */
        /// <summary>
        /// 设置Buff状态
        /// </summary>
        /// <param name="id"></param>
        /// <param name="leftTime">剩余有效时间</param>
        public void SetBuff(string id, int leftTime)
        {
            if (buffDics == null)
                buffDics = new Dictionary<string, int>();
            if (buffTimer == null)
                buffTimer = new Dictionary<string, Coroutine>();
            if (buffIconTip == null)
                buffIconTip = new Dictionary<string, TooltipTrigger>();
            if (propDataDics == null)
                propDataDics = new Dictionary<string, PropData>();
            // An id already tracked keeps its running countdown; the new time is ignored.
            if (!buffDics.ContainsKey(id)) 
            {
                buffDics.Add(id, 0);
                buffTimer.Add(id, null);
                if (leftTime > 0)
                {
                    buffDics[id] = leftTime;
                    buffTimer[id] = StartCoroutine(BuffTimer(id));
                    if (!buffIconTip.ContainsKey(id))
                        CreateBuff(id);
                }
                else
                {
                    // A time of zero or less removes the id that was just added.
                    StopTimer(id);
                }
                // The blink starts only when none is running, so it is not restarted for each
                // buff.
                if (sequence == null)
                {
                    if(buffTimer != null && buffTimer.Count > 0)
                        DoAniBuffStatus();
                }
            }
        }

        //创建buffs的icon
        private void CreateBuff(string id)
        {
            Transform buffItemTf = Instantiate<Transform>(buffPrefab, buffPrefab.parent);
            buffItemTf.gameObject.SetActive(true);
            // The clone's name is the buff id, which SetBuffIconSize parses.
            buffItemTf.name = id;
            SetBuffIconSize(buffItemTf);
        }

        //设置buff大小
        /// <summary>
        /// 设置Buff大小（数据）
        /// </summary>
        /// <param name="buffTf"></param>
        private void SetBuffIconSize(Transform buffTf)
        {
            // The first character is the prop type and the rest is its index, both parsed as ints.
            // Example: id "312" gives type 3, index 12; an id that is not all digits throws here.
            int type = int.Parse(buffTf.name[0].ToString());
            int index = int.Parse(buffTf.name.Substring(1));
            Image image = buffTf.GetComponent<Image>();
            TooltipTrigger tooltip = buffTf.GetComponent<TooltipTrigger>();
            PropData data = null;
            try
            {
                data = BeldeMexManager.Get.GetProp(type, index);
            }
            catch (System.Exception e)
            {
                Debug.Log("propdata is null: " + e.Message);
                data = null;
            }
            if (data != null)
            {
                image.sprite = BeldeMexManager.Get.GetPropImage(data.AbName);
                image.SetNativeSize();
                float width = image.GetComponent<RectTransform>().sizeDelta.x;
                float height = image.GetComponent<RectTransform>().sizeDelta.y;
                //限制宽度最大为30
                if (width > 30)
                {
                    height = 30 / width * height;
                    width = 30;
                }
                image.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
                tooltip.SetID(buffTf.name);
                tooltip.tooltipTitle = data.ShowName;
                tooltip.icon = image.sprite;
                propDataDics.Add(buffTf.name, data);
                buffIconTip.Add(buffTf.name, tooltip);
            }
            else
            {
                tooltip.tooltipTitle = "道具为空";
                tooltip.icon = null;
                //没有道具信息时的Buff不会设置描述过程
                propDataDics.Add(buffTf.name, null);
                buffIconTip.Add(buffTf.name, tooltip);
            }
        }

        //执行Buff计时
        /// <summary>
        /// Buff计时过程
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        IEnumerator BuffTimer(string id)
        {
            Debug.Log("设置buff倒计时：" + id);
            // Counts down after each one-second wait, so the first tooltip update comes a second
            // after start. Example: 3725 seconds shows 01 : 02 : 05.
            while (buffDics[id] > 0)
            {
                yield return new WaitForSeconds(1f);
                buffDics[id]--;
                
                int hour = buffDics[id] / 3600;
                int minutes = (buffDics[id] - 3600 * hour) / 60;
                int seconds = buffDics[id] - 3600 * hour - minutes * 60;

                // Without prop data, the title is the id and only the time is shown.
                buffIconTip[id].SetContent(propDataDics[id] == null ? id : propDataDics[id].BuffName, (propDataDics[id] == null ?   "" : propDataDics[id].BuffExplain )+ "\n<size=18>剩余时间：" + hour.ToString("00") + " : " + minutes.ToString("00") + " : " + seconds.ToString("00") + "</size>", id );

                //设置Buff倒计时显示
            }
            // Reaching zero removes the buff's icon and entries.
            StopTimer(id);
        }

        /// <summary>
        /// 停止计时
        /// </summary>
        /// <param name="id"></param>
        private void StopTimer(string id)
        {
            if (buffTimer.ContainsKey(id))
            {
                if (buffTimer[id] != null)
                    StopCoroutine(buffTimer[id]);
                buffTimer.Remove(id);
            }
            if (buffDics.ContainsKey(id))
                buffDics.Remove(id);
            if (buffIconTip.ContainsKey(id))
            {
                if (buffIconTip[id] != null)
                    Destroy(buffIconTip[id].gameObject);
                buffIconTip[id].CloseToolTip(id);
                buffIconTip.Remove(id);
            }
            if (propDataDics.ContainsKey(id))
                propDataDics.Remove(id);
            // With no countdowns left, the blink is killed in its completed state and the image is
            // hidden.
            if (buffTimer.Count <= 0)
            {
                sequence.Kill(true);
                sequence = null;
                buffImage.gameObject.SetActive(false);
            }
        }

        //buff状态动画
        private void DoAniBuffStatus()
        {
            buffImage.gameObject.SetActive(true);
            sequence = DOTween.Sequence();
            // Fades to half alpha over one second, then to clear over one second, and repeats.
            sequence.SetLoops(-1);//设置循环次数为-1(代表无限循环)
            sequence.Append(buffImage.DOFade(0.5f, 1));
            sequence.Append(buffImage.DOFade(0f, 1));
        }
    }
}
