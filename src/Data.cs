/*
 * Static session store shared across the app: it keeps the logged-in account, the master word
 * list, the selected book data and the version records in static fields. It loads them from
 * Resources text assets, the book-list asset bundle, database tables and JSON files under the
 * persistent data path. Init loads the master word list and PK properties, and LoadLoginData fills
 * the login fields and derives the membership flags from the account's cards. Database lookups
 * build fresh objects by splitting '|'-delimited columns. LoadVersionData must run before
 * FindPath, SavePath or FindVersion, since they all read and write versionData and persist it
 * through SaveVersionData.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using DevelopEngine;
using Mono.Data.Sqlite;
using UnityEngine;

public class Data
{
	/// <summary>
	/// Set by LoadLoginData: true when any card whose id is a value of Constants.SubjectDic has not
	/// yet expired.
	/// </summary>
	public static bool IsSubject = false;
	/// <summary>
	/// Set by LoadLoginData from the HIGHVIP card: true only while that card exists and its end
	/// time is after now; IsLeftTime additionally needs a timeleft above zero.
	/// </summary>
	public static bool IsAiLayer = false;
	public static bool IsLeftTime = false;
	public static bool IsInBeldeMex = false;//是否是通过空间主页进入，的
	public static int BeldeMex_LoginID = -1;//空间主页，此主页加载者的登录id
	/// <summary>
	/// Parsed by LoadLoginData; GetWordBankObjStruct, IsExitsSubject and the card flags read it, so
	/// they need a prior login load.
	/// </summary>
	public static LoginData loginData;
	public static bool isDownLoad = false;
	/// <summary>
	/// Filled by LoadMasterWordsData, which Init calls; FindWord and GetRandomWords throw a
	/// NullReferenceException if it has not been loaded yet.
	/// </summary>
	public static WordData masterWords;
	public static CourseData courseData;
	public static BookWordData bookWordData;
	public static MasteryData mastery;
	public static StudentData.CourseObj courseObj;	//当前选中课本
	public static CourseData.CoursesStruct courseStruct;
	/// <summary>
	/// In-memory word bank for one account, created lazily by GetWordBankObjStruct and replaced
	/// when the logged-in account changes.
	/// </summary>
	private static WordBankData studentWordBank;
	/// <summary>
	/// versionData is the local record under persistentDataPath/AI; serverVersionData is read
	/// separately from the persistentDataPath root by LoadServerVersionData.
	/// </summary>
	public static VersionData versionData;
	public static VersionData serverVersionData;
	/// <summary>
	/// Card with id AI_DEMO from the last login, or null when the account has none.
	/// </summary>
	public static LoginData.DataObj.CardObj cardObj;

	/// <summary>
	/// 每日可用ai引擎评测免费次数
	/// </summary>
	public static int userAiEngineTimes;

	public static float runTime = 0f;

	/// <summary>
	/// 存在目录
	/// </summary>
	public static string filePath;

	public static string LoginID;
    public static PKGamePropertiesData propertiesData = null;

    /// <summary>
    /// Entry names that SavePath keeps in versionData; every other entry is dropped when the
    /// storage folder changes.
    /// </summary>
    private static List<string> abList = new List<string>
    {
        "AI",
        "books",
        "word",
        "FilePath"
    };

    public static void Init()
	{
		Director.isLogin = true;
		Debug.Log("Data.init()");
		// The daily free AI evaluation count is reset to zero on each Init.
		userAiEngineTimes = 0;
		LoadMasterWordsData();
        PK_LoadPropertiesJson();
    }

	/// <summary>
	/// Reads the first matching row of basicmodule_pep; with no match, the returned WordObj is not
	/// null but keeps its default field values.
	/// </summary>
	public static WordData.WordObj FindMasterWordByMySQL(string pWord)
	{
		// The word is bound as a parameter, so it goes as it is (no quote doubling).
		var reader =
			Singleton<MySqlAcces>.Instance.Select("basicmodule_pep", new[] {"word"}, new[] {"="}, new[] {pWord}).CreateDataReader();
		WordData.WordObj wordObj = new WordData.WordObj();
		if(reader.Read())
		{
			wordObj.word = reader.GetString(reader.GetOrdinal("word"));
			wordObj.IPA = reader.GetString(reader.GetOrdinal("ipa"));
			wordObj.c1 = reader.GetString(reader.GetOrdinal("sense"));
			wordObj.c2 = reader.GetString(reader.GetOrdinal("sensetwo"));
			wordObj.c3 = reader.GetString(reader.GetOrdinal("sensethree"));
		}

		return wordObj;
	}


	/// <summary>
	/// Searches the in-memory master list: it returns null when the word is absent, and
	/// SingleOrDefault throws InvalidOperationException if the list holds the same word twice.
	/// </summary>
	public static WordData.WordObj FindWord(string pWord)
	{
		return masterWords.wordlist.Where(obj => obj.word == pWord).SingleOrDefault();
	}

	/// <summary>
	/// Parses a new ParagraphData from Resources on each call; nothing is cached.
	/// </summary>
	public static ParagraphData LoadMasterParagraphData()
	{
		return JsonUtility.FromJson<ParagraphData>(((TextAsset) Resources.Load(Constants.pathDataFromResource + "MasterParagraphList")).ToString());
	}

	public static WordData.WordObj FindMasterWord(string pWord)
	{
		// The word is wrapped in single quotes before it reaches Select, so embedded quotes are
		// doubled as in an SQL string literal: don't becomes 'don''t'.
		string newWord = pWord.Replace("'", "''");
		var reader = DevelopEngine.MonoSingleton<OperatingDB>.Instance.db.Select("MasterWordList", "word", "'" + newWord + "'");
		WordData.WordObj wordObj = new WordData.WordObj();
		if(reader.Read())
		{
			wordObj.word = reader.GetString(reader.GetOrdinal("word"));
			wordObj.IPA = reader.GetString(reader.GetOrdinal("ipa"));
			wordObj.c1 = reader.GetString(reader.GetOrdinal("sense"));
			wordObj.c2 = reader.GetString(reader.GetOrdinal("sensetwo"));
			wordObj.c3 = reader.GetString(reader.GetOrdinal("sensethree"));
			wordObj.s1 = "";
		}
		// Closed once the row's fields have been copied into wordObj.
		reader.Close();

		return wordObj;
	}

	public static void LoadMasterWordsData()
	{
		masterWords = JsonUtility.FromJson<WordData>(((TextAsset) Resources.Load(Constants.pathDataFromResource + "MasterWordList")).ToString());

	}

	/// <summary>
	/// The indices come from Tools.CreateRandom with bounds 0 and the list size; a word is added
	/// only once, so repeated indices yield fewer than count words.
	/// </summary>
	public static List<WordData.WordObj> GetRandomWords(int count)
	{
		List<WordData.WordObj> words = new List<WordData.WordObj>();
		List<int> indices = Tools.CreateRandom(count, 0, masterWords.wordlist.Count);
		foreach(var index in indices)
			if(!words.Contains(masterWords.wordlist[index]))
				words.Add(masterWords.wordlist[index]);

		return words;
	}

	/// <summary>
	/// Gets or creates the word-bank entry for pWord under the current account; logging in as a
	/// different account starts a fresh empty bank and discards the previous one.
	/// </summary>
	public static WordBankData.WordBankObj GetWordBankObjStruct(string pWord)
	{
		// One entry per word for the logged-in account, so saidtimes counts every attempt at it.
		if (studentWordBank == null || studentWordBank.account != loginData.data.account)
			studentWordBank = new WordBankData { account = loginData.data.account, wordbank = new List<WordBankData.WordBankObj>() };
		// The returned object is the one held in the bank's list, so changes made to it are kept
		// in the bank.
		WordBankData.WordBankObj wordObj = studentWordBank.wordbank.Find(w => w.word == pWord);
		if (wordObj == null)
		{
			// A new word starts unlearned, with zero attempts, a zero score and an empty IPA list,
			// and is added so that the next call finds it.
			wordObj = new WordBankData.WordBankObj
			{
				word = pWord,
				isLearned = false,
				saidtimes = 0,
				score = 0,
				ipaList = new List<WordBankData.WordBankObj.CharaObj>()
			};
			studentWordBank.wordbank.Add(wordObj);
		}
		return wordObj;
	}

	/// <summary>
	/// Looks up one paragraph row by id; when no row matches, the result has no id and null lists.
	/// A null id is looked up as an empty one.
	/// </summary>
	public static ParagraphData.ParagraphObj FindParagraphData(string id)
	{
		ParagraphData.ParagraphObj temp = new ParagraphData.ParagraphObj();
		string safeId = (id ?? "").Replace("'", "''");
		var datas =  DevelopEngine.MonoSingleton<OperatingDB>.Instance.db.Select("MasterParagraphList", "id", "'" + safeId + "'");
		if(datas.Read())
		{
			temp.id = datas.GetString(datas.GetOrdinal("id"));
			temp.sentences = new List<string>();
			temp.chinese = new List<string>();
			// Both columns are '|'-separated and paired by position, e.g. sentences A|B with
			// chinese a|b gives two pairs; chinese must split into at least as many pieces as
			// sentences, or the index goes out of range.
			string[] sentences = datas.GetString(datas.GetOrdinal("sentences")).Split('|');
			string[] chinese = datas.GetString(datas.GetOrdinal("chinese")).Split('|');
			for(int i = 0; i < sentences.Length; i++)
			{
				temp.sentences.Add(sentences[i]);
				temp.chinese.Add(chinese[i]);
			}
		}
		datas.Close();
		return temp;
	}

	/// <summary>
	/// Adds one BookObj per CourseData row with this gradeType, in reader order; the list is empty
	/// when no row matches.
	/// </summary>
	public static List<BookObj> GetBookObjs(string gradeType)
	{
		List<BookObj> bookObjs = new List<BookObj>();
		var datas = DevelopEngine.MonoSingleton<OperatingDB>.Instance.db.Select("CourseData", new string[] { "gradeType" }, new string[] { gradeType });
		while (datas.Read())
		{
			string version = datas.GetString(datas.GetOrdinal("version"));

			string grades = datas.GetString(datas.GetOrdinal("grades"));

			string name = datas.GetString(datas.GetOrdinal("name"));

			bookObjs.Add(new BookObj(version, grades, name));
		}

		return bookObjs;
	}

	/// <summary>
	/// Returns the gradeType of the last matching row, or 0 when no row matches; int.Parse throws
	/// if the stored text is not a whole number.
	/// </summary>
	public static int GetBookGradeType(string version, string grades)
	{
		int temp = 0;
		var datas = DevelopEngine.MonoSingleton<OperatingDB>.Instance.db.Select("CourseData", new string[] { "version", "grades" }, new string[] { version, grades });		
		while (datas.Read())
		{
			temp = int.Parse(datas.GetString(datas.GetOrdinal("gradeType")));
		}
		return temp;
	}

	/// <summary>
	/// The grade is matched as text, e.g. 3 is compared as "3"; the last matching row's name wins,
	/// and the result stays empty when no row matches.
	/// </summary>
	public static string FindVersionName(string pVersion, int pGrade)
	{
		string tempName = "";
		var datas = DevelopEngine.MonoSingleton<OperatingDB>.Instance.db.Select("CourseData", new string[] { "version", "grades" }, new string[] { pVersion, pGrade.ToString() });
		while (datas.Read())
		{
			tempName = datas.GetString(datas.GetOrdinal("name"));
		}
		return tempName;
	}

	/// <summary>
	/// Parses the full dialogue list from Resources on each call.
	/// </summary>
	public static DialogueData LoadMasterDialogueList()
	{
		return JsonUtility.FromJson<DialogueData>(Resources.Load<TextAsset>(Constants.pathDataFromResource + "MasterDialogueList").text);
	}

	public static DialogueObj FindDialogue(string id)
	{
		DialogueObj temp = new DialogueObj();
		// A null id is looked up as an empty one; quotes are doubled because the id is wrapped in
		// quotes, as in FindMasterWord.
		string safeId = (id ?? "").Replace("'", "''");
		var datas = DevelopEngine.MonoSingleton<OperatingDB>.Instance.db.Select("MasterDialogueList", "id", "'" + safeId + "'");
		if(datas.Read())
		{
			temp.id = datas.GetString(datas.GetOrdinal("id"));
			temp.speakers = new List<string>();
			string[] speakers = datas.GetString(datas.GetOrdinal("speakers")).Split('|');
			for(int i = 0; i < speakers.Length; i++)
			{
				temp.speakers.Add(speakers[i]);
			}
			temp.lines = new List<Lines>();
			// Each '|' piece is one line in the form speaker_english_chinese, e.g. 0_Hello_X gives
			// s=0, line Hello, chinese X. The texts must not contain '|' or '_', and a piece with
			// fewer than three parts or a non-numeric first part throws.
			string[] lineTexts = datas.GetString(datas.GetOrdinal("lines")).Split('|');
			foreach(var lineText in lineTexts)
			{
				string[] parts = lineText.Split('_');
				Lines dialogueLine = new Lines();
				dialogueLine.s = int.Parse(parts[0]);
				dialogueLine.line = parts[1];
				dialogueLine.chinese = parts[2];
				temp.lines.Add(dialogueLine);
			}
		}
		datas.Close();
		return temp;
	}

	/// <summary>
	/// Fills courseData from CourseData.json in the book-list asset bundle.
	/// </summary>
	private static void LoadCoursesData()
	{
		string content = AssetbundleManager.BookListBundle.LoadAsset<TextAsset>("CourseData.json").ToString();
		courseData = JsonUtility.FromJson<CourseData>(content);
	}

    /// <summary>
    /// Builds the asset name from course, version and grade, e.g. Book1, BJ and 3 give
    /// Book1_BJ_3.json, and stores the parsed book in bookWordData for the session.
    /// </summary>
    public static void LoadBookData(string pCourseId, string pVersion, int pGrade)
	{
		string bookName = pCourseId + "_" + pVersion + "_" + pGrade;
		// path is only logged; the data itself comes from the asset bundle, not from Resources.
		string path = Constants.pathWordDataFromResource + bookName;
		Debug.Log("book path:" + path);
        string content = AssetbundleManager.BookListBundle.LoadAsset<TextAsset>(bookName + ".json").ToString();
		bookWordData = JsonUtility.FromJson<BookWordData>(content);
	}

    /// <summary>
    /// This overload takes the full asset name and returns the parsed book without touching
    /// bookWordData.
    /// </summary>
    public static BookWordData LoadBookData(string pBookName)
	{
		var file = AssetbundleManager.BookListBundle.LoadAsset<TextAsset>(pBookName + ".json");

		Debug.Log(pBookName);

		return JsonUtility.FromJson<BookWordData>(file.ToString());
	}

	/// <summary>
	/// Replaces loginData and recomputes cardObj, the card flags and isToB from it, so they follow
	/// the most recent login string.
	/// </summary>
	public static void LoadLoginData(string pDataStr)
	{



		Debug.Log(pDataStr);
		loginData = JsonUtility.FromJson<LoginData>(pDataStr);
		// Card returns null when the account has no AI_DEMO card, and throws if two cards share
		// that id.
		cardObj = loginData.data.Card("AI_DEMO");
		WebTools.SetPortrait();

		LoginData.DataObj.CardObj tempCardObj = loginData.data.Card("HIGHVIP");
		// Expiry is tested by comparing the parsed endtime with the local clock; a missing HIGHVIP
		// card leaves both flags false.
		IsAiLayer = (tempCardObj != null) && (Tools.GetDateTime(tempCardObj.endtime) > DateTime.Now);
		IsLeftTime = IsAiLayer && tempCardObj.timeleft > 0;

		// Reset before the scan so a previous login's value does not carry over; the loop stops at
		// the first unexpired subject card.
		IsSubject = false;
		foreach(LoginData.DataObj.CardObj temp in loginData.data.card)
		{
			if(Constants.SubjectDic.Values.ToList().Contains(temp.id) && !IsSubject)
			{
				if(Tools.GetDateTime(temp.endtime) > DateTime.Now)
				{
					IsSubject = true;
					break;
				}
			}
		}

		// Only one fixed school name counts as not to-B; every other school sets isToB.
		if(loginData.data.school.Equals("AI智学馆(zallerel)"))
		{
			Constants.isToB = false;
		}
		else
		{
			Constants.isToB = true;
		}
		Debug.Log("ISTOB:" + Constants.isToB);
	}


	/// <summary>
	/// Returns false for a subject missing from SubjectDic, for an account without the matching
	/// card, or for a card whose endtime is not after now.
	/// </summary>
	public static bool IsExitsSubject(Constants.Subject subject)
	{
		if (!Constants.SubjectDic.ContainsKey(subject))
			return false;
		LoginData.DataObj.CardObj cardobj = loginData.data.Card(Constants.SubjectDic[subject]);
		return cardobj != null && (Tools.GetDateTime(cardobj.endtime) > DateTime.Now);
	}

   /// <summary>
   /// 限制开放年级
   /// </summary>
   /// <param name="sourceGrade"></param>
   /// <param name="maxGradeID"></param>
   /// <returns></returns>
    public static bool IsLimitOpenBookGrade(string sourceGrade, out int maxGradeID)
    {
        bool flag = false;

        // An empty grade means no limit: the method returns false with -1.
        if (string.IsNullOrEmpty(sourceGrade))
        {
            maxGradeID = -1;
            return flag;
        }

        // A grade found in GradeID_Dictionary limits only when its mapped id is not -1, e.g. a
        // grade mapped to 5 returns true with maxGradeID 5; an unknown grade returns false with
        // -1.
        if (Constants.GradeID_Dictionary.TryGetValue(sourceGrade, out maxGradeID))
        {
            Debug.Log("限制年级为【" + sourceGrade + "】以下，最大年级id为：【" + maxGradeID + "】");

            flag = (maxGradeID != -1);
        }
        else
        {
            maxGradeID = -1;
        }

        return flag;
    }

    /// <summary>
    ///     加载本地版本记录文件
    /// </summary>
    public static void LoadVersionData()
	{
		string dataFileName = Application.persistentDataPath + "/AI/" + Constants.fileVersionData + ".json";
		Debug.Log("--------------->" + dataFileName);

		if (!Directory.Exists(Application.persistentDataPath + "/AI"))
		{
			Directory.CreateDirectory(Application.persistentDataPath + "/AI");
		}

		// On first run, the record is seeded from the Resources copy and written out, so later
		// runs read the file instead.
		if (!File.Exists(dataFileName))
		{
			string path = Constants.pathDataFromResource + Constants.fileVersionData;
			TextAsset file = Resources.Load(path) as TextAsset;
			versionData = JsonUtility.FromJson<VersionData>(file.ToString());

			SaveVersionData();
			Debug.Log("Load From Resource:" + path);
		}
		else
		{
			versionData = JsonUtility.FromJson<VersionData>(File.ReadAllText(dataFileName));
		}

		// FindPath runs last, so filePath is set from the record that was just loaded.
		FindPath();
	}

	public static void FindPath()
	{
		// A missing FilePath entry is added with the default persistentDataPath/AI and saved at
		// once, so filePath is set either way.
		VersionDataObj temp = versionData.versions.Where(obj => obj.name == "FilePath").SingleOrDefault();

        if (temp == null)
        {
            temp = new VersionDataObj();
            temp.name = "FilePath";
            temp.version = Application.persistentDataPath + "/AI";
            versionData.versions.Add(temp);
            SaveVersionData();
        }

		filePath = temp.version;
	}

	public static void SavePath(string pPath)
	{
		// Requires the FilePath entry to exist; FindPath adds it during LoadVersionData.
		VersionDataObj temp = versionData.versions.Where(obj => obj.name == "FilePath").SingleOrDefault();
		temp.version = pPath + "/AI";//更改存储目录
		// Walks backwards so that removing an entry does not shift the ones still to be checked;
		// only the abList names survive.
		for (int i = versionData.versions.Count - 1; i >= 0; i--)
		{
			if (!abList.Contains(versionData.versions[i].name))
				versionData.versions.Remove(versionData.versions[i]);
		}
		// Only the stored path changes: the record itself is still written under
		// persistentDataPath/AI.
		SaveVersionData();
		// For example, pPath root gives filePath root/AI.
		filePath = pPath + "/AI";
	}

	/// <summary>
	/// Overwrites the local record with indented JSON, creating the folder first if needed.
	/// </summary>
	public static void SaveVersionData()
	{
		if(!Directory.Exists(Application.persistentDataPath + "/AI"))
		{
			Directory.CreateDirectory(Application.persistentDataPath + "/AI");
		}
		string toJson = JsonUtility.ToJson(versionData,true);
		File.WriteAllText(Application.persistentDataPath + "/AI/" + Constants.fileVersionData + ".json", toJson);
	}

	/// <summary>
	/// Get-or-create: an unknown name is added with an empty version and saved immediately, so
	/// callers get an entry rather than null.
	/// </summary>
	public static VersionDataObj FindVersion(string pName)
	{
		VersionDataObj temp = versionData.versions.Where(obj => obj.name == pName).SingleOrDefault();

		if(temp == null)
		{
			temp = new VersionDataObj
			{
				name = pName,
				version = ""
			};
			versionData.versions.Add(temp);
			SaveVersionData();
		}
		return temp;
	}

	public static void LoadServerVersionData()
	{
		// Reads from the persistentDataPath root, not from the /AI folder used for the local
		// record; File.ReadAllText throws if the file is absent.
		serverVersionData = JsonUtility.FromJson<VersionData>(File.ReadAllText(Application.persistentDataPath + "/" + Constants.fileVersionData + ".json"));
	}

	public static VersionDataObj FindServerVersion(string pName)
	{
		// Returns null when the name is absent; LoadServerVersionData must run first.
		return serverVersionData.versions.Where(obj => obj.name == pName).SingleOrDefault();
	}

	/*
     * 创建发音分数List
     */



	private static List<StudentData.IpaScoreObj> CreateIPAScoreList()
	{
		List<StudentData.IpaScoreObj> ipaScoreList = new List<StudentData.IpaScoreObj>();
		// Adds one entry per key of Constants.ipaChart, each starting at score 0.
		foreach(KeyValuePair<string, string> kvp in Constants.ipaChart)
		{
			StudentData.IpaScoreObj temp = new StudentData.IpaScoreObj
			{
				code = kvp.Key,
				score = 0
			};
			ipaScoreList.Add(temp);
		}

		return ipaScoreList;
	}

    /// <summary>
    /// 加载PK属性Json数据
    /// </summary>
    public static void PK_LoadPropertiesJson()
    {
        // Reads the PK game property list from Resources into propertiesData; Init calls this
        // after loading the master words.
        TextAsset file = Resources.Load(Constants.pathDataFromResource + "PKGamePropertiesList") as TextAsset;
        string content = file.ToString();
        Debug.Log("属性Json："+content);
        propertiesData = JsonUtility.FromJson<PKGamePropertiesData>(content);
    }

    /// <summary>
    ///  加载课本数据
    /// </summary>
    /// <param name="pCourseID">课本ID</param>
    /// <param name="pVersion">课本版本</param>
    /// <param name="pGrade">年级</param>
    public static BookWordData PK_LoadBookData(string pCourseID, string pVersion, int pGrade)
    {
        // Uses the same naming as LoadBookData, e.g. Book1_BJ_3.json, but returns the book instead
        // of storing it in bookWordData.
        string bookName = pCourseID + "_" + pVersion + "_" + pGrade;
        string path = Constants.pathWordDataFromResource + bookName;
        Debug.Log("book path:" + path);
        string content = AssetbundleManager.BookListBundle.LoadAsset<TextAsset>(bookName + ".json").ToString();
        return JsonUtility.FromJson<BookWordData>(content);
    }
}
