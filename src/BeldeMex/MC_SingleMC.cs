/*
 * Shows a single-answer question built from an ExaminationTopicDate. The base InitUI builds the
 * title, and this class adds one clone per option, as text or as an image. It then sizes
 * QuestionOptions to the option count and grades the selection against the answers list. Optional
 * page links use the browser shared through BeldeMexManager, which Close stops and hides.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BeldeMex
{
    public class MC_SingleMC : TopicBase
    {
		public Transform imageOption;
		public QuestionOptions options;
        public RectTransform urlImage;


		protected override void Awake()
        {
            base.Awake();
        }

        protected override void InitUI()
        {
            base.InitUI();

            imageOption.gameObject.SetActive(false);

            imageOption.gameObject.SetActive(false);

			// Any optionsType other than "TXT" is treated as image options, whose op fields are
			// decoded as base64 sprites.
			if (topicData.single.optionsType=="TXT")
			{
                SetTxtOptions(); 
            }
            else
            {
                SetImgOptions(imageOption);
            }
            options.SetOptionCount(topicData.single.options.Count, true);

            StartCoroutine(Tools.UpdateLayout(titleText.transform.parent.GetComponent<RectTransform>()));

            if (topicData.link == null || topicData.link.Length == 0)
            {
                urlImage.gameObject.SetActive(false);
            }
            else
            {
                urlImage.gameObject.SetActive(true);
                ShowUrl(topicData.link.Replace("\"", ""));
            }
        }

        public override bool IsRight()
        {
            bool result = false;

            // The answer is right when the selection equals any entry of answers: with answers
            // ["2", "3"], either "2" or "3" passes.
            result = topicData.single.answers.Contains(options.GetSelfAnswer());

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
            BeldeMexManager.Get.Browser.Stop();
            BeldeMexManager.Get.browserImage.SetActive(false);
            Debug.Log("关闭网页："+ BeldeMexManager.Get.Browser.Url);
        }

        public override void StopTimer()
        {
            base.StopTimer();

            options.StopDo();
        }

		public override void SetAnswer()
		{
			answerText.text = "";
			List<string> nums = new List<string>();
			foreach (string item in topicData.single.answers)
			{
                // Answers are numeric option ids, and 64 + id maps 1 to 65, 'A', so ["1", "3"]
                // shows as "A C". Entries that do not parse as int are dropped.
                if (int.TryParse(item,out int num))
				{
					nums.Add(char.ConvertFromUtf32(64 + num).ToUpper());
				}
			}
			answerText.text += "正确答案：" + string.Join(" ", nums);

            // This screen is filled through SetTopicData, which carries no answer link, so
            // otherTopicData is unset here and no link is shown.
            if (otherTopicData?.rightLink != null && otherTopicData.rightLink.Length > 0 && options.GetSelfAnswer() != null && options.GetSelfAnswer() != "")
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
