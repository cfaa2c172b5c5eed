/*
 * Shows a multiple-choice question built from an ExaminationOtherTopicDate. Its answer key is a
 * plain string that may list several accepted answers separated by '|'. The base SetOtherTopicData
 * fills the panel and runs InitUI here. Grading compares the QuestionOptions selection with that
 * key. An optional page link loads into the browser shared through BeldeMexManager.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BeldeMex
{
    public class MC_OtherMC : TopicBase
    {
        public Transform imageOption;
        public QuestionOptions options;
        public RectTransform urlImage;

        protected override void Awake()
        {
            base.Awake();
        }

        /// <summary>
        /// Replaces the base InitUI without calling it, so no title clones are built or destroyed
        /// here. The option count comes from numberOptions, and false is passed where MC_SingleMC
        /// passes true.
        /// </summary>
        protected override void InitUI()
        {
            isTimer = true;
            imageOption.gameObject.SetActive(false);
            options.SetOptionCount(otherTopicData.numberOptions, false);

            if (otherTopicData.link == null || otherTopicData.link.Length == 0)
            {
                urlImage.gameObject.SetActive(false);
            }
            else
            {
                urlImage.gameObject.SetActive(true);
                // Double quotes are stripped from the link before loading, so a quoted value loads
                // as its bare text.
                ShowUrl(otherTopicData.link.Replace("\"", ""));
            }
        }

        public override bool IsRight()
        {
            bool result = false;
			
			// A key "A|C" accepts either A or C. Each part is compared whole with the selection,
			// so a selection of "A|C" itself does not match.
			if (otherTopicData.answer.Contains("|"))
			{
				foreach (string _ans in otherTopicData.answer.Split('|'))
				{
					if (_ans.Equals(options.GetSelfAnswer()))
                    {
                        result = true;
                        break;
					}
				}
			}
			else
			{
				result = otherTopicData.answer.Equals(options.GetSelfAnswer());
			}
                
            Debug.Log("isright: " + result);
            return result;
        }

        public override string GetAnswer()
        {
            Debug.Log("获取答案：" + options.GetSelfAnswer());
            return options.GetSelfAnswer();
        }

        public override void Close()
        {
            base.Close();
            // The browser is shared through BeldeMexManager, so it is stopped and hidden on close
            // or the page would stay on the next screen.
            BeldeMexManager.Get.Browser.Stop();
            BeldeMexManager.Get.browserImage.SetActive(false);
            Debug.Log("关闭网页：" + BeldeMexManager.Get.Browser.Url);
        }

        public override void StopTimer()
        {
            base.StopTimer();
            options.StopDo();
        }

        public override void StartTimer()
        {
            base.StartTimer();
            options.StartDo();
        }

        public override void SetAnswer()
        {
            answerText.text = "正确答案：" + otherTopicData.answer;
            // The answer link loads only after the user has chosen something; a null or empty
            // selection leaves the browser as it was.
            if (otherTopicData.rightLink != null && otherTopicData.rightLink.Length > 0 && options.GetSelfAnswer() != null && options.GetSelfAnswer()!="")
            {
                ShowUrl(otherTopicData.rightLink.Replace("\"", ""));
            }
        }

        public void ShowUrl(string Url)
        {
            Debug.Log("加载网页：" + Url);
            BeldeMexManager.Get.browserImage.SetActive(true);
            BeldeMexManager.Get.Browser.LoadURL(Url, true);
            Debug.Log("已加载网页：" + BeldeMexManager.Get.Browser.Url);
        }
    }
}
