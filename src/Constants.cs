using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Game-wide settings: server addresses, keys, resource paths, score scales and lookup tables.
/// Hosts are placeholders in the same style as the literal URLs elsewhere in the code; the network
/// layer sends every request to the one game server and keeps each URL's path and query.
/// Numbering rules: Subject, Pharse, QuestionType, the grade ids and the card ids must equal the
/// server's ids for subjects, stages, word-question types, grades and course cards.
/// </summary>
public static class Constants
{
    public enum AppPage { Login, Loading, MainMenu, Unit, Books, GradeBook, Me, Course, WitRead, Task }

    /// <summary>School subject; the value is the server's subjectId (3 = English).</summary>
    public enum Subject { Chinese = 1, Math = 2, English = 3 }

    /// <summary>School stage (学段); the value is the server's pharseId.</summary>
    public enum Pharse { Primary = 1, Junior = 2, Senior = 3 }

    /// <summary>Subject → id of the course card that unlocks it (LoginData card[].id).</summary>
    public static readonly Dictionary<Subject, string> SubjectDic = new Dictionary<Subject, string>
    {
        { Subject.Chinese, "CHINESE" }, { Subject.Math, "MATH" }, { Subject.English, "ENGLISH" },
    };

    public static readonly Dictionary<Subject, string> SubjectDicZh = new Dictionary<Subject, string>
    {
        { Subject.Chinese, "语文" }, { Subject.Math, "数学" }, { Subject.English, "英语" },
    };

    /// <summary>Stage names in stage-id order: dropdown index + 1 = stage id.</summary>
    public static readonly Dictionary<Pharse, string> PharseDic = new Dictionary<Pharse, string>
    {
        { Pharse.Primary, "小学" }, { Pharse.Junior, "初中" }, { Pharse.Senior, "高中" },
    };

    /// <summary>The user's grade text → highest grade id that may be opened (-1 = no limit).</summary>
    public static readonly Dictionary<string, int> GradeID_Dictionary = new Dictionary<string, int>
    {
        { "一年级", 1 }, { "二年级", 2 }, { "三年级", 3 }, { "四年级", 4 }, { "五年级", 5 }, { "六年级", 6 },
        { "七年级", 7 }, { "八年级", 8 }, { "九年级", 9 }, { "高一", 10 }, { "高二", 11 }, { "高三", 12 },
    };

    /// <summary>Engine phoneme code → IPA text shown under its bar.</summary>
    public static readonly Dictionary<string, string> ipaChart = new Dictionary<string, string>
    {
        { "iy", "iː" }, { "ih", "ɪ" }, { "eh", "e" }, { "ae", "æ" }, { "aa", "ɑː" }, { "ah", "ʌ" },
        { "ao", "ɔː" }, { "oh", "ɒ" }, { "uh", "ʊ" }, { "uw", "uː" }, { "ax", "ə" }, { "er", "ɜː" },
        { "ey", "eɪ" }, { "ay", "aɪ" }, { "oy", "ɔɪ" }, { "aw", "aʊ" }, { "ow", "əʊ" },
        { "ia", "ɪə" }, { "ea", "eə" }, { "ua", "ʊə" },
        { "p", "p" }, { "b", "b" }, { "t", "t" }, { "d", "d" }, { "k", "k" }, { "g", "g" },
        { "f", "f" }, { "v", "v" }, { "th", "θ" }, { "dh", "ð" }, { "s", "s" }, { "z", "z" },
        { "sh", "ʃ" }, { "zh", "ʒ" }, { "hh", "h" }, { "ch", "tʃ" }, { "jh", "dʒ" },
        { "tr", "tr" }, { "dr", "dr" }, { "ts", "ts" }, { "dz", "dz" },
        { "m", "m" }, { "n", "n" }, { "ng", "ŋ" }, { "l", "l" }, { "r", "r" }, { "w", "w" }, { "y", "j" },
    };

    /// <summary>SingSound phoneme → app phoneme code (a key of ipaChart); others pass unchanged.</summary>
    public static readonly Dictionary<string, string> SetIpaDic = new Dictionary<string, string>
    {
        { "ur", "ua" }, { "oo", "oh" }, { "ir", "ia" }, { "ar", "ea" },
    };

