/*
 * Speaking question: the word is shown, the player records it, and the speech engine's overall
 * score goes into wordScore.score. Show registers CallBack with PKAiEngineManager and disables
 * okBtn. OnRecordBtnEvent starts the engine with a time limit and StartTimer starts the countdown
 * ring. OnStopBtnEvent or reaching the limit ends it. okBtn turns on once CallBack delivers a
 * score.
 */
using UnityEngine;
using UnityEngine.UI;
using AILayer.AiEngine;

namespace BeldeMex
{
    /// <summary>
    /// 语音题库题目
    /// </summary>
    public class WordQuestion_SW : WordQuestionBase
    {
        public Text wordText;
        public Button recordBtn, stopBtn;
        public Image recordTimeerImage;

        /// <summary>
        /// 每个单词可以读的时间
        /// </summary>
        private float recordTime;

        /// <summary>
        /// 录制计时器
        /// </summary>
        private float recordTimer;

        /// <summary>
        /// 可以操作录制
        /// </summary>
        private bool isRecording;

        public override void Show(WordScore word)
        {
            base.Show(word);
            // Here timer counts up from zero as elapsed time, and Update does not call the base
            // countdown, so this question never submits on its own.
            timer = 0f;
            wordScore = word;
            wordText.text = word.word;
            // Each Show points the engine's callback at this panel.
            PKAiEngineManager.Get.DOCallBack = CallBack;
            isRecording = false;
            okBtn.interactable = false;
        }

        protected override void Update()
        {
            //计时器
            if (isTimer)
            {
                timer += Time.deltaTime;
                int hour = (int)(timer / 3600);
                int minute = (int)((timer - hour * 3600) / 60);
                int second = (int)(timer % 60);
                timeText.text = hour.ToString("00") + ":" + minute.ToString("00") + ":" + second.ToString("00");
            }
            if (isRecording)
            {
                // The ring drains from full to empty, so after 0.5 of 2 seconds fillAmount is
                // 0.75; at the limit recording stops and the fill update is skipped.
                recordTimer += Time.deltaTime;
                if (recordTimer >= recordTime)
                {
                    OnStopBtnEvent();
                    return;
                }
                recordTimeerImage.fillAmount = 1f - recordTimer / recordTime;
            }
        }

        /// <summary>
        /// 开始录音
        /// </summary>
        public void OnRecordBtnEvent()
        {
            okBtn.interactable = false;
            // Two seconds by default; words longer than ten characters get Length / 5 with integer
            // division, so 13 characters give 2 and 20 give 4.
            recordTime = 2f;
            if (wordScore.word.Length > 10)
            {
                recordTime = wordScore.word.Length / 5;
            }
            recordTimer = 0;
            // With no microphone the panel closes, a tip is shown and no recording starts.
            if (Microphone.devices.Length == 0)
            {
                Close();
                UnityUISingleton<SHTipManager>.Instance.Show();
                UnityUISingleton<SHTipManager>.Instance.SetTipContent("提示", "没有检测到麦克风");
                UnityUISingleton<SHTipManager>.Instance.SetTipButtons(false, null, true, UnityUISingleton<SHTipManager>.Instance.Close);
                return;
            }
            // StartTimer is handed to the engine; when it is called it hides the record button,
            // shows the ring and starts counting.
            PKAiEngineManager.Get.StartRecord(Tools.RemoveSentensSymbol(wordScore.word), RecordType.WORD, recordTime, StartTimer);
        }

        /// <summary>
        /// 开始录制
        /// </summary>
        private void StartTimer()
        {
            recordBtn.gameObject.SetActive(false);
            recordTimeerImage.gameObject.SetActive(true);
            recordTimeerImage.fillAmount = 1f;
            isRecording = true;
        }

        /// <summary>
        /// 结束录制
        /// </summary>
        public void OnStopBtnEvent()
        {
            // Stops the local countdown before asking the engine to stop; the score arrives later
            // through CallBack.
            isRecording = false;
            recordTimeerImage.gameObject.SetActive(false);
            PKAiEngineManager.Get.StopRecord();
        }

        private void CallBack()
        {
            Debug.Log("口语分数：" + PKAiEngineManager.Get.Overall);
            // The score is stored on wordScore, and the record button and okBtn are enabled again
            // so the player can retry or submit.
            wordScore.score = PKAiEngineManager.Get.Overall;
            recordBtn.gameObject.SetActive(true);
            okBtn.interactable = true;
        }

        /// <summary>
        /// 花费时间
        /// </summary>
        /// <returns></returns>
        public override int GetSpendTime()
        {
            // Reports the length of the last recording in whole seconds, not the question timer.
            return (int)recordTimer;
        }

        /// <summary>
        /// 获取分数
        /// </summary>
        /// <returns></returns>
        public float GetScore()
        {
            return wordScore.score;
        }

    }
}
