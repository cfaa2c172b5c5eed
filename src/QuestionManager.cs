/*
 * Runs a question panel that the player answers to attack a map chunk. Show(chunkid) stores the
 * chunk and calls SetMoldType, which picks a random subject and chooses between a word drill and
 * an other-subject bank question. GetTitle then loads the question and calls SetMoldType again
 * whenever a choice yields nothing. On submit, the score is posted, and AttackSuccess or
 * AttackFail applies the server reply: they update the chunk's HP, owner and buffs and the
 * player's gems locally and broadcast them through SHPhotonGameManager. ChunkID, moldType and
 * topic are shared by all these steps, so ChunkID must be set before SetMoldType runs.
 */
using System.Collections.Generic;
using System.Linq;
using LitJson;
using BeldeMex;
using UnityEngine;
using UnityEngine.UI;

public class QuestionManager : UnityUISingleton<QuestionManager>
{
    #region 字段

    public GameObject loadingObj;//加载界面
    public GameObject maskObj;//遮罩块

    /// <summary>
    /// Topic control currently on screen. ShowTopic or ShowOtherTopic sets it, and submitting,
    /// showing the answer and error reporting all use it.
    /// </summary>
    private TopicBase topic;

    /// <summary>
    /// Chunk under attack. Its SID is read when scores are saved, and the field is cleared after a
    /// capture.
    /// </summary>
    public string ChunkID = null;

    /// <summary>
    /// Kind of question that is active; it decides which control the submit and fail paths talk to.
    /// </summary>
    private MoldType moldType;

    public WordQuestionCtrl wordQuestionCtrl;
    #endregion
    void Start()
    {
        
    }

    void Update()
    {
    }

    /// <summary>
    /// Acts only when MainTaskManager reports no task; otherwise nothing is chosen or loaded. Each
    /// call starts again from OTHERQUESTIONBANK, so a WORD choice from an earlier call does not
    /// carry over.
    /// </summary>
    private void SetMoldType()
    {
        //判断是否有任务
        if (!MainTaskManager.Instance.IsHas)
        {
            moldType = MoldType.OTHERQUESTIONBANK;
            var _arrOption = UnitySingle<OtherQuestionBankManager>.Instance.otherConfigData.other;
            var _subjectIDs = new List<int>(_arrOption.Select(_config => _config.subjectId));
            // When no configured subjects are left, the panel closes and a tip appears whose
            // second button opens the task screen.
            if (_subjectIDs == null || _subjectIDs.Count <= 0)
            {
                Close(false, false);
                UnityUISingleton<SHTipManager>.Instance.Show();
                UnityUISingleton<SHTipManager>.Instance.SetTipContent("提示", "所选内容已完成，请重新选择");
                UnityUISingleton<SHTipManager>.Instance.SetTipButtons(true, () =>
                {
                    UnityUISingleton<SHTipManager>.Instance.Close();
                }, true, () =>
                {
                    UnityUISingleton<SHTipManager>.Instance.Close();
                    UnityUISingleton<UIContentManager>.Instance.OpenTask();
                });
                return;
            }
            // Random.Range with int arguments excludes the upper bound, so any index from 0 to
            // Count-1 can be drawn.
            int subjectid = _subjectIDs[Random.Range(0, _subjectIDs.Count)];
            // For English a word drill takes priority, and otherwise the question bank is used
            // only if it was ticked.
            if (subjectid == (int)Constants.Subject.English)
            {
                Debug.Log("随机英语科目");
                if (UnityUISingleton<OptionalBookManager>.Instance.IsHasWordType() && UnitySingle<WordQuestionManager>.Instance.IsHaveWord())
                {
                    Debug.Log("有单词--------------------------------------先出单词");
                    moldType = MoldType.WORD;
                }
                else
                {
                    Debug.Log("<color=yellow>没有单词-----------------------判断是否可以出英语题库</color>");
                    if (!UnityUISingleton<OptionalBookManager>.Instance.questionTypes.Contains(QuestionType.QuestionBank))
                    {
                        Debug.Log("<color=red>没有勾选题库-----------------------不可以出英语题库</color>");
                        // English is dropped from this local list only, and a replacement is drawn
                        // from the subjects that remain; -1 marks that none are left.
                        _subjectIDs.Remove(subjectid);
                        if (_subjectIDs.Count <= 0)
                            subjectid = -1;
                        else
                        {
                            Debug.Log("重新随机科目");
                            subjectid = _subjectIDs[Random.Range(0, _subjectIDs.Count)];
                        }
                    }
                }
            }
            // Takes the same exit as an empty subject list.
            if (subjectid < 0)
            {
                Close(false, false);
                UnityUISingleton<SHTipManager>.Instance.Show();
                UnityUISingleton<SHTipManager>.Instance.SetTipContent("提示", "所选内容已完成，请重新选择");
                UnityUISingleton<SHTipManager>.Instance.SetTipButtons(true, () =>
                {
                    UnityUISingleton<SHTipManager>.Instance.Close();
                }, true, () =>
                {
                    UnityUISingleton<SHTipManager>.Instance.Close();
                    UnityUISingleton<UIContentManager>.Instance.OpenTask();
                });
                return;
            }
            Debug.Log("随机科目：--------  " + (Constants.Subject)subjectid + "    题型：" + moldType.ToString());
            GetTitle(subjectid);
        }
    }