    /// <summary>Canned homeland chat phrases; the index is what goes over the network.</summary>
    public static readonly List<string> BeldeMexDiaList = new List<string>
    {
        "你好！", "一起来学习吧！", "加油！", "谢谢！", "下次再来比一比！", "再见！",
    };

    /// <summary>true: Chivox engine (eng.* results); false: SingSound engine (en.* results).</summary>
    public static readonly bool isAiEngine = false;
    /// <summary>School-customer mode; set at login from the user's school.</summary>
    public static bool isToB = true;

    // Session time limit in seconds of play: the countdown shows from HintTime, the app quits at MaxTime.
    public const float HintTime = 40 * 60;
    public const float MaxTime = 45 * 60;

    public const int scoreMax = 100;
    public const int wordScoreMax = 100;
    /// <summary>Chart slot for the "rest up to the maximum" part (slots 0-4 are the score bands).</summary>
    public const int emptyChartIndex = 6;
    public const int pieScoreMax = 100;
    public const int pieScoreHigh = 80;
    public const int pieScoreMid = 60;
    public const int pieScoreLow = 30;

    // Signing secrets (placeholders): safekey = md5(TKsecretid + ts), sign = md5(ts + ExamSecret).
    public const string TKsecretid = "YOUR_TK_SECRET";
    public const string ExamSecret = "YOUR_EXAM_SECRET";

    public const string ppLoginAccount = "LoginAccount";
    public const string ppLoginPassword = "LoginPassword";

    // Photon player custom-property keys.
    public const string PLAYER_ACCOUNT = "P_ACCOUNT";
    public const string PLAYER_USERNAME = "P_USERNAME";
    public const string PLAYER_AVATAR = "P_AVATAR";
    public const string PLAYER_STATUS = "P_STATUS";
    public const string PLAYER_GROUP = "P_GROUP";
    public const string PLAYER_SCORE = "P_SCORE";
    public const string PLAYER_IS_CHANGEGROUP = "P_IS_CHANGEGROUP";
    // Photon room custom-property keys (apart from PKGameHallCtrl's own keys).
    public const string GAME_CONSTANTS = "G_CONSTANTS";
    public const string GAME_BOOKS = "G_BOOKS";
    public const string GAME_ISSTART = "G_ISSTART";
    public const string GAME_ISEND = "G_ISEND";

    // Buff ids: prop type digit + prop id (see BeldeMexManager.GetBuffData).
    public const string noviceBuffID = "01";
    public const string shieldBuffID = "02";

    public const string objGameController = "GameController";

    // Resources folders (relative to Resources/, ending in '/') and the version record's base name.
    public const string pathPrefabRes = "Prefabs/";
    public const string pathDataFromResource = "Data/";
    public const string pathWordDataFromResource = "Data/Books/";
    public const string pathWordAudio = "Audio/Words/";
    public const string fileVersionData = "VersionData";
    /// <summary>Local folder of the SingSound offline package.</summary>
    public static string path_SSound_eval => Application.persistentDataPath + "/SSound";

    // Account server: replies {"errorinfo":{"errorid":1,...}} on the last line.
    const string Account = "https://api.app.example/aiapp_api.php?action=";
    public const string LoginURL = Account + "login";
    public const string PhoneLoginURL = Account + "phoneLogin";
    public const string GetLoginCodeURL = Account + "getLoginCode";
    public const string SignupURL = Account + "signup";
    public const string CodeURL = Account + "activateCard";
    public const string SetUserName = Account + "setUserName";
    public const string GetUserInfoURL = Account + "getUserInfo";
    public const string UpdatePortrait = Account + "updatePortrait";
    public const string UpdateUserCardTime = Account + "updateUserCardTime";
    public const string UpdateUserCardCount = Account + "updateUserCardCount";

