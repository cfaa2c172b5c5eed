/*
 * Keeps the state of one speech-scoring session in static fields: the text being scored, the
 * record type, and results such as per-character data, sentence scores, fluency, integrity and
 * accuracy, which other code writes through the setters. StartRecord stores the text and type and
 * starts recording. The stop and upload methods pass text, type and clip to AiEngineManager, and
 * Constants.isAiEngine picks StopRecordInWin or StopsSoundEngineRecordInWin. The
 * ChooseSentenceRecord overloads score a list of candidate sentences joined by "|", and
 * ChooseSentence then maps the recognised sentence in SentRec back to its index in that list.
 */
using System.Collections.Generic;
using UnityEngine;
using static WordBankData;
using AILayer;
using AILayer.AiEngine;


public class Chivox
{

    // 设置获取数据
    private static string _sentText;
    private static RecordType _recordType;
    private static List<WordBankObj.CharaObj> _charalist = new List<WordBankObj.CharaObj>();
    private static Dictionary<string, int> _sensscoreList = new Dictionary<string, int>();
    private static int _wordGrade;
    private static int _fluencyOverall;
    private static int _integrity;
    private static int _accuracy;
    private static string _sentRec;
    static List<string> sentences;
    public static string warrantId = "";

    private static string _result;
    private static string _audioUrl;
    private static string _id;

    public static string SentText
    {
        set {
            _sentText = value;
        }
        get {
            return _sentText;
        }
    }
    public static List<WordBankObj.CharaObj> Charalist
    {
        get
        {
            return _charalist;
        }
        set {
            _charalist = value;
        }
    }
    public static Dictionary<string, int> SensScoreList
    {
        get
        {
            return _sensscoreList;
        }
        set {
            _sensscoreList = value;
        }
    }
    public static int WordGrade
    {
        set
        {
            _wordGrade = value;
        }
        get { return _wordGrade; }
    }
    public static int FluencyOverall
    {
        get
        {
            return _fluencyOverall;
        }
        set {
            _fluencyOverall = value;
        }
    }
    public static int Integrity
    {
        get
        {
            return _integrity;
        }
        set {
            _integrity = value;
        }
    }
    public static int Accuracy
    {
        get
        {
            return _accuracy;
        }
        set {
            _accuracy = value;
        }
    }
    public static string SentRec
    {
        set
        {
            _sentRec = value;
        }
        get { return _sentRec; }
    }
    public static string Result
    {
        get
        {
            return _result;
        }
        set {
            _result = value;
        }
    }
    public static string AudioUrl
    {
        get
        {
            return _audioUrl;
        }
        set {
            _audioUrl = value;

            if (_audioUrl.Contains(":8002")) {
                _audioUrl = _audioUrl.Replace(":8002","");
            }

            _audioUrl = "https://" + _audioUrl + ".mp3";
            Debug.Log("[audio url]-->" + _audioUrl);
        }
    }
    public static string ID {
        get {
            return _id;
            
        }
        set {
            _id = value;
        }
    }

    /// <summary>
    /// Stores pText and pRecordType for the later stop call, and starts recording only when
    /// Tools.isFakeLogin is false. pRrcordTime and action are passed on to StartRecordInWin.
    /// </summary>
    public static void StartRecord(string pText, RecordType pRecordType, float pRrcordTime = 2f,System.Action action = null)
    {
        _sentText = pText;
        _recordType = pRecordType;

        if (Tools.isFakeLogin == false)
        {
            AiEngineManager.Instance.StartRecordInWin(pRrcordTime, action);
        }
    }
    /// <summary>
    /// Calls the engine's stop path, sending the _sentText and _recordType stored by the last
    /// StartRecord together with audioClip.
    /// </summary>
    public static void StartRecord(string pText, RecordType recordType, AudioClip audioClip)
    {
        if (Constants.isAiEngine)
        {
            AiEngineManager.Instance.StopRecordInWin(_sentText, _recordType, audioClip);
        }
        else
        {
            AiEngineManager.Instance.StopsSoundEngineRecordInWin(_sentText, _recordType, audioClip);
        }

    }