    /// <summary>
    /// ChunkID is stored before SetMoldType because GetTitle reads the chunk's SID for word
    /// questions.
    /// </summary>
    public void Show(string chunkid)
    {
        Show();
        ChunkID = chunkid;
        SetMoldType();
    }
    #region 获取题目
    void GetTitle(int subjectid)
    {
        // The loading screen stays up until a question is shown or a failure tip replaces the
        // panel.
        BeldeMexManager.Get.browserImage.SetActive(false);
        loadingObj.SetActive(true);
        switch (moldType)
        {
            case MoldType.WORD:
                WordScore word = UnitySingle<WordQuestionManager>.Instance.GetWord();
                if (word != null)
                {
                    word.sid = BeldeMexManager.Get.GetChunk(ChunkID).SID;
                    ShowWordQuestionPanel(ChunkID, word);
                    loadingObj.SetActive(false);
                }
                else
                {
                    // No word came back, so the whole choice is made again, and it may land on
                    // another subject.
                    SetMoldType();
                }
                break;
            case MoldType.OTHERQUESTIONBANK:
                Debug.Log("加载一道其他科目的题目");
                int pharseID;
                int editionID;
                int gradeID;
                List<int> unitIds;
                // Picks a random phase, edition, grade and set of units for the subject; the unit
                // IDs are joined with underscores, so [3, 7] becomes "3_7".
                if (UnitySingle<OtherQuestionBankManager>.Instance.TryGetRandomOtherQB(subjectid, out pharseID, out editionID, out gradeID, out unitIds))
                {
                    StartCoroutine(WebTools.LoadOtherQuestion(subjectid, pharseID, editionID, gradeID, string.Join("_", unitIds), (result, data, code) =>
                    {
                        if (result)
                        {
                            loadingObj.SetActive(false);
                            ShowOtherTopic(data);
                        }
                        else if (code == 0 || code == -1)
                        {
                            loadingObj.SetActive(false);
                            Close(false, false);
                            UnityUISingleton<SHTipManager>.Instance.Show();
                            UnityUISingleton<SHTipManager>.Instance.SetTipContent("提示", (code == 0 ? "网络出现了问题" : "缺失参数") + "(" + code + ")");
                            UnityUISingleton<SHTipManager>.Instance.SetTipButtons(false, null, true, () =>
                            {
                                UnityUISingleton<SHTipManager>.Instance.Close();
                            });
                        }
                        else if (code == -4)
                        {
                            //关闭该年级的题目显示
                            UnitySingle<OtherQuestionBankManager>.Instance.RemoveGrade(subjectid, pharseID, editionID, gradeID);
                            SetMoldType();
                        }
                        else
                        {
                            SetMoldType();
                        }
                    }));
                }
                else
                {
                    // An empty but non-null unit list means the chosen grade has nothing to ask,
                    // so the grade is removed and a new choice is made; any other failure ends
                    // with a tip.
                    if (unitIds != null && unitIds.Count <= 0)
                    {
                        Debug.Log("移除年级");
                        //关闭该年级的题目显示
                        UnitySingle<OtherQuestionBankManager>.Instance.RemoveGrade(subjectid, pharseID, editionID, gradeID);
                        SetMoldType();
                    }
                    else
                    {
                        Close(false, false);
                        UnityUISingleton<SHTipManager>.Instance.Show();
                        UnityUISingleton<SHTipManager>.Instance.SetTipContent("提示", "获取科目版本失败");
                        UnityUISingleton<SHTipManager>.Instance.SetTipButtons(false, null, true, () =>
                        {
                            UnityUISingleton<SHTipManager>.Instance.Close();
                        });
                    }
                }
                break;
        }
    }
    /// <summary>
    /// 显示题目
    /// </summary>
    void ShowTopic(QB_Ver qb_Ver, ExaminationTopicDate topicDate)
    {
        // The child is looked up by the topic's typeid, so each question type needs a child of
        // exactly that name under this panel.
        topic = transform.Find(topicDate.typeid).GetComponent<TopicBase>();
        topic?.SetTopicData(topicDate, qb_Ver);
    }