    // Game records server.
    const string Game = "https://game.example/ai/aisys/";
    public const string GetLoginStatus = Game + "user/loginStatus";
    public const string SaveDevice_idUrl = Game + "user/device";
    public const string LogoutUrl = Game + "user/logout";
    public const string GetGoldUrl = Game + "user/gold";
    public const string SaveLoginTime = Game + "record/loginTime";
    public const string SaveLogoutTime = Game + "record/logoutTime";
    public const string SaveCallRecord = Game + "record/call";
    public const string UpdateAiEngineTimes = Game + "record/aiEngineTimes";
    public const string GetVersionURL = Game + "app/version";
    public const string SavePKSelfURL = Game + "pk/saveSelf";
    public const string SavePKTeamURL = Game + "pk/saveTeam";
    public const string GetPKSelfURL = Game + "pk/self";
    public const string GetPKTeamURL = Game + "pk/team";
    public const string GetPKSelfAllURL = Game + "pk/selfAll";

    // Downloads ("/" + file name is appended to DownloadURL) and media prefixes.
    public const string DownloadURL = "https://game.example/ai/download";
    public const string Url_SSound_Version = DownloadURL + "/ssound/SSound_Version.json";
    public const string Url_SSound_zip = DownloadURL + "/ssound/SSound.zip";
    public const string GetBookImageUrl = "https://game.example/ai/images/book/";
    public const string GetWordAudioUrl = "https://game.example/ai/audio/word/";
    public const string GetWrongHtmlUrl = "https://learning.example/static/wrong/topics.html";

    // Homeland world directory.
    const string World = "https://world.game-host.example/api/";
    public const string SaveUserStatus = World + "user/status";
    public const string GetWordListUrl = World + "world/list";
    public const string InitWordUrl = World + "world/init";
    public const string Uri_Base = World + "map/bases";

    /// <summary>Base URL of the chosen homeland world (the world list's host), set on entering it.</summary>
    public static string WorldBase_url;
    /// <summary>Base of the relative endpoints below: the chosen world once there is one.</summary>
    public static string base_url => string.IsNullOrEmpty(WorldBase_url) ? "https://learning.example/api/"
        : WorldBase_url.EndsWith("/") ? WorldBase_url : WorldBase_url + "/";

    // Relative to base_url.
    public const string GetOneQuestion = "question/one";
    public const string GetOtherTitleUrl = "question/other";
    public const string GetQuestionBankBooksUrl = "question/bankBooks";
    public const string SaveOneQuestionScoreUrl = "question/saveOneScore";
    public const string SaveOtherTitleScoreUrl = "question/saveOtherScore";
    public const string SubmitWrongTopicUrl = "question/submitWrong";
    public const string GetWordsOpenBooksUrl = "word/openBooks";
    public const string GetOptionalConfigUrl = "word/optionalConfig";
    public const string GetWordsLearnedUrl = "word/learned";
    public const string SaveWordsScoreUrl = "word/saveScore";
    public const string GetCourseUrl = "course/all";
    public const string GetCourseUnitsUrl = "course/units";
    public const string SetUserUnitsUrl = "course/setUnits";
    public const string OpenCourseUrl = "course/open";
    public const string GetCourseOpeningRecordUrl = "course/openingRecord";
    public const string SaveEnModeUrl = "course/saveEnMode";
    public const string GetEnModeUrl = "course/enMode";
    public const string GetWrongSubjectUrl = "wrong/subjects";
    public const string GetWrongTopicUrl = "wrong/topics";
    public const string GetWordWrongTopicUrl = "wrong/wordTopics";
    public const string GetWordWrongUrl = "wrong/words";
    public const string GetLearnProgressUrl = "record/progress";
    public const string GetTopicCountUrl = "record/topicCount";
    public const string GetWeakKnowledgeUrl = "record/weakKnowledge";
    public const string GetStudyCalendarUrl = "record/calendar";
    public const string GetTodaytopicsUrl = "record/todayTopics";
    public const string GetUserEnergyUrl = "energy/get";
    public const string UseEnergyUrl = "energy/use";
    public const string Attack_block = "map/attackBlock";
    public const string MapInit = "map/init";
    public const string MapMove = "map/move";
    public const string GetOfflineMessageUrl = "message/offline";
    public const string LoginOutUrl = "world/loginOut";
    public const string BeldeMexResetUrl = "world/reset";
    public const string BeldeMexHbUrl = "world/heartbeat";
    public const string GetRankingUrl = "world/ranking";
    public const string ShopProp = "shop/buy";
    public const string GetReward = "reward/get";
    public const string UseProp = "bag/useProp";
}
