/*
 * Common base for question panels. It fades a CanvasGroup in and out, counts the time limit down
 * each frame, builds title and option clones from the question data, and manages the OK and close
 * buttons. A caller passes data through SetTopicData or SetOtherTopicData; these show the panel
 * and call the virtual InitUI. Grading goes through IsRight and GetAnswer, and ShowAnswer fills
 * the answer text and reveals the close button three seconds later. Clones are tracked in addObjs
 * so the next base InitUI can destroy them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BeldeMex
{
    public class TopicBase : MonoBehaviour
    {
        /// <summary>
        /// Holds whichever panel ran Awake last, since every subclass's Awake overwrites it.
        /// </summary>
        private static TopicBase instance;
        public static TopicBase Instance
        {
            get
            {
                return instance;
            }
        }

        protected CanvasGroup canvasGroup;

        public TextMeshProUGUI titleText;
        public Image titleImage;
		public Text timeText;
		public Text answerText;
		protected bool isTimer;
        protected float timer;
        public List<GameObject> addObjs = new List<GameObject>();
        protected ExaminationTopicDate topicData;
        protected ExaminationOtherTopicDate otherTopicData;
        protected QB_Ver qb_Ver ;
        public GameObject _CloseBtn;
		public Button okBtn;
		public Button closeBtn;

        private bool isShow;
		protected virtual void Awake()
        {
            instance = this;
            canvasGroup = GetComponent<CanvasGroup>();
        }

        private Coroutine timerCoroutine;
		protected virtual void Update()
		{
			if (isTimer)
			{
				timer -= Time.deltaTime;

                // Splits the remaining seconds into hours, minutes and seconds: a timer of 3725.4
                // gives 1, 2 and 5 and shows "01:02:05".
                int h = (int)timer / 3600;
                int m = (int)(timer - h * 3600) / 60;
                int s = (int)(timer) % 60;
				timeText.text = h.ToString("00") + ":" + m.ToString("00") + ":" + s.ToString("00");
				// When time runs out, this submits through QuestionManager and clears isTimer, so
				// the submit fires once rather than every frame.
				if (timer <= 0)
				{
                    UnityUISingleton<QuestionManager>.Instance.OnSubmitButtonClicked(true);
                    isTimer = false;
				}
			}

			if (isShow)
			{
				// Enter acts as the close button, but only while that button is visible, which the
				// delay in ShowAnswer controls.
				if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
				{
					if (closeBtn.gameObject.activeSelf)
					{
						closeBtn.onClick?.Invoke();
					}
				}
			}
		}

		public virtual void SetTopicData(ExaminationTopicDate data, QB_Ver _ver)
        {
            Show();
            this.topicData = data;
            this.qb_Ver = _ver;
            timer = topicData.estimatedTime;
            // The title image row and the title text serve as templates for clones. They are
            // hidden so that only the clones made in InitUI show.
            titleImage.transform.parent.gameObject.SetActive(false);
            titleText.gameObject.SetActive(false);
            InitUI();

			// Moves the answer text after the newly added clones so it is laid out below them.
			answerText.transform.SetAsLastSibling();
        }

        public virtual void SetOtherTopicData(ExaminationOtherTopicDate data)
        {
            Show();
            otherTopicData = data;
            timer = otherTopicData.estimatedTime;
            titleImage.transform.parent.gameObject.SetActive(false);
            titleText.gameObject.SetActive(false);
            InitUI();

            answerText.transform.SetAsLastSibling();
        }

        protected virtual void SetTitle()
        {
            foreach (string itemTitle in topicData.single.title)
            {
                // A title part containing an img tag is decoded as a base64 image; any other part
                // becomes a text clone.
                if (itemTitle.Contains("<img>") || itemTitle.Contains("</img>"))
                {
                    Image image = Instantiate(titleImage.transform, titleImage.transform.parent).GetComponent<Image>();
                    // Re-activates the shared parent that SetTopicData hid, so the image row
                    // appears once it holds a clone.
                    image.transform.parent.gameObject.SetActive(true);
                    image.sprite = Tools.Base64StringToSprite(itemTitle);
                    addObjs.Add(image.gameObject);
                }
                else
                {
					TextMeshProUGUI itemText = Instantiate(titleText.transform, titleText.transform.parent).GetComponent<TextMeshProUGUI>();
					itemText.gameObject.SetActive(true);
					itemText.text = Tools.GetExamTitle(new List<string> { itemTitle });
					addObjs.Add(itemText.gameObject);
                }
            }
        }

		protected virtual void SetTxtOptions()
		{
			foreach (ExaminationOptionDate itemOp in topicData.single.options)
			{
				TextMeshProUGUI itemText = Instantiate(titleText.transform, titleText.transform.parent).GetComponent<TextMeshProUGUI>();
				itemText.gameObject.SetActive(true);
				// Option ids must be integers, since int.Parse throws on any other text.
				itemText.text = Tools.NumberToChar(int.Parse(itemOp.id)) + ". " + Tools.GetExamTitle(new List<string> { itemOp.op });
				addObjs.Add(itemText.gameObject);
			}
		}

		protected virtual void SetImgOptions(Transform optionPrefab)
		{
			foreach (ExaminationOptionDate itemOp in topicData.single.options)
			{
				Transform itemImage = Instantiate(optionPrefab, optionPrefab.parent);
				itemImage.gameObject.SetActive(true);
				itemImage.GetComponentInChildren<TextMeshProUGUI>().text = Tools.NumberToChar(int.Parse(itemOp.id)) + ".";
                itemImage.GetComponentInChildren<Image>().sprite = Tools.Base64StringToSprite(itemOp.op);
                addObjs.Add(itemImage.gameObject);
			}
        }

		public QB_Ver GetQB_Ver()
		{
            return qb_Ver;
        }

        public ExaminationTopicDate GetTopic()
        {
            return topicData;
        }
		public ExaminationOtherTopicDate GetOtherTopic()
		{
			return otherTopicData;
		}

		protected virtual void InitUI()
        {
			isTimer = true;

            // Destroys the clones of the previous question before SetTitle builds new ones.
            if (addObjs.Count > 0)
            {
                for (int i = 0; i < addObjs.Count; i++)
                {
                    Destroy(addObjs[i]);
                }
            }

            SetTitle();
        }

        public virtual void Show()
        {
            // Stopping by name cancels a pending LookAnswerTimer started by ShowAnswer, so an
            // earlier question's close button does not appear on this one.
            StopCoroutine("LookAnswerTimer");
            canvasGroup.alpha = 1;
            canvasGroup.interactable = true;
            canvasGroup.blocksRaycasts = true;

            answerText.text = "";

			okBtn.gameObject.SetActive(true);
            Debug.Log("close按钮：关闭");
			closeBtn.gameObject.SetActive(false);
			_CloseBtn.SetActive(true);

			isShow = true;
		}

        public virtual void Close()
        {
            isTimer = false;
            canvasGroup.alpha = 0;
            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = false;

            UnityUISingleton<QuestionManager>.Instance.Close();
			isShow = false;
		}

        public virtual void StopTimer()
        {
            isTimer = false;
		}

		public virtual void StartTimer()
		{
			isTimer = true;
		}

		public virtual void OnOkClicked()
        {
			
		}

        public virtual bool IsRight()
        {
            return false;
        }

		public virtual string GetAnswer()
		{
            return "";
		}

		public virtual void SetAnswer()
        {
			answerText.text = "【题目详解】\n";
			answerText.text += "正确答案：" + string.Join(" ", topicData.single.answers) + "\n";
			answerText.text += string.Join("；", topicData.single.analysis);

			_CloseBtn.SetActive(false);
        }

        public virtual void ShowAnswer()
        {
			//显示答案，控制按钮
			_CloseBtn.SetActive(false);
			okBtn.gameObject.SetActive(false);

            //设置题目显示
			SetAnswer();

			//用协程控制几秒之后才可以关闭，IEnumerator，yield相当于挂起
			Debug.Log("显示答案，开始协程");
			StartCoroutine("LookAnswerTimer");
		}

		IEnumerator LookAnswerTimer()
		{
			yield return new WaitForSeconds(3);
            Debug.Log("close按钮：打开");
			closeBtn.gameObject.SetActive(true);
		}

		public int GetSpendTime()
		{
            // Seconds used so far, clamped at zero: an estimatedTime of 60 with 42.7 left gives
            // 17.
            return Mathf.Max(0, (int)(topicData.estimatedTime - timer));
		}

		public int GetOtherSpendTime()
		{
			return Mathf.Max(0, (int)(otherTopicData.estimatedTime - timer));
		}
	}
}