    /// <summary>
    /// 显示其他科目题目
    /// </summary>
    void ShowOtherTopic(ExaminationOtherTopicDate topicDate)
    {
        // Every other-subject question uses the single child named MC-OtherMC.
        topic = transform.Find("MC-OtherMC").GetComponent<TopicBase>();
        topic?.SetOtherTopicData(topicDate);
    }

    public void CloseTopic()
    {
        topic?.Close();
    }
    #endregion

    #region 题目答案提交 结算
    /// <summary>
    /// 提交
    /// </summary>
    public void OnSubmitButtonClicked(bool isClosePanel = false)
    {
        // The active control's timer is stopped before saving; isClosePanel marks giving up rather
        // than answering.
        switch (moldType)
        {
            case MoldType.WORD:
                wordQuestionCtrl.StopTimer();
                SaveWordScore(isClosePanel);
                break;
            case MoldType.OTHERQUESTIONBANK:
                topic.StopTimer();
                SaveOtherQuestionScore(isClosePanel);
                break;
            default:
                break;
        }
    }

    private void SaveQuestionScore(bool isClosePanel)
    {
        // Giving up counts as wrong. A right answer or giving up closes the panel and shows the
        // result, as a victory only when the player did not give up. A wrong answer leaves the
        // panel open so AttackFail can show the answer.
        bool isRight = !isClosePanel && topic.IsRight();
        if (isRight || isClosePanel)
        {
            CloseTopic();
            Close(true, !isClosePanel);
        }

        QB_Ver qb_Ver = topic.GetQB_Ver();
        ExaminationTopicDate topicDate = topic.GetTopic();

        // Score is 100 or 0, and the answer is empty when giving up.
        StartCoroutine(WebTools.SaveOneQuestionScore(Data.loginData.data.account, qb_Ver.ver, qb_Ver.grade, qb_Ver.volume, topicDate.titleid, isClosePanel ? "" : topic.GetAnswer(), isRight ? 100 : 0, topic.GetSpendTime(), int.Parse(BeldeMexManager.Get.GetChunk(ChunkID).SID), (result, info, code) =>
        {
            if (result)
            {
                // Codes 1 and 2 carry the attack result JSON, -2 means the attack failed, and any
                // other code is only logged.
                if (code == 1 || code == 2)
                {
                    JsonData jsonData = JsonMapper.ToObject(info);
                    AttackSuccess(jsonData);
                }
                else if (code == -2)
                {
                    AttackFail();
                }
                else
                {
                    Debug.Log("保存成绩失败：" + code);
                }
            }
            else
            {
                Debug.Log("出现错误！！！" + info);
            }
            // The result panel's close button, which Close(true, ...) disabled, is given back
            // whatever the reply.
            UnityUISingleton<AttackResultCtrl>.Instance.SetCloseBtnState(true);
        }));
    }

