/*
 * Listen-and-write question: the word's audio plays and the player types the word. Show sets the
 * time limit, loads the tip and the clip, and resets the input field. IsRight compares the typed
 * text with the word, and StopTimer locks the field.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BeldeMex
{
    /// <summary>
    /// 听音写词
    /// </summary>
    public class WordQuestion_LW : WordQuestionBase
    {

        public Button listenBtn;
        public InputField inputField;

        [SerializeField]
        private AudioClip wordClip;

        //提示
        public Text tipText;

        protected override void Update()
        {
            base.Update();
            // Enter submits only while the panel is showing.
            if (Input.GetKeyDown(KeyCode.Return)&&isShow)
            {
                UnityUISingleton<QuestionManager>.Instance.OnSubmitButtonClicked();
            } 
        }


        public override void Show(WordScore word)
        {
            base.Show(word);
            wordScore = word;
            //出题时间
            if (word.word.Length <= 5)
            {
                // Up to five characters give 18 seconds, longer words three per character, so a
                // ten-letter word gets 30.
                TIMER = 18f;
            }
            else
            {
                TIMER = word.word.Length * 3;
            }
            timer = TIMER;
            // Cleared so the listen button stays silent until this word's clip has loaded.
            wordClip = null;

            SetTipInfo();

            //获取单词音频
            LoadAudioClip();

            //重置控件
            SetInputFieldEvent();
        }

        /// <summary>
        /// 设置输入框事件
        /// </summary>
        private void SetInputFieldEvent()
        {
            okBtn.interactable = false;
            inputField.text = "";
            inputField.interactable = true;
            // Old listeners are removed first; without this, each Show would add another handler
            // to the same field.
            inputField.onValueChanged.RemoveAllListeners();
            inputField.onValueChanged.AddListener((value) =>
            {
                // okBtn can be pressed only while the field holds text.
                okBtn.interactable = value.Length > 0;
            });
            inputField.Select();
        }

        /// <summary>
        /// 设置提示文本
        /// </summary>
        private void SetTipInfo()
        {
            tipText.text = "";
            tipText.gameObject.SetActive(false);
            // The tip is the first non-empty of c1, c2 and c3 and starts hidden.
            WordData.WordObj _word = Data.FindMasterWordByMySQL(wordScore.word);
            if (_word != null)
            {
                if (!string.IsNullOrEmpty(_word.c1)) { tipText.text = _word.c1; return; }
                if (!string.IsNullOrEmpty(_word.c2)) { tipText.text = _word.c2; return; }
                if (!string.IsNullOrEmpty(_word.c3)) { tipText.text = _word.c3; return; }
            }
        }


        /// <summary>
        /// 单词提示
        /// </summary>
        public void OnTipBtnEvent()
        {
            tipText.gameObject.SetActive(!tipText.gameObject.activeSelf);
        }

        private void LoadAudioClip()
        {
            // On success the clip is stored and played at once; on failure wordClip stays null.
            StartCoroutine(WebTools.LoadWordAudio(Tools.RemoveSymbol_WordChecker(wordScore.word), (result, clip) =>
            {
                if (result)
                {
                    this.wordClip = clip;
                    OnListenBtnEvent();
                }
                else
                {
                    Debug.Log("获取单词音频失败");
                }
            }));
        }


        /// <summary>
        /// 监听
        /// </summary>
        public void OnListenBtnEvent()
        {
            if (wordClip == null)
            {
                return;
            }
            AudioController.Instance.PlayByClip(wordClip);
        }

        public override void SetAnswerDetails()
        {
            base.SetAnswerDetails();
            //正确答案
            answerText.text = "正确答案：\n" + wordScore.word;
        }

        public bool IsRight()
        {
            // An exact, case-sensitive match, so extra spaces or a different case count as wrong.
            return inputField.text == wordScore.word;
        }


        /// <summary>
        /// 停止计时
        /// </summary>
        public override void StopTimer()
        {
            base.StopTimer();
            // The field is locked as well, so no typing is possible once the timer stops.
            inputField.interactable = false;
        }  
    }
}
