/*
 * Wraps the scoring engine. The constructor copies the provision file, builds the creation JSON
 * and creates the engine, storing it in MEngine only when OnCreateSuccess fires. Run starts an
 * evaluation either fed by the caller through Feed or recorded by the engine itself to a wav file,
 * with the scoring mode chosen from the record type. Results reach AiEngineListener, which
 * forwards their text to the static _CallBack. Every other method dereferences MEngine, so they
 * all depend on creation having succeeded first.
 */
using System;
using System.IO;
using UnityEngine;
using ChivoxMedia;
using LitJson;
using UnityEngine.UI;
using AILayer;
using AiEngine = AILayer.AiEngine;
using ChivoxAIEngine;
using System.Text.RegularExpressions;

public class Aiengine1
{
    [SerializeField]
    string MProvisionPath;

    [SerializeField]
    string MVadPath;

    [SerializeField]
    string MAudioPath;

    [SerializeField]
    string MLogPath;

    [SerializeField]
    string MRocordPath;

    public Engine MEngine;

    /// <summary>
    /// Static, so one subscriber list serves all instances; it receives the text of every callback
    /// kind, including errors, VAD and sound-intensity events.
    /// </summary>
    public static Action<string> _CallBack;

    //cloud.chivox.com的appKey和secretKey
    string AppKey = "YOUR_APP_KEY";
    string SecreKey = "YOUR_SECRET_KEY";

    IEvalResultListener MListener = new AiEngineListener();

    public Aiengine1()
    {
        // Copies the provision file out of StreamingAssets and keeps the returned path, which the
        // creation JSON below passes to the engine.
        MProvisionPath = AIEngineUtility.CopyStreamingAssets("aiengine.provision");
        MLogPath = Path.Combine(Application.persistentDataPath, "log.txt");
        MRocordPath = Path.Combine(Application.persistentDataPath, "1.wav");
        // Playback and GetAudio read the recording that the recorder mode saves.
        MAudioPath = MRocordPath;

        Debug.Log("provisionPath: " + MProvisionPath);
        Debug.Log("rocordPath: " + MRocordPath);
        Debug.Log("OnButtonInit succeed");

        JsonData JCreate = new JsonData
        {
            //cloud.chivox.com
            ["appKey"] = AppKey,
            ["secretKey"] = SecreKey,
            ["provision"] = MProvisionPath,
            ["cloud"] = new JsonData()
        };
        JCreate["cloud"]["server"] = "ws://cloud.chivox.com";
        JCreate["prof"] = new JsonData();
        JCreate["prof"]["enable"] = 1;
        JCreate["prof"]["output"] = MLogPath;

        // MEngine is set only in OnCreateSuccess; OnCreateFail only logs and leaves it null. The
        // log line after this call runs whatever the outcome.
        Engine.Create(JCreate, OnCreateSuccess, OnCreateFail);
        Debug.Log("OnButtonNew succeed");
    }
    void OnCreateSuccess(Engine engine)
    {
        Debug.Log("Engine Create Success ");
        MEngine = engine;
    }
    void OnCreateFail(RetValue err)
    {
        Debug.Log("Engine Create Fail");
    }

    /// <summary>
    /// Starts an evaluation whose audio the caller pushes through Feed, declared as 16000 Hz mono
    /// wav with 2 bytes per sample. The user ID is read from Data.loginData, so that login data
    /// must be filled in first.
    /// </summary>
    public void Run(string refText, AiEngine.RecordType recordType)
    {
        JsonData JStart = new JsonData();
        JStart["coreProvideType"] = "cloud";
        JStart["app"] = new JsonData();
        JStart["app"]["userId"] = Data.loginData.data.account;
        JStart["audio"] = new JsonData();
        JStart["audio"]["audioType"] = "wav";
        JStart["audio"]["channel"] = 1;
        JStart["audio"]["sampleBytes"] = 2;
        JStart["audio"]["sampleRate"] = 16000;
        JStart["request"] = new JsonData();

        // WORD, SENTENCE, LIMITED and PARAGRAPH each pick a coreType; IPA and any other value
        // leave coreType unset, so the request is sent without one.
        switch (recordType)
        {
            case AiEngine.RecordType.WORD:
                JStart["request"]["coreType"] = "en.word.score";
                break;
            case AiEngine.RecordType.SENTENCE:
                JStart["request"]["coreType"] = "en.sent.score";
                break;
            case AiEngine.RecordType.LIMITED:
                JStart["request"]["coreType"] = "en.sent.rec";
                break;
            case AiEngine.RecordType.PARAGRAPH:
                JStart["request"]["coreType"] = "en.pred.exam";
                break;
            case AiEngine.RecordType.IPA:
                break;
            default:
                break;
        }
        JStart["request"]["refText"] = refText;
        // The token ID is discarded, so results are matched only through the shared listener; the
        // start result is only logged.
        RetValue RetVal = MEngine.Start(new AudioSrc.OuterFeed(), out string TokenID, JStart, MListener);
        Debug.Log("开始评测" + ((RetVal.ErrID == 0) ? "成功" : "失败") + ";Time：" + DateTime.Now);
    }
    /// <summary>
    /// Pushes one chunk of audio into the evaluation started by the OuterFeed Run, sending the
    /// whole buffer; buff must not be null, since its Length is read.
    /// </summary>
    public void Feed(byte[] buff)
    {
        //在Update里循环传入buff
        RetValue RetVal = MEngine.Feed(buff, buff.Length);
        Debug.Log("传入录音数据" + ((RetVal.ErrID == 0) ? "成功" : "失败"));
    }

