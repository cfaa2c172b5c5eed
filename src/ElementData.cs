using Newtonsoft.Json;
using System.Collections.Generic;

/// <summary>
/// 个人中心元素数据
/// </summary>
[System.Serializable]
public class ElementData
{
    /// <summary>
    /// 元素 课本名+书本版本+年级+章节总数+章节名(Book1_BJ_1_1_1-60)
    /// </summary>
    public string index;
    /// <summary>
    /// 元素类型
    /// </summary>
    public ElementType type;
    /// <summary>
    /// 听力得分
    /// </summary>
    public float listeningScore;
    /// <summary>
    /// 阅读得分
    /// </summary>
    public float readingScore;
    /// <summary>
    /// 口语得分
    /// </summary>
    public float speakingScore;
    /// <summary>
    /// 总分
    /// </summary>
    public float totalScore;
    /// <summary>
    /// 年级
    /// </summary>
    public int style = 1;
    /// <summary>
    /// 听力测试次数
    /// </summary>
    public int attemptListening;
    /// <summary>
    /// 阅读测试次数
    /// </summary>
    public int attemptReading;
    /// <summary>
    /// 口语测试次数
    /// </summary>
    public int attemptSpeaking;
    
    /// <summary>
    /// 首次测试时间
    /// </summary>
    public string firsttime;

    /// <summary>
    /// 听力分数列表
    /// </summary>
    public List<float> listListeningScore;
    //口语分数列表
    public List<float> listSpeakingScore;
    //阅读分数列表
    public List<float> listReadingScore;
    //总分列表
    public List<float> listTotalScore;
}

/// <summary>
/// Server response wrapper; code and info carry the request result.
/// </summary>
[System.Serializable]
public class ElementListData
{
    public string code;
    public string info;
    public ElementDataObj data;

    [System.Serializable]
    public class ElementDataObj
    {
        public List<ElementData> elementList;
    }
}
