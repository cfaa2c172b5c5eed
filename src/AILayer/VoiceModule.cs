/*
 * Drives a Unity panel for pronunciation practice: playing the model audio, recording the learner
 * under a time limit, stopping, replaying, and showing the returned scores. isClick locks the
 * buttons during each action. It is released by the CloseTime coroutine after the audio length, by
 * onStopButtonClicked, or by OnEnable. While _isRecording is set, Update adds to recordTime, and
 * replay later uses that as the playback length. A recording start sets _isCalculating, and
 * stopping shows _waitCover. Both stay on until one of the onReturn… handlers runs, so the wait
 * cover built in Start must exist before any stop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CP.ProChart;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace AILayer
{
    public class VoiceModule : MonoBehaviour
    {
        public GameObject content;
        public BarChart wordBar;
        public Text wordScoreText;
        public Text wordSpokenText;
        public GameObject iPAPanel;
        public GameObject recordButton;
        public GameObject stopButton;
        public GameObject modelButton;
        public GameObject modelStopButton;
        public GameObject replayButton;
        public GameObject replayStopButton;
        public bool ipaAvailable = false;
        public SuperScrollView.LoopListView2 dictionarySV;

        /// <summary>
        /// These lists are never read here. They are passed, together with content and iPAPanel, to
        /// CoreEngine.Get.SetIpaBar on every refresh, so the same instances persist between
        /// refreshes.
        /// </summary>
        private List<Text> barXLabels = new List<Text>();
        private List<string> barXipas = new List<string>();
        /// <summary>
        /// The record and result handlers assign this field directly, so the log lines in the
        /// IsCalculating setter only appear when other code goes through the property.
        /// </summary>
        public bool _isCalculating = false;

        public bool IsCalculating
        {
            get => _isCalculating;
            set
            {
                _isCalculating = value;
                if (value)
                {
                    Debug.Log("正在计算分数");
                }
                else
                {
                    Debug.Log("计算完成");
                }
            }
        }

        /// <summary>
        /// Replaced in OnEnable with the AudioController on the game controller object;
        /// onModelButtonClicked plays through it but reads the clip length from
        /// AudioController.Instance.
        /// </summary>
        public AudioController audioController;

        /// <summary>
        /// 正在加载页面
        /// </summary>
        public GameObject _waitCover;

        /// <summary>
        /// 开始录音的时长
        /// </summary>
        public float recordTime = 0;

        /// <summary>
        /// 是否正在录音
        /// </summary>
        [SerializeField]
        protected bool _isRecording;

        public bool IsRecording
        {
            get => _isRecording;
            set => _isRecording = value;
        }

        /// <summary>
        /// 是否正在点击
        /// 解决点击过快bug
        /// </summary>
        public bool isClick = false;


        /// <summary>
        /// Looked up in Start as a child of the parent named "NextButton". If that child is absent,
        /// the lookup throws and the catch leaves this null, which makes onStopButtonClicked skip
        /// the mask change.
        /// </summary>
        private GameObject nextButton;

        private void Awake()
        {
            // Registers the game controller's AudioSource as the recorder on the AiEngineManager
            // singleton and clears any earlier replay clip whenever this component wakes.
            Singleton<AiEngineManager>.Instance.AudioRecorder =
                GameObject.Find(Constants.objGameController).GetComponent<AudioSource>();
            Singleton<AiEngineManager>.Instance.ReplayClip = null;
        }


        private void Start()
        {
            CreateWaitCover();
            try
            {
                nextButton = transform.parent.Find("NextButton").gameObject;
            }
            catch (Exception e)
            {
                // ignored
            }
        }

        private void Update()
        {
            // recordTime therefore measures the real time between a record start and the stop that
            // clears _isRecording, not the planned limit.
            if (_isRecording)
            {
                recordTime += Time.deltaTime;
            }
        }

        /// <summary>
        /// 面板启动,初始化
        /// </summary>
        private void OnEnable()
        {
            // Resets every lock and flag each time the panel is shown, so a panel disabled
            // mid-action does not come back with its buttons still locked.
            isClick = false;
            recordTime = 0;
            _isRecording = false;
            _isCalculating = false;
            var controller = GameObject.Find(Constants.objGameController);
            audioController = controller.GetComponent<AudioController>();
        }

        private void OnDisable()
        {
        }
        

        /// <summary>
        /// 生成等待界面
        /// </summary>
        private void CreateWaitCover()
        {
            // Built only once. The prefab is loaded from Resources at pathPrefabRes + "WaitCover"
            // and parented to the object named "Canvas" with its local layout kept. It is moved to
            // the last sibling so it draws over the other children, then hidden until a stop shows
            // it.
            if (_waitCover == null)
            {
                GameObject canvas = GameObject.Find("Canvas");
                string address = Constants.pathPrefabRes + "WaitCover";
                _waitCover = Instantiate(Resources.Load<GameObject>(address));
                _waitCover.transform.SetParent(canvas.transform, false);
                _waitCover.transform.SetAsLastSibling();
                _waitCover.SetActive(false);
            }
        }

        /// <summary>
        /// 听范读单词
        /// 听范读句子
        /// 点击MODEL的View
        /// </summary>
        public virtual void onModelButtonClicked()
        {
            // A null modelButton disables the model playback entirely.
            if (!isClick && modelButton != null)
            {
                audioController.PlayWordSound(Chivox.SentText);
                isClick = true;
                // The length is read from AudioController.Instance's source right after
                // PlayWordSound, so it is the clip that call left there. That length both unlocks
                // isClick through CloseTime and sets the pie timer on the button's parent.
                float time = AudioController.Instance.AudioSource.clip.length;
                StartCoroutine(CloseTime(time));
                RecordTools.SetTime(time, modelButton.transform.parent.GetComponent<PieChart>(), () => { });
            }
        }


        /// <summary>
        /// 视唱单词
        /// or
        /// 视唱句子评测视
        /// </summary>
        public virtual void onRecordButtonClicked()
        {
            if (!isClick)
            {
                // With no microphone, a confirm dialog is shown whose button only hides it, and
                // nothing is locked or started.
                if (Microphone.devices.Length == 0)
                {
                    CoreEngine.Get.ConfirmDialog("未检测到麦克风，请连接麦克风",
                        new UnityAction(() => { CoreEngine.Get.confirmDialog.SetActive(false); }),
                        () => { });
                    return;
                }

                _isCalculating = true;

                stopButton.SetActive(true);
                recordButton.SetActive(false);
                // Integer division on the text length. Up to 14 characters this gives 2 s, and 23
                // characters give 4 s. recordTime starts at 0 and only counts elapsed time.
                float time = 2;
                if (Chivox.SentText.Length > 10)
                {
                    time = Chivox.SentText.Length / 5;
                }

                recordTime = 0;
                _isRecording = true;
                isClick = true;
                // The callback starts the pie timer on the stop button's parent with
                // onStopButtonClicked as its completion, so the recording stops by itself when the
                // limit runs out.
                Chivox.StartRecord(Chivox.SentText, AiEngine.RecordType.WORD, time, () =>
                {
                    RecordTools.SetTime(time, stopButton.transform.parent.GetComponent<PieChart>(),
                        onStopButtonClicked);
                });
                // The null-conditional call skips the secondary microphone capture when no
                // UseMicrophone instance exists.
                UseMicrophone.Instance?.StartRecord(Chivox.GetAudioClip());
            }
        }

        /// <summary>
        /// 句子评测
        /// </summary>
        /// <param name="recordType"></param>
        /// <param name="content"></param>
        public virtual void onRecordButtonClicked(AiEngine.RecordType recordType, string content)
        {
            if (!isClick)
            {
                if (Microphone.devices.Length == 0)
                {
                    CoreEngine.Get.ConfirmDialog("未检测到麦克风，请连接麦克风",
                        new UnityAction(() => { CoreEngine.Get.confirmDialog.SetActive(false); }),
                        () => { });
                    return;
                }

                _isCalculating = true;

                stopButton.SetActive(true);
                recordButton.SetActive(false);
                recordTime = 0;
                _isRecording = true;
                isClick = true;
                // content only sets the time limit here; the evaluated text passed to StartRecord
                // is still Chivox.SentText.
                var time = Tools.GetRecordTime(content, false);
                Chivox.StartRecord(Chivox.SentText, recordType, time, () =>
                {
                    RecordTools.SetTime(time, stopButton.transform.parent.GetComponent<PieChart>(), onStopButtonClicked);
                });
                UseMicrophone.Instance?.StartRecord(Chivox.GetAudioClip());
            }
        }
        
        /// <summary>
        /// 单词评测
        /// </summary>
        /// <param name="recordType"></param>
        /// <param name="content"></param>
        public virtual void onRecordButtonClicked(AiEngine.RecordType recordType, string content,float time)
        {
            if (!isClick)
            {
                if (Microphone.devices.Length == 0)
                {
                    CoreEngine.Get.ConfirmDialog("未检测到麦克风，请连接麦克风",
                        new UnityAction(() => { CoreEngine.Get.confirmDialog.SetActive(false); }),
                        () => { });
                    return;
                }

                _isCalculating = true;

                stopButton.SetActive(true);
                recordButton.SetActive(false);
                recordTime = 0;
                _isRecording = true;
                isClick = true;
                // The caller supplies the limit directly, unlike the other overloads, which derive
                // it from text.
                Chivox.StartRecord(Chivox.SentText, recordType, time, () =>
                {
                    RecordTools.SetTime(time, stopButton.transform.parent.GetComponent<PieChart>(), onStopButtonClicked);
                });
                UseMicrophone.Instance?.StartRecord(Chivox.GetAudioClip());
            }
        }

        /// <summary>
        /// 章节评测
        /// </summary>
        public virtual void onRecordButtonClicked(AiEngine.RecordType recordType, List<string> listSentence)
        {
            if (!isClick)
            {
                if (Microphone.devices.Length == 0)
                {
                    CoreEngine.Get.ConfirmDialog("未检测到麦克风，请连接麦克风",
                        new UnityAction(() => { CoreEngine.Get.confirmDialog.SetActive(false); }),
                        () => { });
                    return;
                }

                _isCalculating = true;

                stopButton.SetActive(true);
                recordButton.SetActive(false);
                recordTime = 0;
                _isRecording = true;
                isClick = true;

                // The limit is the longest GetRecordTime among the sentences; for example,
                // sentence times 3, 5 and 4 give 5. An empty list keeps the default of 2 seconds.
                float time = 2;

                if (listSentence.Count > 0)
                {
                    time = Tools.GetRecordTime(listSentence[0], false);
                    for (int i = 0; i < listSentence.Count; i++)
                    {
                        float sentenceTime = Tools.GetRecordTime(listSentence[i], false);
                        if (sentenceTime > time)
                        {
                            time = sentenceTime;
                        }
                    }
                }

                // The whole sentence list is handed over at once, all sharing that single limit.
                Chivox.ChooseSentenceRecord(listSentence, time, () =>
                {
                    RecordTools.SetTime(time, stopButton.transform.parent.GetComponent<PieChart>(), onStopButtonClicked);
                });
                UseMicrophone.Instance?.StartRecord(Chivox.GetAudioClip());
            }
        }

        /// <summary>
        /// 停止录制
        /// </summary>
        public virtual void onStopButtonClicked()
        {
            try
            {
                // The UI is reset before the engine is stopped. Any exception is only logged, and
                // the remaining steps after it are skipped.
                recordButton.SetActive(true);
                stopButton.SetActive(false);
                _isRecording = false;
                isClick = false;
                if (nextButton)
                {
                    // Hides the mask graphic under the next button once a recording has been
                    // stopped.
                    nextButton.GetComponentInChildren<Mask>().showMaskGraphic = false;
                }

                RecordTools.StopTime();
                // The cover stays visible until onReturnValueReceived, onReturnSentenceReceived or
                // onReturnParagraphReceived hides it.
                _waitCover.SetActive(true);
                Chivox.StopRecord(null);
                
                UseMicrophone.Instance?.StopRecord();
            }
            catch (Exception e)
            {
                LogManager.Log("error: " + e);
            }
        }

        /// <summary>
        /// 听录音
        /// </summary>
        public void onReplayButtonClicked()
        {
            // recordTime stays 0 until a recording has run, so replay is refused before the first
            // recording; after one, the lock and the pie timer last as long as that recording did.
            if (this.recordTime > 0 && !isClick && replayButton != null)
            {
                isClick = true;
                StartCoroutine(CloseTime(recordTime));
                RecordTools.SetTime(recordTime, replayButton.transform.parent.GetComponent<PieChart>(), () => { });
                Chivox.StartPlayback();
            }
        }

        /// <summary>
        /// 听录音
        /// </summary>
        public void OnReplayButtonClicked(AudioClip audio)
        {
            // Plays an explicit clip instead of the engine's playback, timing the lock by the
            // clip's own length.
            if (audio != null && audio.length > 0 && !isClick && replayButton != null)
            {
                isClick = true;
                StartCoroutine(CloseTime(audio.length));
                RecordTools.SetTime(audio.length, replayButton.transform.parent.GetComponent<PieChart>(),
                    () => { });
                AudioController.Instance.PlaySound(audio);
            }
        }

        /// <summary>
        /// 识别结束的返回值
        /// </summary>
        /// <param name="pWordScore"> 音频评估总分数 </param>
        /// <param name="pCharaList"> 音频直接的音素字符列表 </param>
        /// <param name="pScoreList"> 音频之间的音素分数列表 </param>
        public void onReturnValueReceived(float pWordScore, List<string> pCharaList, List<int> pScoreList)
        {
            // The result is written into the word bank entry for Chivox.SentText. The score is
            // truncated to int (87.6 becomes 87), the spoken count goes up by one, and ipaList is
            // rebuilt by pairing phoneme i with score i. pScoreList must hold at least as many
            // entries as pCharaList.
            WordBankData.WordBankObj wordObj = Data.GetWordBankObjStruct(Chivox.SentText);
            wordObj.score = (int) pWordScore;
            wordObj.saidtimes++;
            wordObj.ipaList.Clear();
            for (int i = 0; i < pCharaList.Count; i++)
            {
                WordBankData.WordBankObj.CharaObj charaObj = new WordBankData.WordBankObj.CharaObj();
                charaObj.chara = pCharaList[i];
                charaObj.score = pScoreList[i];
                wordObj.ipaList.Add(charaObj);
            }

            RefreshWord(wordObj);
            _waitCover.SetActive(false);
            _isCalculating = false;
            // When a dictionary list is attached, its visible rows are redrawn so they show the
            // new score.
            if (dictionarySV)
            {
                dictionarySV.RefreshAllShownItem();
            }
        }

        /// <summary>
        /// 一句评测分数list返回
        /// </summary>
        public virtual void onReturnSentenceReceived()
        {
            _waitCover.SetActive(false);
            _isCalculating = false;
        }

        /// <summary>
        /// 章节评测结果返回
        /// </summary>
        public virtual void onReturnParagraphReceived()
        {
            _waitCover.SetActive(false);
            _isCalculating = false;
        }

        /// <summary>
        /// 更新目标单词，得分和视谱次数
        /// </summary>
        /// <param name="wordObj"></param>
        public void RefreshWord(WordBankData.WordBankObj wordObj)
        {
            // Each display element is optional and is updated only when assigned. The phoneme bars
            // are rebuilt only when ipaList is not null.
            if (wordBar)
            {
                Tools.SetWordScoreBar(wordBar, wordObj.score);
            }

            if (wordScoreText)
            {
                wordScoreText.text = wordObj.score.ToString() + "/";
            }

            if (wordSpokenText)
            {
                wordSpokenText.text = wordObj.saidtimes.ToString();
            }


            if (wordObj.ipaList != null)
            {
                CoreEngine.Get.SetIpaBar(wordObj, content, barXLabels, barXipas, iPAPanel);
            }
        }

        /// <summary>
        /// Each call releases isClick after its own delay; an earlier running call is not cancelled
        /// and can release the lock sooner.
        /// </summary>
        protected IEnumerator CloseTime(float time)
        {
            yield return new WaitForSeconds(time);
            isClick = false;
        }
    }
}
