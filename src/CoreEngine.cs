/*
 * Takes speech-scoring replies as JSON text and sorts them by result type. The grades, the
 * per-character or per-phone scores and the per-sentence scores go into static fields on Chivox,
 * and the voice module is then told that a result is ready. startEngineCallback only stores the
 * reply and sets a flag, and the next Update frame parses it. SsEngineCallBack parses its reply at
 * once. After a parsed result, sales logins save a call record and then check the remaining count,
 * while other logins invoke the registered action directly. The component also runs the session
 * countdown, builds the shared confirm and error dialogs, and runs a quit sequence that cancels
 * the first quit and waits for web calls to finish.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using UnityEngine.Events;
using TMPro;
using CP.ProChart;
using AILayer;
/// <summary>
/// Scene component reached through Get. Its instance fields carry the pending-result flag and the
/// completion flags for the quit sequence, and its static flags are read across the session.
/// </summary>
public class CoreEngine : MonoBehaviour {
    // 获得core单例
    private static CoreEngine instance = null;
    public float time;
    private ErrorPanelCtrl _errorPanel;
    public GameObject confirmDialog;
    /// <summary>
    /// Set by startEngineCallback and consumed by Update, so the reply is parsed during a frame and
    /// not inside the callback.
    /// </summary>
    private bool isResult = false;
    /// <summary>
    /// Static, and cleared after a result has been handled, by either the Update path or
    /// SsEngineCallBack.
    /// </summary>
    public static bool isFirst = true;
    public VoiceModule voiceModule;
    /// <summary>
    /// Starts true, so a sales quit, which never calls UpdateUserCardTime, passes this check in
    /// CloseOtherprocess.
    /// </summary>
    private bool isUpdateUserCardTime = true;
    public static bool isClose = true;
    /// <summary>
    /// Set when a quit is cancelled while logged in. The later, logged-out pass through
    /// OnApplicationQuit then skips AiEngineManager.DeleteEngin, which CloseOtherprocess has
    /// already called.
    /// </summary>
    public static bool isDele = false;
    /// <summary>
    /// Set once run time reaches Constants.MaxTime. After that the hint panel is neither created
    /// nor updated.
    /// </summary>
    public static bool isQuit = false;
    /// <summary>
    /// Countdown text of the hint panel. It stays null until the panel is created, and that null
    /// check keeps a second panel from being made.
    /// </summary>
    private Text timeObj;
    /// <summary>
    /// Invoked after each non-sales result, or for sales logins after UpdateChivoxTime reports a
    /// count remaining above zero.
    /// </summary>
    public Action action;
    /// <summary>
    /// Attempt counter shared by SaveCallRecord and UpdateChivoxTime. It goes up before each
    /// request, so three failures are retried and the fourth failure shows the exit dialog instead.
    /// </summary>
    private int SendTime = 0;
    /// <summary>
    /// Starts false and is set true only by UpdateUserAiEngine's success callback.
    /// CloseOtherprocess does nothing until it is true.
    /// </summary>
    private bool isUpdateUserAiEngine = false;
    /// <summary>
    /// Set by Logout's callback. CloseOtherprocess waits for it only when Constants.isAiEngine is
    /// false.
    /// </summary>
    private bool isLogout = false;
    private void Start() {
        instance = FindObjectOfType<CoreEngine>(); //获得当前场景的该类的实例；
        isResult = false;
    }
    /// <summary>
    /// Each frame runs, in order: the session timer while logged in, RecordTools.Update, then at
    /// most one pending scoring reply.
    /// </summary>
    void Update() {
        if (Director.isLogin) {
            UpdateTime();
        }

        RecordTools.Update();

        if (isResult) {
            isResult = false;
            Debug.Log("<color=blue><b>[CoreEngine.Update()]</b></color>" + Chivox.Result);
            //将json字符串生产成JsonData
            JsonData result = JsonMapper.ToObject(Chivox.Result);
            // Only the word-type cases fill these two lists. They stay parallel, index for index,
            // and go to onReturnValueReceived.
            List<string> ipaList = new List<string>();
            List<int> wordScoreList = new List<int>();
            // An error reply is logged and ends the voice module's wait, as SsEngineCallBack does.
            if (((IDictionary)result).Contains("errId")) {
                LogManager.Log(Chivox.Result);
                if (voiceModule) {
                    voiceModule.onReturnSentenceReceived();
                }
            }
            else {
                // Picks the reply layout. The AI-engine replies name their type in result.res, and
                // the others name it in params.request.coreType.
                if (Constants.isAiEngine) {
                    string recType = result["result"]["res"].ToString();
                    Debug.Log(recType);
                    int scoreTotal;
                    int detailIndex, i;
                    switch (recType) {
                        // Word result: pron becomes the grade, and phone entries from every detail
                        // are flattened in order. Details [{phone:[a,b]}, {}, {phone:[c]}] give a,
                        // b, c. A detail without phone adds nothing.
                        case "eng.wrd.G4.P2.N1.0.2":
                            // float.Parse followed by the int cast truncates, so "87.9" becomes
                            // 87.
                            Chivox.WordGrade = (int)(float.Parse(result["result"]["pron"].ToString()));

                            Chivox.Charalist.Clear();
                            //detail有多个
                            for (detailIndex = 0; detailIndex < result["result"]["details"].Count; detailIndex++) {
                                if (((IDictionary)result["result"]["details"][detailIndex]).Contains("phone")) {
                                    //第i个音素
                                    for (i = 0; i < result["result"]["details"][detailIndex]["phone"].Count; i++) {
                                        string Ipa = result["result"]["details"][detailIndex]["phone"][i]["char"].ToString();
                                        int ipaScore = (int)(float.Parse(result["result"]["details"][detailIndex]["phone"][i]["score"].ToString()));
                                        ipaList.Add(Ipa);
                                        wordScoreList.Add(ipaScore);
                                        // char 和 score 结合
                                        WordBankData.WordBankObj.CharaObj chara = new WordBankData.WordBankObj.CharaObj(Ipa, ipaScore);
                                        Chivox.Charalist.Add(chara);
                                    }
                                }
                            }
                            scoreTotal = Chivox.WordGrade;
                            if (voiceModule) {
                                voiceModule.onReturnValueReceived(scoreTotal, ipaList, wordScoreList);
                            }
                            break;
                        // Sentence result: the four overall scores are stored, then one Charalist
                        // entry is added per detail, using rawchar.
                        case "eng.snt.G4.P2.N1.0.2":
                            Chivox.WordGrade = (int)(float.Parse(result["result"]["overall"].ToString()));
                            Chivox.Integrity = (int)(float.Parse(result["result"]["integrity"].ToString()));
                            Chivox.Accuracy = (int)(float.Parse(result["result"]["accuracy"].ToString()));
                            Chivox.FluencyOverall = (int)(float.Parse(result["result"]["fluency"]["overall"].ToString()));

                            Debug.Log("测试！");
                            Chivox.Charalist.Clear();

                            //detail有多个
                            for (detailIndex = 0; detailIndex < result["result"]["details"].Count; detailIndex++) {
                                if (((IDictionary)result["result"]["details"][detailIndex]).Contains("score")) {
                                    // 取char 和score 结合
                                    Chivox.Charalist.Add(new WordBankData.WordBankObj.CharaObj(result["result"]["details"][detailIndex]["rawchar"].ToString(), (int)(float.Parse(result["result"]["details"][detailIndex]["score"].ToString()))));
                                }
                                else {
                                    // A detail without a score is kept with -1, so the text still
                                    // lines up with the reply.
                                    Chivox.Charalist.Add(new WordBankData.WordBankObj.CharaObj(result["result"]["details"][detailIndex]["rawchar"].ToString(), -1));
                                }
                            }

                            if (voiceModule) {
                                voiceModule.onReturnSentenceReceived();
                            }
                            break;
                        // Recognition result: only a conf strictly above 75 keeps the recognised
                        // text and calls ChooseSentence. A conf of exactly 75 sets the grade to 0.
                        case "eng.rec.g4.offline.0.6":
                            Chivox.WordGrade = (int)(float.Parse(result["result"]["conf"].ToString()));
                            if (Chivox.WordGrade > 75) {
                                Chivox.SentRec = result["result"]["rec"].ToString();
                                Chivox.ChooseSentence();
                            }
                            else {
                                Chivox.WordGrade = 0;
                            }
                            if (voiceModule) {
                                voiceModule.onReturnSentenceReceived();
                            }
                            break;
                        // Paragraph result: words from all details are flattened into Charalist,
                        // and each detail's text and score go into SensScoreList.
                        case "eng.pred.aux.P2.V5.4":
                            Chivox.WordGrade = (int)(float.Parse(result["result"]["overall"].ToString()));
                            Chivox.Integrity = (int)(float.Parse(result["result"]["integrity"].ToString()));
                            Chivox.Accuracy = (int)(float.Parse(result["result"]["pron"].ToString()));
                            Chivox.FluencyOverall = (int)(float.Parse(result["result"]["fluency"].ToString()));

                            Chivox.Charalist.Clear();
                            Chivox.SensScoreList.Clear();
                            //detail有多个
                            for (detailIndex = 0; detailIndex < result["result"]["details"].Count; detailIndex++) {
                                for (int wordIndex = 0; wordIndex < result["result"]["details"][detailIndex]["words"].Count; wordIndex++) {
                                    Debug.Log(result["result"]["details"][detailIndex]["words"][wordIndex]["text"].ToString());
                                    if (((IDictionary)result["result"]["details"][detailIndex]["words"][wordIndex]).Contains("score")) {
                                        // 取char 和score 结合
                                        Chivox.Charalist.Add(new WordBankData.WordBankObj.CharaObj(result["result"]["details"][detailIndex]["words"][wordIndex]["text"].ToString(), (int)(float.Parse(result["result"]["details"][detailIndex]["words"][wordIndex]["score"].ToString()))));
                                    }
                                    else {
                                        Chivox.Charalist.Add(new WordBankData.WordBankObj.CharaObj(result["result"]["details"][detailIndex]["words"][wordIndex]["text"].ToString(), -1));
                                    }
                                }

                                // The guard keeps only the first score when two details have the
                                // same sentence text.
                                if (!Chivox.SensScoreList.ContainsKey(result["result"]["details"][detailIndex]["text"].ToString())) {
                                    Chivox.SensScoreList.Add(result["result"]["details"][detailIndex]["text"].ToString(), (int)(float.Parse(result["result"]["details"][detailIndex]["score"].ToString())));
                                }
                            }

                            if (voiceModule) {
                                voiceModule.onReturnParagraphReceived();
                            }
                            break;
                        default:
                            // isResult was cleared above, so the result is not parsed again.
                            throw new Exception("Unsupported RecordType");

                    }
                }
                else {
                    // In this layout Int32.Parse is used for several fields, so those fields must
                    // hold whole-number strings.
                    string recType = result["params"]["request"]["coreType"].ToString();
                    Debug.Log(recType);
                    switch (recType) {
                        case "en.word.score":
                            Chivox.WordGrade = Int32.Parse(result["result"]["overall"].ToString());
                            Chivox.Charalist.Clear();
                            //detail有多个
                            for (int detailIndex = 0; detailIndex < result["result"]["details"].Count; detailIndex++) {
                                if (((IDictionary)result["result"]["details"][detailIndex]).Contains("phone")) {
                                    //第i个音素
                                    for (int i = 0; i < result["result"]["details"][detailIndex]["phone"].Count; i++) {
                                        string Ipa = result["result"]["details"][detailIndex]["phone"][i]["char"].ToString();
                                        int ipaScore = Int32.Parse(result["result"]["details"][detailIndex]["phone"][i]["score"].ToString());
                                        // Four phone symbols are renamed before they are stored.
                                        // SsEngineCallBack does the same job through
                                        // Constants.SetIpaDic.
                                        switch (Ipa) {
                                            case "ur":
                                                Ipa = "ua";
                                                break;
                                            case "oo":
                                                Ipa = "oh";
                                                break;
                                            case "ir":
                                                Ipa = "ia";
                                                break;
                                            case "ar":
                                                Ipa = "ea";
                                                break;
                                        }
                                        ipaList.Add(Ipa);
                                        wordScoreList.Add(ipaScore);
                                        // char 和 score 结合
                                        WordBankData.WordBankObj.CharaObj chara = new WordBankData.WordBankObj.CharaObj(Ipa, ipaScore);
                                        Chivox.Charalist.Add(chara);
                                    }
                                }
                            }
                            int scoreTotal = Chivox.WordGrade;
                            if (voiceModule) {
                                voiceModule.onReturnValueReceived(scoreTotal, ipaList, wordScoreList);
                            }
                            break;

                        // Sentence result: the scored details are aligned back onto refText, so
                        // that the punctuation and spaces the reply leaves out still appear in
                        // Charalist with -1.
                        case "en.sent.score":
                            Chivox.WordGrade = Int32.Parse(result["result"]["overall"].ToString());
                            Chivox.Integrity = Int32.Parse(result["result"]["integrity"].ToString());
                            Chivox.Accuracy = Int32.Parse(result["result"]["accuracy"].ToString());
                            Chivox.FluencyOverall = Int32.Parse(result["result"]["fluency"]["overall"].ToString());

                            Chivox.Charalist.Clear();
                            List<WordBankData.WordBankObj.CharaObj> sentenceScoreList = new List<WordBankData.WordBankObj.CharaObj>();
                            string refText = result["refText"].ToString();
                            Debug.Log(refText);
                            for (int child = 0; child < result["result"]["details"].Count; child++) {
                                sentenceScoreList.Add(new WordBankData.WordBankObj.CharaObj(result["result"]["details"][child]["char"].ToString(), Int32.Parse(result["result"]["details"][child]["score"].ToString())));
                            }
                            // The loop walks refText and compares, ignoring case, the next
                            // unmatched detail with the same number of characters from position j.
                            // For "Hi, Tom" with details Hi and Tom, the output is Hi, then "," at
                            // -1, then " " at -1, then Tom.
                            for (int j = 0; j < refText.Length; j++) {
                                WordBankData.WordBankObj.CharaObj charaObj;
                                if (sentenceScoreList.Count != 0) {
                                    char[] chars = refText.ToCharArray(j, sentenceScoreList[0].chara.Length);
                                    if (string.Join("", chars).ToLower().Equals(sentenceScoreList[0].chara.ToLower())) {
                                        charaObj = sentenceScoreList[0];
                                        // The match is consumed by moving j to its last character,
                                        // because the loop's j++ then steps past it.
                                        j = j + sentenceScoreList[0].chara.Length - 1;

                                        sentenceScoreList.RemoveAt(0);
                                    }
                                    else {
                                        char unmatchedChar = refText[j];
                                        charaObj = new WordBankData.WordBankObj.CharaObj(unmatchedChar.ToString(), -1);
                                    }
                                }
                                else {
                                    char unmatchedChar = refText[j];
                                    charaObj = new WordBankData.WordBankObj.CharaObj(unmatchedChar.ToString(), -1);
                                }
                                Chivox.Charalist.Add(charaObj);
                            }

                            if (voiceModule) {
                                voiceModule.onReturnSentenceReceived();
                            }
                            break;
                        // Choice result: an overall below 30 sets the grade to 0. Otherwise index
                        // is 1-based into the request's lm list, so index 2 reads lm[1].
                        case "en.pcha.score":
                            Chivox.WordGrade = (int)(float.Parse(result["result"]["overall"].ToString()));
                            if (Chivox.WordGrade < 30) {
                                Chivox.WordGrade = 0;
                            }
                            else {
                                int index = int.Parse(result["result"]["index"].ToString());
                                Chivox.SentRec = result["params"]["request"]["lm"][index - 1]["text"].ToString();
                                Chivox.ChooseSentence();
                            }
                            if (voiceModule) {
                                voiceModule.onReturnSentenceReceived();
                            }
                            break;
                        // Paragraph result in this layout: the scored units come from each
                        // detail's snt_details, and the per-sentence scores follow the same
                        // first-wins rule as above.
                        case "en.pred.score":
                            Chivox.WordGrade = Int32.Parse(result["result"]["overall"].ToString());
                            Chivox.Charalist.Clear();
                            Chivox.SensScoreList.Clear();
                            Chivox.Integrity = (int)float.Parse(result["result"]["integrity"].ToString());
                            Chivox.Accuracy = (int)float.Parse(result["result"]["pron"].ToString());
                            Chivox.FluencyOverall = (int)float.Parse(result["result"]["fluency"].ToString());
                            //detail有多个
                            for (int detailIndex = 0; detailIndex < result["result"]["details"].Count; detailIndex++) {
                                for (int j = 0; j < result["result"]["details"][detailIndex]["snt_details"].Count; j++) {
                                    if (((IDictionary)result["result"]["details"][detailIndex]["snt_details"][j]).Contains("score")) {
                                        // 取char 和score 结合
                                        Chivox.Charalist.Add(new WordBankData.WordBankObj.CharaObj(result["result"]["details"][detailIndex]["snt_details"][j]["char"].ToString(), (int)(float.Parse(result["result"]["details"][detailIndex]["snt_details"][j]["score"].ToString()))));
                                    }
                                    else {
                                        Chivox.Charalist.Add(new WordBankData.WordBankObj.CharaObj(result["result"]["details"][detailIndex]["snt_details"][j]["char"].ToString(), -1));
                                    }
                                }
                                if (!Chivox.SensScoreList.ContainsKey(result["result"]["details"][detailIndex]["text"].ToString())) {
                                    Chivox.SensScoreList.Add(result["result"]["details"][detailIndex]["text"].ToString(), (int)(float.Parse(result["result"]["details"][detailIndex]["score"].ToString())));
                                }
                            }

                            if (voiceModule) {
                                voiceModule.onReturnParagraphReceived();
                            }
                            break;
                        default:
                            throw new Exception("Unsupported RecordType");
                    }
                }

                // Sales logins chain SaveCallRecord into UpdateChivoxTime, and only that chain
                // invokes action. Other logins invoke action here.
                if (Data.loginData.data.type == "sales") {
                    string recordid = result["recordId"].ToString();
                    SaveCallRecord(recordid);
                }
                else {
                    if (action == null) {
                        Debug.Log("无回调");
                    }
                    else {
                        Debug.Log("回调");
                    }
                    action?.Invoke();
                }
            }
            // Runs for every reply that gets this far, error replies included. A throw in the
            // switch skips it, which leaves IsCalculating set.
            isResult = false;
            isFirst = false;
            if (voiceModule) {
                voiceModule.IsCalculating = false;
            }

            // Counts replies handled through Update only. SsEngineCallBack does not add to this
            // total.
            Data.userAiEngineTimes++;
        }
    }

    /// <summary>
    /// Retries itself after each failure until SendTime passes 3. On success it resets the counter
    /// and moves on to UpdateChivoxTime.
    /// </summary>
    private void SaveCallRecord(string recordid) {
        SendTime++;
        StartCoroutine(WebTools.SaveCallRecord(recordid, b => {
            if (b) {
                SendTime = 0;
                UpdateChivoxTime();
            }
            else {
                if (SendTime > 3) { ConfirmDialog("网络出现问题，点击确定按钮退出。", () => {
                    confirmDialog.gameObject.SetActive(false);
                    Application.Quit();
                }, () => { }, false); }
                else {
                    SaveCallRecord(recordid);
                }
            }
        }));
    }

    /// <summary>
    /// SendTime is not reset before this call, so after a reset by SaveCallRecord this request
    /// counts as attempt 1. The exit dialog appears when countremain is zero or less.
    /// </summary>
    private void UpdateChivoxTime() {
        SendTime++;
        StartCoroutine(WebTools.UpdateChivoxTime(bo => {
            if (bo) {
                Debug.Log("<color=red>剩余评测次数：" + Data.cardObj.countremain + "</color>");
                if (Data.cardObj.countremain > 0) {
                    action?.Invoke();
                }
                else {
                    ConfirmDialog("您的评测次数已经用完。", () => {
                        confirmDialog.gameObject.SetActive(false);
                        Application.Quit();
                    }, () => { }, false);
                }
            }
            else {
                if (SendTime > 3) { ConfirmDialog("网络出现问题，点击确定按钮退出。", () => {
                    Application.Quit();
                }, () => { }, false); }
                else {
                    UpdateChivoxTime();
                }
            }
        }, 1));
    }


    /// <summary>
    /// Stores the reply only. Parsing happens on the next Update, so a second call before that
    /// frame replaces the first reply.
    /// </summary>
    public void startEngineCallback(string result) {
        Chivox.Result = result;
        isResult = true;

    }

    /// <summary>
    /// Once Data.runTime reaches HintTime, the method creates the hint panel once and then writes
    /// the time left as minutes and seconds every frame.
    /// </summary>
    private void UpdateTime() {
        if (Data.runTime >= Constants.HintTime && timeObj == null && !isQuit) {
            GameObject canvas = GameObject.Find("Canvas");
            GameObject HintObj = Instantiate(Resources.Load<GameObject>(Constants.pathPrefabRes + "HintPanel"));
            HintPanel script = HintObj.GetComponent<HintPanel>();
            script.Init(0.02f);
            HintObj.gameObject.transform.SetParent(canvas.transform, false);
            HintObj.gameObject.transform.SetAsLastSibling();
            timeObj = script.timeText;
        }

        if (Data.runTime >= Constants.HintTime && !isQuit) {
            float leftTime = (Constants.MaxTime - Data.runTime);
            float temMin = Mathf.Floor(leftTime / 60);
            // The "00" format rounds, so 125.7 seconds left gives 2 minutes and "06".
            string temSec = (leftTime % 60).ToString("00");
            // Rounding can give "60". For 119.7 seconds left, floor gives 1 minute and the seconds
            // read "60", so the minutes are recomputed with Ceil as 2 and shown as "2:00" rather
            // than "1:60".
            if (temSec == "60") {
                temMin = Mathf.Ceil((leftTime) / 60);
                temSec = "00";
            }
            string temMinStr = temMin.ToString();
            timeObj.text = temMinStr + ":" + temSec;
        }


        // Application.Quit goes through OnApplicationQuit, which cancels the quit and starts the
        // save-and-quit sequence while Director.isLogin is still true.
        if (Data.runTime >= Constants.MaxTime) {
            Debug.Log("退出");
            if (!isQuit) {
                isQuit = true;
            }
            Application.Quit();
        }
    }
    /// <summary>
    /// Returns the cached instance, or searches the scene for it if Start has not stored one yet.
    /// </summary>
    public static CoreEngine Get {
        get {
            if (instance == null) {
                instance = FindObjectOfType<CoreEngine>();
            }
            return instance;
        }
    }

    /// <summary>
    /// The panel is created under Canvas on first use and reused afterwards, and it is placed last
    /// so it draws on top.
    /// </summary>
    public void Error(string pErrorMessage) {
        if (_errorPanel == null) {
            GameObject canvas = GameObject.Find("Canvas");
            string errorPanelPath = Constants.pathPrefabRes + "ErrorPanel";
            _errorPanel = Instantiate(Resources.Load<ErrorPanelCtrl>(errorPanelPath));
            _errorPanel.gameObject.transform.SetParent(canvas.transform, false);
            _errorPanel.gameObject.transform.SetAsLastSibling();
            _errorPanel.gameObject.SetActive(true);
        }
        _errorPanel.ShowError(pErrorMessage);
    }

    /// <summary>
    /// Shows the code in a dialog with no cancel button, then releases the voice module's wait just
    /// as a reply with errId does.
    /// </summary>
    public void ErrorCallBack(string code) {

        ConfirmDialog("评测失败，错误代码：" + code, () => {
            Get.confirmDialog.SetActive(false);
        }, () => { }, false);
        if (voiceModule) {
            voiceModule.onReturnSentenceReceived();
        }
    }

    /// <summary>
    /// Parses the reply right away with the non-AI layout. It differs from the Update path by
    /// showing errId replies in a dialog, by also handling en.pqan.score and en.pict.score, and by
    /// not adding to Data.userAiEngineTimes.
    /// </summary>
    public void SsEngineCallBack(string res) {
        Chivox.Result = res;
        Debug.Log("<color=blue><b>[CoreEngine.Update()]</b></color>" + Chivox.Result);
        //将json字符串生产成JsonData
        JsonData result = JsonMapper.ToObject(Chivox.Result);
        List<string> ipaList = new List<string>();
        List<int> wordScoreList = new List<int>();
        if (((IDictionary)result).Contains("errId")) {
            LogManager.Log(Chivox.Result);
            // Both errId and error are read from the reply to build the dialog text.
            string tip = result["errId"].ToString();
            string error = result["error"].ToString();
            ConfirmDialog("评测失败，错误代码：" + tip + "\n" + error, () => {
                Get.confirmDialog.SetActive(false);
            }, () => { }, false);
            if (voiceModule) {
                voiceModule.onReturnSentenceReceived();
            }
        }
        else {
            string recType = result["params"]["request"]["coreType"].ToString();
            Debug.Log(recType);
            switch (recType) {
                case "en.word.score":
                    Chivox.WordGrade = Int32.Parse(result["result"]["overall"].ToString());
                    Chivox.Charalist.Clear();
                    //detail有多个
                    for (int detailIndex = 0; detailIndex < result["result"]["details"].Count; detailIndex++) {
                        if (((IDictionary)result["result"]["details"][detailIndex]).Contains("phone")) {
                            //第i个音素
                            for (int i = 0; i < result["result"]["details"][detailIndex]["phone"].Count; i++) {
                                string Ipa = result["result"]["details"][detailIndex]["phone"][i]["char"].ToString();
                                int ipaScore = Int32.Parse(result["result"]["details"][detailIndex]["phone"][i]["score"].ToString());
                                if (Constants.SetIpaDic.ContainsKey(Ipa)) Ipa = Constants.SetIpaDic[Ipa];
                                ipaList.Add(Ipa);
                                wordScoreList.Add(ipaScore);
                                // char 和 score 结合
                                WordBankData.WordBankObj.CharaObj chara = new WordBankData.WordBankObj.CharaObj(Ipa, ipaScore);
                                Chivox.Charalist.Add(chara);
                            }
                        }
                    }
                    int scoreTotal = Chivox.WordGrade;
                    if (voiceModule) {
                        voiceModule.onReturnValueReceived(scoreTotal, ipaList, wordScoreList);
                    }
                    break;

                case "en.sent.score":
                    Chivox.WordGrade = Int32.Parse(result["result"]["overall"].ToString());
                    Chivox.Integrity = Int32.Parse(result["result"]["integrity"].ToString());
                    Chivox.Accuracy = Int32.Parse(result["result"]["accuracy"].ToString());
                    Chivox.FluencyOverall = Int32.Parse(result["result"]["fluency"]["overall"].ToString());

                    Chivox.Charalist.Clear();
                    List<WordBankData.WordBankObj.CharaObj> sentenceScoreList = new List<WordBankData.WordBankObj.CharaObj>();
                    string refText = result["refText"].ToString();
                    Debug.Log(refText);
                    for (int child = 0; child < result["result"]["details"].Count; child++) {
                        sentenceScoreList.Add(new WordBankData.WordBankObj.CharaObj(result["result"]["details"][child]["char"].ToString(), Int32.Parse(result["result"]["details"][child]["score"].ToString())));
                    }
                    for (int j = 0; j < refText.Length; j++) {
                        WordBankData.WordBankObj.CharaObj charaObj;
                        if (sentenceScoreList.Count != 0) {
                            char[] chars = refText.ToCharArray(j, sentenceScoreList[0].chara.Length);
                            if (string.Join("", chars).ToLower().Equals(sentenceScoreList[0].chara.ToLower())) {
                                charaObj = sentenceScoreList[0];
                                j = j + sentenceScoreList[0].chara.Length - 1;

                                sentenceScoreList.RemoveAt(0);
                            }
                            else {
                                char unmatchedChar = refText[j];
                                charaObj = new WordBankData.WordBankObj.CharaObj(unmatchedChar.ToString(), -1);
                            }
                        }
                        else {
                            char unmatchedChar = refText[j];
                            charaObj = new WordBankData.WordBankObj.CharaObj(unmatchedChar.ToString(), -1);
                        }
                        Chivox.Charalist.Add(charaObj);
                    }

                    if (voiceModule) {
                        voiceModule.onReturnSentenceReceived();
                    }
                    break;
                case "en.pcha.score":
                    Chivox.WordGrade = (int)(float.Parse(result["result"]["overall"].ToString()));
                    if (Chivox.WordGrade < 30) {
                        Chivox.WordGrade = 0;
                    }
                    else {
                        int index = int.Parse(result["result"]["index"].ToString());
                        Chivox.SentRec = result["params"]["request"]["lm"][index - 1]["text"].ToString();
                        Chivox.ChooseSentence();
                    }
                    if (voiceModule) {
                        voiceModule.onReturnSentenceReceived();
                    }
                    break;
                case "en.pred.score":
                    Chivox.WordGrade = Int32.Parse(result["result"]["overall"].ToString());
                    Chivox.Charalist.Clear();
                    Chivox.SensScoreList.Clear();
                    Chivox.Integrity = (int)float.Parse(result["result"]["integrity"].ToString());
                    Chivox.Accuracy = (int)float.Parse(result["result"]["pron"].ToString());
                    Chivox.FluencyOverall = (int)float.Parse(result["result"]["fluency"].ToString());
                    //detail有多个
                    for (int detailIndex = 0; detailIndex < result["result"]["details"].Count; detailIndex++) {
                        for (int j = 0; j < result["result"]["details"][detailIndex]["snt_details"].Count; j++) {
                            if (((IDictionary)result["result"]["details"][detailIndex]["snt_details"][j]).Contains("score")) {
                                // 取char 和score 结合
                                Chivox.Charalist.Add(new WordBankData.WordBankObj.CharaObj(result["result"]["details"][detailIndex]["snt_details"][j]["char"].ToString(), (int)(float.Parse(result["result"]["details"][detailIndex]["snt_details"][j]["score"].ToString()))));
                            }
                            else {
                                Chivox.Charalist.Add(new WordBankData.WordBankObj.CharaObj(result["result"]["details"][detailIndex]["snt_details"][j]["char"].ToString(), -1));
                            }
                        }
                        if (!Chivox.SensScoreList.ContainsKey(result["result"]["details"][detailIndex]["text"].ToString())) {
                            Chivox.SensScoreList.Add(result["result"]["details"][detailIndex]["text"].ToString(), (int)(float.Parse(result["result"]["details"][detailIndex]["score"].ToString())));
                        }
                    }

                    if (voiceModule) {
                        voiceModule.onReturnParagraphReceived();
                    }
                    break;
                // These two types set only the grade and send no notification to the voice module.
                // IsCalculating is still cleared below.
                case "en.pqan.score":
                    Chivox.WordGrade = Int32.Parse(result["result"]["overall"].ToString());

                    Debug.Log(Int32.Parse(result["result"]["overall"].ToString()));
                    break;
                case "en.pict.score":
                    Chivox.WordGrade = Int32.Parse(result["result"]["overall"].ToString());

                    Debug.Log(Int32.Parse(result["result"]["overall"].ToString()));
                    break;
                default:
                    throw new Exception("Unsupported RecordType");
            }

            if (Data.loginData.data.type == "sales") {
                string recordid = result["recordId"].ToString();
                SaveCallRecord(recordid);
            }
            else {
                if (action == null) {
                    Debug.Log("无回调");
                }
                else {
                    Debug.Log("回调");
                }
                action?.Invoke();
            }
        }
        isResult = false;
        isFirst = false;
        if (voiceModule) {
            voiceModule.IsCalculating = false;
        }
    }
    /// <summary>
    /// The dialog is built once and then reused. Listeners are removed before they are added, so
    /// each button runs only the callbacks from the latest call.
    /// </summary>
    public void ConfirmDialog(string pMessage, UnityAction onConfirmYesClicked, UnityAction onConfirmNoClicked, bool cancelEnabled = true) {
        if (confirmDialog == null) {
            GameObject canvas = GameObject.Find("Canvas");
            string confirmGroupPath = Constants.pathPrefabRes + "ConfirmGroup";
            confirmDialog = Instantiate(Resources.Load<GameObject>(confirmGroupPath));
            confirmDialog.gameObject.transform.SetParent(canvas.transform, false);
            confirmDialog.gameObject.transform.SetAsLastSibling();
        }
        confirmDialog.gameObject.SetActive(true);
        TextMeshProUGUI txt = confirmDialog.transform.Find("ConfirmDialog/DetailsText").
        GetComponent<TextMeshProUGUI>();
        txt.text = pMessage;
        GameObject noButtonObj = this.confirmDialog.transform.Find("ConfirmDialog/NoButton").gameObject;
        // With cancelEnabled false, the No button is hidden and only Yes can close the dialog.
        noButtonObj.SetActive(cancelEnabled);
        noButtonObj.GetComponent<Button>().onClick.RemoveAllListeners();
        noButtonObj.GetComponent<Button>().onClick.AddListener(onConfirmNoClicked);
        this.confirmDialog.transform.Find("ConfirmDialog/YesButton").
        GetComponent<Button>().onClick.RemoveAllListeners();
        this.confirmDialog.transform.Find("ConfirmDialog/YesButton").
        GetComponent<Button>().onClick.AddListener(onConfirmYesClicked);
    }

    /// <summary>
    /// While logged in, the quit is cancelled and WantToQuit saves the session first.
    /// CloseOtherprocess then clears Director.isLogin, so the next Quit reaches the else branch and
    /// deletes the engines.
    /// </summary>
    void OnApplicationQuit() {
        if (Director.isLogin) {
            isDele = true;
            Application.CancelQuit();
            WantToQuit();
        }
        else {
            //程序退出前销毁引擎
            if (!isDele)
                Singleton<AiEngineManager>.Instance.DeleteEngin();
            if (Singleton<AilasAiEngineManager>.Instance._mAiEngine_Ailas != null)
                Singleton<AilasAiEngineManager>.Instance.DeleteEngin();

            return;
        }
    }
    /// <summary>
    /// Deletes the recorded wav files and shows a waiting message. Sales logins go straight to
    /// CloseOtherprocess, while other logins first send the card time and, without the AI engine,
    /// log out. Each completion callback calls CloseOtherprocess. The return value is not used.
    /// </summary>
    private bool WantToQuit() {
        DeleteExamData();


        ConfirmDialog("正在保存相关数据，请稍等...", () => {

        }, () => { }, true);

        // Both buttons are hidden so the wait message cannot be closed. CloseOtherprocess shows
        // Yes again when the work is done.
        confirmDialog.transform.Find("ConfirmDialog/NoButton").gameObject.SetActive(false);
        confirmDialog.transform.Find("ConfirmDialog/YesButton").gameObject.SetActive(false);

        if (Data.loginData.data.type == "sales") {
            CloseOtherprocess();
        }
        else {
            UpdateUserCardTime();
            if (!Constants.isAiEngine) {
                Logout();
            }
        }
        return false;
    }



    /// <summary>
    /// Sends the run time as whole seconds, rounded down, and on failure starts the same request
    /// again with no retry counter.
    /// </summary>
    private void UpdateUserCardTime() {
        StartCoroutine(WebTools.UpdateUserCardTime((int)Mathf.Floor(Data.runTime), () => {
            isUpdateUserCardTime = true;
            CloseOtherprocess();
        }, () => {
            UpdateUserCardTime();
        }));
    }


    /// <summary>
    /// Sends the count of replies handled through Update, retrying after each failure in the same
    /// way as UpdateUserCardTime.
    /// </summary>
    private void UpdateUserAiEngine() {
        StartCoroutine(WebTools.UpdateUserAiEngine(Data.userAiEngineTimes, () => {
            isUpdateUserAiEngine = true;
            CloseOtherprocess();
        }, () => {
            UpdateUserAiEngine();
        }));
    }

    /// <summary>
    /// Only a completion callback is passed, so isLogout is set only when that callback runs.
    /// </summary>
    private void Logout() {
        StartCoroutine(WebTools.Logout(() => {
            isLogout = true;
            CloseOtherprocess();
        }));
    }


    /// <summary>
    /// Called from every completion callback and from the sales path, it does nothing until every
    /// required flag is set. Then it deletes the engine, closes the database, unloads the bundles,
    /// clears the login and shows the final dialog.
    /// </summary>
    private void CloseOtherprocess() {
        if (!isUpdateUserAiEngine) {
            return;
        }
        if (!isUpdateUserCardTime) {
            return;
        }
        if (!Constants.isAiEngine && !isLogout) {
            return;
        }
        Singleton<AiEngineManager>.Instance.DeleteEngin();
        DevelopEngine.MonoSingleton<OperatingDB>.Instance.db.CloseSqlConnection();
        if (AssetbundleManager.BookBundle != null) {
            AssetbundleManager.BookBundle.Unload(true);
        }
        if (AssetbundleManager.WordBundle != null) {
            AssetbundleManager.WordBundle.Unload(true);
        }

        Director.isLogin = false;
        // Files anywhere under WTR are listed, and each one is deleted by name joined to the top
        // WTR folder.
        if (Directory.Exists(Application.temporaryCachePath + "/WTR")) {
            DirectoryInfo direction = new DirectoryInfo(Application.temporaryCachePath + "/WTR");
            FileInfo[] files = direction.GetFiles("*", SearchOption.AllDirectories);
            for (int i = 0; i < files.Length; i++) {
                File.Delete(Application.temporaryCachePath + "/WTR/" + files[i].Name);
            }
        }
        // ConfirmDialog sets only the No button's active state, so the Yes button hidden by
        // WantToQuit has to be shown again here.
        if (confirmDialog != null) {
            confirmDialog.transform.Find("ConfirmDialog/YesButton").gameObject.SetActive(true);
        }
        ConfirmDialog("保存成功，点击确定按钮退出。", () => {
            Application.Quit();
        }, () => {
        }, false);

        // Quits on its own after the countdown, even if Yes is never pressed.
        StartCoroutine(AutoQuit());
    }

    /// <summary>
    /// Writes "(3s)", "(2s)" and "(1s)" one second apart, then quits. The count only goes down
    /// while confirmDialog exists.
    /// </summary>
    private IEnumerator AutoQuit() {
        int t = 3;
        while (t > 0) {
            if (confirmDialog != null) {
                confirmDialog.transform.Find("ConfirmDialog/DetailsText").GetComponent<TextMeshProUGUI>().text = "保存成功，点击确定按钮退出。" + "(" + (t) + "s)";
                t--;
                yield return new WaitForSeconds(1);
            }
        }
        Application.Quit();
    }

    /// <summary>
    /// Rebuilds the phone score chart. It clears the old bars and the caller's two lists, then
    /// clones iPAPanel once per entry of wordObj.ipaList. Each clone gets a bar and an x-axis
    /// label, in the same order as barXipas and barXLabels.
    /// </summary>
    public void SetIpaBar(WordBankData.WordBankObj wordObj, GameObject pContent, List<Text> barXLabels, List<string> barXipas, GameObject iPAPanel) {
        if (!pContent) {
            return;
        }
        // The ScrollRect is expected on pContent's grandparent.
        ScrollRect pScrollRect = pContent.transform.parent.parent.GetComponent<ScrollRect>();
        pScrollRect.horizontal = false;
        pContent.GetComponent<ContentSizeFitter>().enabled = false;
        // GetComponentInChildren finds pContent's own RectTransform first, and enumerating a
        // Transform yields its direct children, so this loop destroys every existing bar panel.
        foreach (RectTransform child in pContent.GetComponentInChildren<RectTransform>()) {
            Destroy(child.gameObject);
        }
        RectTransform rectTransform = pContent.GetComponent<RectTransform>();
        // Resets the content to a fixed width and a zero height offset before any bars are added.
        SetRectTransformDeltaSize(rectTransform, new Vector2(557.39f, 0));
        //序列清空
        barXLabels.Clear();
        barXipas.Clear();
        // With six or more phones, the content grows through ContentSizeFitter and scrolls
        // sideways. With fewer, the fixed width set above stays in place.
        if (wordObj.ipaList.Count >= 6) {
            pScrollRect.horizontal = true;
            pContent.GetComponent<ContentSizeFitter>().enabled = true;
        }
        foreach (WordBankData.WordBankObj.CharaObj chara in wordObj.ipaList) {
            // 数据多条
            ChartData2D set = new ChartData2D();
            // Slot 0 holds the score and the empty slot holds the rest up to wordScoreMax; for
            // example, a score of 70 with a max of 100 gives 70 and 30.
            set[0, 1] = chara.score;
            // Together with slot 0, this fills each bar up to wordScoreMax. A score of 70 with a
            // max of 100 gives 70 and 30.
            set[Constants.emptyChartIndex, 1] = Constants.wordScoreMax - chara.score;

            // ipa图克隆
            GameObject ipaObj = Instantiate(iPAPanel);
            ipaObj.gameObject.SetActive(true);
            ipaObj.transform.SetParent(pContent.transform);
            ipaObj.transform.localScale = Vector3.one;
            RectTransform ipaObjRect = ipaObj.GetComponent<RectTransform>();
            // The x and y of the position are set to 0 while z is kept.
            ipaObjRect.position = new Vector3(0, 0, ipaObjRect.position.z);
            Text barXLabel = ipaObj.GetComponentInChildren<Text>();

            if (!Constants.ipaChart.ContainsKey(chara.chara)) {
                Debug.Log("不存在的音标------>" + chara.chara);
            }
            // The label shows the display form from Constants.ipaChart, while barXipas keeps the
            // raw key for click handling.
            barXLabel.text = Constants.ipaChart[chara.chara];

            // 将每个ipa的 / 存起来，用于点击ipa（xy轴）时使用
            barXipas.Add(chara.chara);
            // Xlabel存起来，用于随奇变化其颜色
            barXLabels.Add(barXLabel);

            // 获取BarChart，给其数据赋值
            BarChart chart = ipaObj.GetComponentInChildren<BarChart>();
            // 参数可在bar 组件中设计
            // width 总barxlabel宽度。tickness条形图cloumn宽度   spcing=tikness*spcing
            // width = (a * Spacing + Thickness) * (a - 1) + Thickness + RestWidth  
            chart.Spacing = 0.1f;
            // With Spacing 0.1 and Thickness 1, the width formula above gives the column layout
            // for each bar.
            chart.Thickness = 1;
            chart.SetValues(ref set);
        }



    }

    /// <summary>
    /// Sets the RectTransform's sizeDelta to newSize while keeping the pivot point in place. deltaX
    /// is how much the size shrinks, and the pivot splits that change between the two edges.
    /// </summary>
    public void SetRectTransformDeltaSize(RectTransform trans, Vector2 newSize) {
        float deltaX = -newSize.x - trans.offsetMin.x + trans.offsetMax.x;
        float deltaY = -newSize.y - trans.offsetMin.y + trans.offsetMax.y;

        // Example: offsetMin.x -100, offsetMax.x 100, pivot 0.5 and new width 300 give a deltaX of
        // -100. The edges become -150 and 150, so the width is 300 and stays centred.
        trans.offsetMin = new Vector2(trans.offsetMin.x + trans.pivot.x * deltaX, trans.offsetMin.y + trans.pivot.y * deltaY);
        trans.offsetMax = new Vector2(-(-trans.offsetMax.x + (1f - trans.pivot.x) * deltaX), -(-trans.offsetMax.y + (1f - trans.pivot.y) * deltaY));
    }

    /// <summary>
    /// Deletes every file ending in ".wav", with a case-sensitive match, in all folders under
    /// StreamingAssets/Listening, and leaves other files alone.
    /// </summary>
    public void DeleteExamData() {
        string dirPath = Application.streamingAssetsPath + "/Listening";
        if (Directory.Exists(dirPath)) {
            DirectoryInfo directory = new DirectoryInfo(dirPath);
            FileInfo[] files = directory.GetFiles("*", SearchOption.AllDirectories);
            if (files.Length != 0) {
                for (int i = 0; i < files.Length; i++) {
                    if (files[i].Name.EndsWith(".wav")) {
                        File.Delete(files[i].FullName);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only resets Chivox.warrantId, and nothing is read or returned despite the name.
    /// </summary>
    public void GetWarrantId() {
        Chivox.warrantId = "";
    }
}