    /// <summary>
    /// Works like SaveQuestionScore, but the topic's subject, phase, edition, grade and unit
    /// strings are parsed to ints for the request, so each must hold a whole number.
    /// </summary>
    private void SaveOtherQuestionScore(bool isClosePanel)
    {
        bool isRight = !isClosePanel && topic.IsRight();
        if (isRight || isClosePanel)
        {
            CloseTopic();
            Close(true, !isClosePanel);
        }

        ExaminationOtherTopicDate topicDate = topic.GetOtherTopic();
        StartCoroutine(WebTools.SaveOtherQuestionScore(int.Parse(topicDate.subjectId), int.Parse(topicDate.pharseId), int.Parse(topicDate.editionId), int.Parse(topicDate.gradeId), int.Parse(topicDate.unitId), topicDate.titleid, isClosePanel ? "" : topic.GetAnswer(), isRight ? 100 : 0, topic.GetOtherSpendTime(), int.Parse(BeldeMexManager.Get.GetChunk(ChunkID).SID), (result, info, code) =>
        {
            if (result)
            {
                if (code == 1 || code == 2)
                {
                    JsonData jsonData = JsonMapper.ToObject(info);
                    AttackSuccess(jsonData);
                }
                else if (code == -2)
                {
                    AttackFail();
                }
                else
                {
                    Debug.Log("保存成绩失败：" + code);
                }
            }
            else
            {
                Debug.Log("出现错误！！！" + info);
            }
            UnityUISingleton<AttackResultCtrl>.Instance.SetCloseBtnState(true);
        }));
    }

    /// <summary>
    /// A right word or giving up closes the word panel and shows the result. The word, score, time
    /// and book data sent all come from the word control.
    /// </summary>
    private void SaveWordScore(bool isClosePanel)
    {
        if (isClosePanel || wordQuestionCtrl.IsRight())
        {
            wordQuestionCtrl.Close();
            Close(true, !isClosePanel);
        }
        WordScore ws = wordQuestionCtrl.GetWordScore();
        StartCoroutine(WebTools.SaveWordScore(ws.word, ws.score, ws.spend_time, ws.bookid, ws.unit, int.Parse(ws.sid), ws.qType, (result, info, code) =>
               {
                   if (result)
                   {
                       if (code == 1 || code == 2)
                       {
                           Debug.Log("保存单词i成绩：" + info);
                           WordAttackSuccess(ws, info);
                       }
                       else if (code == -2)
                       {
                           // isClosePanel is passed on so that giving up does not try to show the
                           // answer on the word panel it already closed.
                           AttackFail(isClosePanel);
                       }
                   }
                   else
                   {
                       Debug.Log("出现错误！！！" + info);
                   }
                   // Whatever the reply, the result panel's close button is given back.
                   UnityUISingleton<AttackResultCtrl>.Instance.SetCloseBtnState(true);
               }));
    }

    /// <summary>
    /// Applies the attack result, then marks the word as learned only when the server score is at
    /// least 90; for example 92.5 is stored with that score and 89.9 is not.
    /// </summary>
    private void WordAttackSuccess(WordScore ws, string info)
    {
        JsonData jd = JsonMapper.ToObject(info);
        float sw = float.Parse(jd["score"].ToJson());
        AttackSuccess(jd);
        if (sw >= 90)
        {
            ws.score = sw;
            UnitySingle<WordQuestionManager>.Instance.AddWordToLearnedList(ws.word, ws.bookid, ws.unit, ws.score);
        }
    }

