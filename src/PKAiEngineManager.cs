/*
 * Acts as the scene-wide entry point for pronunciation scoring: Awake registers this component as
 * the static Get instance, and Start hooks CallBack onto SingsoundEngine.Get so that engine's
 * results arrive here. StartRecord and StopRecord hand off to SingsoundEngine. CallBack forwards
 * each result to CoreEngine when one exists, sets Overall from the JSON and then raises
 * DOCallBack.
 */
using System;
using UnityEngine;
using LitJson;
using AILayer;
using AiEngine = AILayer.AiEngine;
using GameLink;

/// <summary>
/// 智云评测引擎管理器
/// </summary>
public class PKAiEngineManager : MonoBehaviour
{
    //单线模式
    private static PKAiEngineManager _instance;
    public static PKAiEngineManager Get { get { return _instance; } }

    Aiengine1 _aiengine;
    public int Overall { get; private set; }//总评分

    public Action DOCallBack;

    private void Awake()
    {
        // A later instance's Awake overwrites this, so Get returns the one that woke last.
        _instance = this;
    }

    void Start()
    {
        SingsoundEngine.Get.CallBack = CallBack;
    }

    void Update()
    {
    }

    /// <summary>
    /// 开始智云音素评测
    /// </summary>
    public void StartRecord(string input,AiEngine.RecordType recordType,float pRecordTime, Action action = null)
    {
        Debug.Log("start");
        // Math.Round with no mode rounds halves to even, so 2.5 becomes 2, 3.5 becomes 4 and 3.6
        // becomes 4.
        int recordTime = int.Parse(Math.Round(Convert.ToDouble(pRecordTime.ToString()), 0).ToString());

        SingsoundEngine.Get.StartRecorded(input, recordType, recordTime, null);
        
        // action runs as soon as the start call returns, not when scoring finishes.
        action?.Invoke();
    }

    /// <summary>
    /// 停止智云音素评测
    /// </summary>
    public void StopRecord()
    {
        SingsoundEngine.Get.Stop();
    }

    /// <summary>
    /// 智云评测回调
    /// </summary>
    /// <param name="result"></param>
    public void CallBack(string result)
    {
        Debug.Log(result);
        // When CoreEngine exists it receives the result, with an empty string sent as an error.
        // The JSON is parsed here too, for Overall; an empty string scores 0.
        if (CoreEngine.Get != null)
        {
            if (result == "")
            {
                CoreEngine.Get.ErrorCallBack(result);
            }
            else
            {
                CoreEngine.Get.SsEngineCallBack(result);
            }
        }
        if (result == "")
            Overall = 0;
        else
        {
            JsonData data = JsonMapper.ToObject(result);

            // A response carrying an errId key is scored 0.
            if (data.ContainsKey("errId"))
            {
                Overall = 0;
            }
            else
            {
                // Only en.word.score, read from result.pron, and en.sent.score, read from
                // result.overall, set Overall; any other coreType leaves the previous score in
                // place.
                switch (data["params"]["request"]["coreType"].ToString())
                {
                    case "en.word.score":
                        Overall = int.Parse(data["result"]["pron"].ToString());
                        break;
                    case "en.sent.score":
                        Overall = int.Parse(data["result"]["overall"].ToString());
                        break;
                }
            }
        }

        // Raised after Overall is updated, so handlers read the new score.
        DOCallBack?.Invoke();

    }

    public void DeleteEngine()
    {
        if (_aiengine != null)
        {
            _aiengine.DeleteEngine();
            _aiengine = null;
        }
    }
}