    /// <summary>
    /// Sends the given text and the Ailas RecordType to AilasAiEngineManager, without using the
    /// stored session fields.
    /// </summary>
    public static void StartAilasRecord(string pText, AiEngine_Ailas.RecordType recordType, AudioClip audioClip)
    {
        AilasAiEngineManager.Instance.StopRecordInWin(pText, recordType, audioClip);
    }

    public static void StopRecord(AudioClip audioClip = null)
    {
        if (Constants.isAiEngine)
        {
            AiEngineManager.Instance.StopRecordInWin(_sentText, _recordType, audioClip);
        }
        else
        {
            AiEngineManager.Instance.StopsSoundEngineRecordInWin(_sentText, _recordType, audioClip);
        }
    }

    /// <summary>
    /// Works like StopRecord above, but takes the record type from the caller and does nothing when
    /// Tools.isFakeLogin is true.
    /// </summary>
    public static void StopRecord( RecordType recordType,AudioClip audioClip=null)
    {
        if (Tools.isFakeLogin == false)
        {
            if (Constants.isAiEngine)
            {
                AiEngineManager.Instance.StopRecordInWin(_sentText, recordType, audioClip);
            }
            else
            {
                AiEngineManager.Instance.StopsSoundEngineRecordInWin(_sentText, recordType, audioClip);
            }
        }
    }

    public static void StartPlayback()
    {
        AiEngineManager.Instance.StartPlayback();
    }

    public static void StopPlayback()
    {
        AiEngineManager.Instance.StopPlayback();
    }

    public static AudioClip GetAudioClip() {
        return AiEngineManager.Instance.GetAudioClip();
    }


    /// <summary>
    /// An empty list returns at once and leaves the previous sentences in place. Otherwise the list
    /// is kept for ChooseSentence and joined with "|", so ["a","b","c"] gives "a|b|c" and a single
    /// item gives just that item. str starts as null, which string concatenation treats as empty.
    /// </summary>
    public static void ChooseSentenceRecord(List<string> pSentences) {
        if (pSentences.Count <= 0)
        {
            return;
        }

        sentences = pSentences;
        string str = null;
        for (int i = 0; i < pSentences.Count; i++)
        {
            if (i < pSentences.Count - 1)
            {
                str += pSentences[i] + "|";
            }
            else {
                str += pSentences[i];
            }
        }

        StartRecord(str,RecordType.LIMITED);

    }

    /// <summary>
    /// Joins the sentences the same way and passes the record time and callback on to StartRecord.
    /// </summary>
    public static void ChooseSentenceRecord(List<string> pSentences,float time,System.Action action=null)
    {
        if (pSentences.Count <= 0)
        {
            return;
        }

        sentences = pSentences;
        string str = null;
        for (int i = 0; i < pSentences.Count; i++)
        {
            if (i < pSentences.Count - 1)
            {
                str += pSentences[i] + "|";
            }
            else
            {
                str += pSentences[i];
            }
        }

        StartRecord(str, RecordType.LIMITED,time,action);

    }

    //选择句子上传
    public static void ChooseSentenceRecord(List<string> pSentences, RecordType recordType,AudioClip clip)
    {
        // Joins the sentences like the other overloads, but sends the text straight to the stop
        // path with the given clip. It does not go through StartRecord or _sentText and has no
        // fake-login check.
        if (pSentences.Count <= 0)
        {
            return;
        }

        sentences = pSentences;
        string str = null;
        for (int i = 0; i < pSentences.Count; i++)
        {
            if (i < pSentences.Count - 1)
            {
                str += pSentences[i] + "|";
            }
            else
            {
                str += pSentences[i];
            }
        }


        if (Constants.isAiEngine)
        {
            AiEngineManager.Instance.StopRecordInWin(str, recordType, clip);
        }
        else
        {
            AiEngineManager.Instance.StopsSoundEngineRecordInWin(str, recordType, clip);
        }


    }

    /// <summary>
    /// Returns the index of the first sentence exactly equal to SentRec, or -1 when none matches.
    /// It throws unless an earlier ChooseSentenceRecord has filled sentences and SentRec is not
    /// null.
    /// </summary>
    public static int ChooseSentence() {
        int idx = -1;
        for (int i = 0; i < sentences.Count; i++)
        {
            if (_sentRec.Equals(sentences[i])) {
                idx = i;
                break;
            }
        }
        return idx;

    }

}