    /// <summary>
    /// 攻击成功
    /// </summary>
    private void AttackSuccess(JsonData jsonData)
    {
        Debug.Log("攻击成功结果：" + jsonData.ToJson());

        // blood may come as a float (with a point, whatever the device's locale), so it is parsed
        // as float and truncated, e.g. 37.8 becomes 37.
        int update_blood = (int)float.Parse(jsonData["blood"].ToJson(), System.Globalization.CultureInfo.InvariantCulture);
        bool isCapture = bool.Parse(jsonData["is_capture"].ToJson());
        int GemCount = int.Parse(jsonData["gem_amount"].ToJson());

        // The shield case is guard_ts present and equal to 0. The attack then only strips the
        // chunk's shield buff, locally and for other players, and HP and ownership are left alone.
        bool isHaveShield = false;
        if (jsonData.ContainsKey("guard_ts"))
        {
            int count = int.Parse(jsonData["guard_ts"].ToJson());
            if (count == 0)
            {
                isHaveShield = true;
            }
        }

        // A novice_expires key ends the player's novice state.
        if (jsonData.ContainsKey("novice_expires") && SelfDataManager.Instance.IsNovice)
        {
            SelfDataManager.Instance.IsNovice = false;
        }


        if (jsonData.ContainsKey("novice_num"))
        {
            Debug.Log("剩余新手buff次数：" + jsonData["novice_num"].ToJson());
        }

        ChunkData chunkData = BeldeMexManager.Get.GetChunk(ChunkID);
        if (!isHaveShield)
        {
            if (isCapture)
            {
                if (!string.IsNullOrEmpty(chunkData.UserID))
                {
                    SHPhotonGameManager.Instance.SendMsgToAreaOwner(ChunkID, chunkData.UserID);
                }
                // The reward shown is the chunk's HP before capture plus the gem gain, which is
                // server gem_amount minus the local count (120 and 100 give 20). SetGemCount runs
                // later, so this difference can still be computed here.
                UnityUISingleton<AttackResultCtrl>.Instance.SetReward(chunkData.PresentHP, GemCount - UnityUISingleton<SelfDataManager>.Instance.GetGemCount());
                Debug.Log("chunkid: " + ChunkID + "    userid: " + Data.loginData.data.account);
                // The chunk is handed to the player locally, then the attack and the new owner are
                // broadcast.
                BeldeMexManager.Get.AttackArea(ChunkID, Data.loginData.data.account, false);

                SHPhotonGameManager.Instance.SendMyAttackAction(ChunkID, false);
                SHPhotonGameManager.Instance.SendChunkOwner(ChunkID);

                // A novice who captures a chunk passes the novice buff to it. The first owned
                // chunk that has the buff lends its buff string; if none has it, a new string is
                // made from the buff ID and 259200 joined by "&".
                if (UnityUISingleton<SelfDataManager>.Instance.IsNovice)
                {
                    Debug.Log("新手");
                    string _bufftime = "";
                    foreach (var item in BeldeMexManager.Get.GetAllChunk(Data.loginData.data.account))
                    {
                        _bufftime = item.GetBuff(Constants.noviceBuffID);
                        Debug.Log("buffinfo: " + _bufftime);
                        if (!string.IsNullOrEmpty(_bufftime))
                        {
                            BeldeMexManager.Get.GetArea(ChunkID).AddBuff(_bufftime);
                            SHPhotonGameManager.Instance.SendAddBuff(ChunkID, _bufftime);
                            break;
                        }
                    }
                    if (string.IsNullOrEmpty(_bufftime))
                    {
                        var _info = Constants.noviceBuffID + "&" + 259200;
                        BeldeMexManager.Get.GetArea(ChunkID).AddBuff(_info);
                        SHPhotonGameManager.Instance.SendAddBuff(ChunkID, _info);
                    }
                }

                // Cleared only after the last read of ChunkID in this method.
                ChunkID = "";
                ChunkClickDialogue.Instance.ChunkID = "";
            }
            else
            {
                // When the chunk is not captured, the reward is the damage dealt (HP 50 down to 37
                // shows 13). It is computed before the new HP overwrites the chunk's value and is
                // broadcast.
                UnityUISingleton<AttackResultCtrl>.Instance.SetReward(chunkData.PresentHP - update_blood, GemCount - UnityUISingleton<SelfDataManager>.Instance.GetGemCount());
                BeldeMexManager.Get.SetAreaPresentHP(ChunkID, update_blood);
                SHPhotonGameManager.Instance.SendChunkHP(ChunkID, update_blood);
            }
        }
        else
        {
            BeldeMexManager.Get.GetArea(ChunkID).RemoveBuff(Constants.shieldBuffID);
            SHPhotonGameManager.Instance.SendRemoveChunkBuff(ChunkID, Constants.shieldBuffID);
        }

        // The local gem count follows the server in all three outcomes.
        UnityUISingleton<SelfDataManager>.Instance.SetGemCount(GemCount);

        UnityUISingleton<AttackResultCtrl>.Instance.SetCloseBtnState(true);
    }
    /// <summary>
    /// 攻击失败
    /// </summary>
    private void AttackFail(bool isClosePanel = false)
    {
        Debug.Log("攻击失败");
        // When the player gave up, only the result panel's close button is restored; otherwise the
        // correct answer is revealed on the still-open control for the active kind.
        UnityUISingleton<AttackResultCtrl>.Instance.PlayFaile();
        if (isClosePanel)
        {
            UnityUISingleton<AttackResultCtrl>.Instance.SetCloseBtnState(true);
            return;
        }
        switch (moldType)
        {
            case MoldType.WORD:
                wordQuestionCtrl.ShowAnswer();
                break;
            case MoldType.OTHERQUESTIONBANK:
                topic.ShowAnswer();
                break;
            default:
                break;
        }
    }
    #endregion
    /// <summary>
    /// Hides the panel. With isShowResult the result panel opens with its close button disabled
    /// until the save reply enables it; without it, any waiting player message is shown instead.
    /// </summary>
    public void Close(bool isShowResult, bool isVictory)
    {
        base.Close();
        if (isShowResult)
        {
            UnityUISingleton<AttackResultCtrl>.Instance.Show(isVictory);
            UnityUISingleton<AttackResultCtrl>.Instance.SetCloseBtnState(false);
        }
        else
        {
            if (UnityUISingleton<PlayerDiaMessageManager>.Instance.IsHasNewMessage())
            {
                Debug.Log("PlayerDiaMessageManager.Instance.Show()-=-------------------(1)");
                UnityUISingleton<PlayerDiaMessageManager>.Instance.Show();
            }
        }
    }
    /// <summary>
    /// Plain close with no result; it also shows any waiting player message.
    /// </summary>
    public override void Close()
    {
        base.Close();
        if (UnityUISingleton<PlayerDiaMessageManager>.Instance.IsHasNewMessage())
        {
            Debug.Log("PlayerDiaMessageManager.Instance.Show()-=-------------------(2)");
            UnityUISingleton<PlayerDiaMessageManager>.Instance.Show();
        }
    }

