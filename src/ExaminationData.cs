/*
 * Serializable shapes for exam papers, answers and history. GrammarPaperRequestData adds a paper
 * payload to the shared code and info fields of RequestBaseData. A paper holds typed groups, each
 * group holds topics, and each topic carries single and complex choice problems whose options are
 * looked up by id. ExaminationResultData and ExaminationTopicResultData hold a finished attempt's
 * scores, and ExaminationAllHistory wraps a list of past records.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;



/// <summary>
/// Base for responses that carry a status code and info text; GrammarPaperRequestData adds a typed
/// data field to it.
/// </summary>
[System.Serializable]
public class RequestBaseData
{
	public int code;
	public string info;
}

[System.Serializable]
public class GrammarPaperRequestData : RequestBaseData
{
	public GrammarPaperData data;
}

[System.Serializable]
public class GrammarPaperData
{
	public int vid;
	public int gid;
	public int esTime;
	public int tCounts;
	/// <summary>
	/// Each entry pairs a title id with its list of grammar points.
	/// </summary>
	public List<TitleGrammar> titleGms;
	public List<ExaminationPaperDate> paper;
}



//听力，语法，阅读共用

[System.Serializable]
public class TitleGrammar
{
	public int tid;
	public List<string> gm;
}

[System.Serializable]
public class ExaminationPaperDate
{
	public string type;
	public float totalScore;
	public float eachScore;
	public List<ExaminationTopicDate> topic;
}

[System.Serializable]
public class ExaminationTopicDate
{
	public int topicID;//内容的唯一Id
	public int testBasketID;
	public string date;//日期
	public int counts;
	public int estimatedTime;
	public bool open;
	public int type;//题组类型：1.听力  2.语法  3.阅读
	public string titleid;
	public string gradeMain;
	public List<string> gradeSub;
	public string typeMain;
	public string typeSub;
	public string bookVerID;
	public string typeid;
	public string labels;
	/// <summary>
	/// Both fields use the same problem shape, so a topic can hold a single-choice and a complex
	/// problem side by side.
	/// </summary>
	public ExaminationChoiseProblemDate single;
	public ExaminationChoiseProblemDate complex;
	public float duration;//毫秒，点击开始-完成计时，用于测评历史数据统计
	public string link;//资源链接及版本号，从题库获取，json里获取此字段，判断是否url,不是
}



[System.Serializable]
public class ExaminationOtherTopicDate
{
	public string subjectId;
	public string editionId;
	public string pharseId;
	public string gradeId;
	public string unitId;
	public string title;
	public int titleid;
	public int numberOptions;
	public List<ExaminationOptionDate> options;
	public string answer;
	public int estimatedTime;
	public string link;
    public string rightLink;
}

[System.Serializable]
public class ExaminationChoiseProblemDate
{
	public List<string> title;             //文字内容
	public string titleDesc;               //文字内容描述
	public string listeningAudio;          //听力的音频文件
	public string listeningText;           //听力文本
	public List<ExaminationOptionDate> options;        //选项列表
	public string optionsType;             //选项类型 text, picture 
	public List<string> answers;           //正确答案列表
	public List<string> userAnswers;       //用户所做答案列表
	public List<string> grammar;           //语法点列表
	public string labels;                  //标签
	public List<string> analysis;          //解析
	public List<string> correction;        //改正
	public string remarks;                 //备注

	public bool isDo;  //是否做了该题
	public bool isRight;  //用户所做的是否正确
	
	public int id;   //该题在试卷列表中的索引

    /// <summary>
    /// 根据ID找选项
    /// </summary>
    /// <param name="pID"></param>
    /// <returns></returns>
	public ExaminationOptionDate Option(string pID)
	{
		// Returns null when no option has this id, and throws if two options share it.
		return options.Where(obj => obj.id == pID).SingleOrDefault();
	}
}

[System.Serializable]
public class ExaminationOptionDate
{
	public string id;
	public string op;
}

//结果数据
[System.Serializable]
public class ExaminationResultData
{
	public float score;
	public float spendTime;
	public int date;
	public List<ExaminationTopicResultData> answers;
}

[System.Serializable]
public class ExaminationTopicResultData
{
	public string tid;
	public float duration;
	public int tNum;
	public float score;
	public List<string> answers1;
	public List<string> answers2;
}

/// <summary>
/// Carries the same code and info fields as RequestBaseData but does not derive from it.
/// </summary>
[System.Serializable]
public class ExaminationAllHistory
{
	public int code;
	public string info;
	public List<ExaminationHistory> data;
}

[System.Serializable]
public class ExaminationHistory
{
	public int id;
	public string date;
	public int time;
	public float score;
	public string bookVer;
	public string grade;
	public int titleNum;
}