    /// <summary>
    /// Starts an evaluation that uses the engine's own recorder instead of Feed, with the fixed
    /// user ID "009" rather than the login account.
    /// </summary>
    public void Run(string refText, AiEngine.RecordType recordType,int recordTime)
    {
        JsonData JStart = new JsonData();
        JStart["coreProvideType"] = "cloud";
        JStart["app"] = new JsonData();
        JStart["app"]["userId"] = "009";
        JStart["audio"] = new JsonData();
        JStart["audio"]["audioType"] = "wav";
        JStart["audio"]["channel"] = 1;
        JStart["audio"]["sampleBytes"] = 2;
        JStart["audio"]["sampleRate"] = 16000;
        JStart["request"] = new JsonData();
        JStart["request"]["refText"] = refText;

        switch (recordType)
        {
            case AiEngine.RecordType.WORD:
                // For words containing an ellipsis, the ellipsis is spaced out and runs of
                // whitespace collapsed: "hel...lo" becomes "hel ... lo", and "a ... b" first
                // becomes "a  ...  b" and then "a ... b" again.
                if (refText.Contains("..."))
                {
                    refText = refText.Replace("...", " ... ");
                    JStart["request"]["refText"] = Regex.Replace(refText.Trim(), @"\s+", " ");
                }

                JStart["request"]["coreType"] = "en.word.score";
                break;
            case AiEngine.RecordType.SENTENCE:
                JStart["request"]["coreType"] = "en.sent.score";
                break;
            case AiEngine.RecordType.LIMITED:
                JStart["request"]["coreType"] = "en.sent.rec";
                break;
            case AiEngine.RecordType.PARAGRAPH:
                JStart["request"]["coreType"] = "en.pred.exam";
                break;
            case AiEngine.RecordType.IPA:
                break;
            default:
                break;
        }
        //与使用Feed方式相比，多使用的下面两个语句开启收音功能
        AudioSrc.InnerRecorder Source = new AudioSrc.InnerRecorder();
        Source.recordParam = new RecordParam();
        // Adds 1000 to recordTime in the same unit, so 3000 becomes 4000.
        Source.recordParam.Duration = recordTime + 1000;
        Source.recordParam.SaveFile = MRocordPath;

        // Unlike the Feed variant, the start result is neither logged nor checked.
        RetValue RetVal = MEngine.Start(Source, out string TokenID, JStart, MListener);
    }

    public void Stop()
    {
        RetValue RetVal = MEngine.Stop();
        Debug.Log("停止评测" + ((RetVal.ErrID == 0) ? "成功" : "失败"));
    }

    public void Cancel()
    {
        RetValue RetVal = MEngine.Cancel();
        Debug.Log("取消评测" + ((RetVal.ErrID == 0) ? "成功" : "失败"));
    }

    /// <summary>
    /// 得到文件播放录音文件
    /// </summary>
    public void PlayBack(AudioSource source)
    {
        AudioPlayer.SharedInstance().MAudioSource = source;
        // PlayOneShot is given the file path, not a clip.
        AudioPlayer.SharedInstance().PlayOneShot(MAudioPath);
    }

    /// <summary>
    /// 获取audio片频
    /// </summary>
    /// <returns></returns>
    public AudioClip GetAudio()
    {
        // Returns null when the file is missing or loading it reports an error.
        if (File.Exists(MAudioPath))
        {
            WWW www = new WWW("file://" + MAudioPath);
            // Busy-waits on the calling thread until the load finishes, so the frame is held up
            // until then.
            do
            {
                //目的: 有时候下载的音频不存在不完整，等待完成
            }
            while (!www.isDone);

            if (string.IsNullOrEmpty(www.error))
            {
                return www.GetAudioClip();
            }
        }
        return null;
    }

    public void DeleteEngine()
    {
        MEngine.Destroy();
    }

}