    #region 单词
    private void ShowWordQuestionPanel(string chunkID, WordScore word)
    {
        // WORD is set here too, so showing the word panel always leaves moldType matching the
        // control on screen.
        moldType = MoldType.WORD;
        wordQuestionCtrl.Show(word);
    }
    #endregion

    /// <summary>
    /// 提交错题
    /// </summary>
    public void SubmitWrongTopic()
    {
        // Reports the current other-subject question as faulty. Nothing happens without topic
        // data; otherwise the timer pauses and a tip with no buttons covers the wait.
        ExaminationOtherTopicDate topicDate = topic.GetOtherTopic();
        if (topicDate == null)
            return;
        topic.StopTimer();
        UnityUISingleton<SHTipManager>.Instance.Show();
        UnityUISingleton<SHTipManager>.Instance.SetTipContent("提示", "正在上传");
        UnityUISingleton<SHTipManager>.Instance.SetTipButtons(false, () =>
        { }, false, () =>
        { });
        StartCoroutine(WebTools.SubmitWrongTopic(int.Parse(topicDate.subjectId), int.Parse(topicDate.editionId), int.Parse(topicDate.gradeId), int.Parse(topicDate.unitId), topicDate.titleid, (result, code) =>
        {
            UnityUISingleton<SHTipManager>.Instance.SetTipContent("提示", result ? "报错成功" : "报错失败（" + code + "）");
            // Either button closes the tip and resumes the timer, so the question continues after
            // the report.
            UnityUISingleton<SHTipManager>.Instance.SetTipButtons(true, () =>
            {
                UnityUISingleton<SHTipManager>.Instance.Close();
                topic.StartTimer();
            }, true, () =>
            {
                UnityUISingleton<SHTipManager>.Instance.Close();
                topic.StartTimer();
            });
        }));
    }
}
