/*
 * Base for the word-question panels. It shows and hides the panel through its CanvasGroup and runs
 * a countdown that submits through QuestionManager when it reaches zero. It also switches the
 * buttons from answering to review. A subclass overrides Show to set TIMER and timer, fills
 * answerText in SetAnswerDetails, and reports results through GetSpendTime and GetWordScore. The
 * usual order is Show, then answering while isTimer is set, then ShowAnswer, then Close.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BeldeMex
{
    /// <summary>
    /// 单词题库基本类
    /// </summary>
    public class WordQuestionBase : MonoBehaviour
    {
        /// <summary>
        /// Full time allowed for the current question in seconds; subclasses overwrite it in Show,
        /// and GetSpendTime subtracts the remaining timer from it.
        /// </summary>
        protected float TIMER = 10f;
        protected WordData.WordObj wordObj;

        protected WordScore wordScore;

        //计时器
        public Text timeText;

        protected CanvasGroup canvasGroup;

        public float timer;

        public bool isTimer;

        public GameObject _CloseBtn;

        public Button okBtn;

        public Button closeBtn;

        public Text answerText;

        /// <summary>
        /// 是否显示中
        /// </summary>
        protected bool isShow = false;

        virtual protected void Awake()
        {
            // Needs a CanvasGroup on the same object, because Show and Close drive visibility and
            // input only through it.
            canvasGroup = GetComponent<CanvasGroup>();
        }

        private void Start()
        {

        }

        virtual protected void Update()
        {
            //计时器
            if (isTimer)
            {
                // Counts down while isTimer is set; with 75.4 seconds left the display reads
                // 00:01:15.
                timer -= Time.deltaTime;
                int hour = (int)(timer / 3600);
                int minute = (int)((timer - hour * 3600) / 60);
                int second = (int)(timer % 60);
                timeText.text = hour.ToString("00") + ":" + minute.ToString("00") + ":" + second.ToString("00");
                // Reaching zero submits through QuestionManager with the argument true; this check
                // runs on every frame while isTimer stays set.
                if (timer <= 0)
                {
                    UnityUISingleton<QuestionManager>.Instance.OnSubmitButtonClicked(true);
                }
            }
        }

        /// <summary>
        /// 显示题库
        /// </summary>
        virtual public void Show(WordScore word)
        {
            _CloseBtn.SetActive(true);
            canvasGroup.alpha = 1f;
            canvasGroup.interactable = true;
            canvasGroup.blocksRaycasts = true;
            // Subclasses set TIMER and timer after this call; the whole Show call returns before
            // any Update reads them.
            isTimer = true;
            answerText.text = "";
            closeBtn.gameObject.SetActive(false);
            okBtn.gameObject.SetActive(true);
            isShow = true;
            Debug.Log("单词题库，开始计时：" + isTimer);
        }

        /// <summary>
        /// 关闭题库
        /// </summary>
        virtual public void Close()
        {
            isTimer = false;
            UnityUISingleton<QuestionManager>.Instance.Close();
            canvasGroup.alpha = 0f;
            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = false;
            isShow = false;
        }


        /// <summary>
        /// 停止计时
        /// </summary>
        virtual public void StopTimer()
        {
            isTimer = false;
        }

        virtual public void SetAnswerDetails()
        {

        }


        /// <summary>
        /// Switches to review: the timer stops, _CloseBtn and okBtn are hidden, the subclass fills
        /// answerText, and closeBtn appears three seconds later through LookAnswerTimer.
        /// </summary>
        virtual public void ShowAnswer()
        {
            isTimer = false;
            _CloseBtn.SetActive(false);
            okBtn.gameObject.SetActive(false);
            SetAnswerDetails();
            StartCoroutine(LookAnswerTimer());
        }


        /// <summary>
        /// 查看答案倒计时
        /// </summary>
        /// <returns></returns>
        IEnumerator LookAnswerTimer()
        {
            yield return new WaitForSeconds(3);
            closeBtn.gameObject.SetActive(true);
        }


        /// <summary>
        /// 花费时间
        /// </summary>
        /// <returns></returns>
        virtual public int GetSpendTime()
        {
            // Both values are truncated before subtracting: with TIMER 18 and 7.6 seconds left
            // this gives 18 - 7 = 11.
            return (int)TIMER - (int)timer;
        }

        /// <summary>
        /// 获取分数
        /// </summary>
        /// <returns></returns>
        virtual public WordScore GetWordScore()
        {
            return wordScore;
        }
    }
}
