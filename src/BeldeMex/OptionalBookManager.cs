/*
 * Runs the book-selection panel. On Awake it opens the database connection, requests the saved
 * book configuration and the saved English question types, and wires the question-type toggles.
 * The configuration reply, whatever its outcome, triggers the course catalogue request. Once the
 * catalogue arrives, the selected-book summary is filled in, and the code either hands over to
 * OpenBookManager.FirstOpenBook or builds one button per subject the user has. A selection moves
 * subject, phase, edition, grade through the id setters, each looking up its data in the object
 * found by the previous one, and the grade setter opens the unit panel. Closing saves question
 * types and chosen units in two parallel requests and closes only after every save it started has
 * succeeded.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using XCharts;
using System.Data;
using UnityEngine.UI;

namespace BeldeMex
{
    [Serializable]
    public class OpenBooksData
    {
        public List<string> books;
    }


    /// <summary>
    /// 可选课本管理中心
    /// </summary>
    public class OptionalBookManager : UnityUISingleton<OptionalBookManager>
    {

        public bool isOpenBook = false;

        public Text selectBookCountText;
        public TMPro.TextMeshProUGUI selectBookContentText;
        public SelectBookDetails bookDetails;

        public OpenBooksData openBooksData;

        //可选课本配置数据
        public OptionalConfig configData;

        /// <summary>
        /// Filled from the config reply. RefreshSelectBookTip reads the copy handed to
        /// OtherQuestionBankManager, not this field.
        /// </summary>
        public OtherOptionalConfig otherConfigData;

        /// <summary>
        /// Chosen English question types. Their values match typeBtns by position: button i stands
        /// for QuestionType value i + 1.
        /// </summary>
        public List<QuestionType> questionTypes;
        public List<Button> typeBtns;
        public GameObject questionTypeObj;

        //课本数据
        public AllCourseData AllCourseData;
        /// <summary>
        /// A value of -1 means nothing is chosen. The SubjectID setter resets all three to -1
        /// whenever the subject changes.
        /// </summary>
        private int pharseId = -1;
        private int editionId = -1;
        private int gradeId = -1;

        //科目数据
        private int subjectId;
        /// <summary>
        /// Cached objects for the current ids. Each is filled by the matching id setter from the
        /// object one level up.
        /// </summary>
        private SubjectData subjectData;

        private PharseData pharseData;//阶段数据

        private EditionData editionData;//学科段位数据

        private GradeData gradeData;//年级数据

        //单元操作按钮
        public UnitCtrl unitCtrl;

        //选择课本内容
        public GameObject otherContent;
        public Text subjectText;
        public Button subjectButton;


        /// <summary>
        /// Clones of subjectButton made by InitSubjectButton. They are destroyed and rebuilt on
        /// every call.
        /// </summary>
        private List<Button> subjectButtonList = new List<Button>();

        public BookOtherCtrl bookOtherCtrl;

        /// <summary>
        /// The two web requests run as separate coroutines, so their replies can arrive in either
        /// order. The question-type reply touches only questionTypes and the toggles, while the
        /// config reply goes on to load the catalogue.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            ConnectDB();

            GetWebOptionalConfigData();
            GetEnMode();

            foreach (var btn in typeBtns)
            {
                // The lambda captures the foreach variable. Since C# 5 each iteration has its own
                // copy, so every listener gets its own button.
                btn.onClick.AddListener(() =>
                {
                    OnTypeBtnEvent(btn.transform);
                });
            }

            // In ToB mode the question-type panel stays hidden, and the SubjectID setter also
            // leaves it alone.
            if (Constants.isToB)
            {
                questionTypeObj.SetActive(false);
            }
        }

        #region 接口

        /// <summary>
        /// 获取配置数据
        /// </summary>
        private void GetWebOptionalConfigData()
        {
            StartCoroutine(WebTools.GetOptionalConfig((result, info, other) =>
            {
                if (result)
                {
                    // An info string that parses as an int is a status code, where -1 means no
                    // saved config. Any other info means the parsed config arrived in other.
                    if (int.TryParse(info, out int code))//为int类型
                    {
                        if (code == -1)
                        {
                            Debug.Log("没有相关配置");
                        }
                    }
                    else
                    {
                        otherConfigData = other;
                        // Only a config with at least one subject entry is passed on. Every
                        // English entry also has its word list loaded.
                        if (otherConfigData != null && otherConfigData.other != null && otherConfigData.other.Count > 0)
                        {
                            OtherQuestionBankManager.Instance.SetOtherConfig(otherConfigData);

                            foreach (var config in otherConfigData.other)
                            {
                                //英语配置
                                if (config.subjectId == (int)Constants.Subject.English)
                                {
                                    //获取英语配置词库
                                    WordQuestionManager.Instance.GetSourceWords(config);
                                }
                            }
                        }
                    }
                }
                else
                {
                    Debug.Log("获取失败：" + info);
                }

                // This runs on success, failure and the no-config case alike, so the catalogue
                // always loads after the config reply has been handled.
                GetOtherBooks();
            }));
        }


        private void GetOtherBooks()
        {
            Debug.Log("获取其他科目");
            StartCoroutine(WebTools.GetWebDataForm<AllCourseData>(Constants.base_url + Constants.GetCourseUrl, (value, info, result) =>
            {
                Debug.Log("获取其他科目：" + info + "    " + LitJson.JsonMapper.ToJson(result));
                if (value)
                {
                    // The summary text, the subject buttons and every id setter's lookup read
                    // AllCourseData, so they can only run after this assignment.
                    AllCourseData = result;

                    RefreshSelectBookTip();

                    ShowFirstOpenBook();
                }
                else
                {
                    Debug.Log("获取其他科目失败");
                }
            },true));
        }

        /// <summary>
        /// 获取英语题型
        /// </summary>
        private void GetEnMode()
        {
            StartCoroutine(WebTools.GetEnMode((b, info) =>
            {
                if (b)
                {
                    Debug.Log("获取英语题型" + info);
                    questionTypes = new List<QuestionType>();
                    if (info != null && info.Length > 0)
                    {
                        // Saved types arrive as integers joined by '_'. For example, "1_3" becomes
                        // QuestionType values 1 and 3, and a single value has no separator.
                        // int.Parse throws on any part that is not a number, which ends the
                        // callback before SetTypeState.
                        if (info.Contains("_"))
                        {
                            string[] array = info.Split('_');
                            foreach (var i in array)
                            {
                                Debug.Log(i);
                                questionTypes.Add((QuestionType)int.Parse(i.Trim()));
                            }
                        }
                        else
                        {
                            questionTypes.Add((QuestionType)int.Parse(info.Trim()));
                        }
                    }
                    else
                    {
                        // An empty reply means nothing was saved, so all five types become the
                        // default.
                        questionTypes.Add(QuestionType.ChiToEng);
                        questionTypes.Add(QuestionType.EngToChi);
                        questionTypes.Add(QuestionType.ListenSpell);
                        questionTypes.Add(QuestionType.ListenWriteWord);
                        questionTypes.Add(QuestionType.QuestionBank);
                    }
                    // This is reached only when the request succeeds. On failure, questionTypes
                    // keeps its earlier contents and the toggles keep their scene state.
                    SetTypeState();
                }
            }));
        }

        /// <summary>
        /// 打开第一份可选课本
        /// </summary>
        private void ShowFirstOpenBook()
        {
            // Subjects are checked in SubjectDic order. The first one the user has that appears in
            // the catalogue but reports no open grades hands over to FirstOpenBook and stops, so
            // subject buttons are built only when every such subject already has an open book.
            foreach (var item in Constants.SubjectDic)
            {
                Debug.Log(item.Key.ToString() + "  ---------------------  " + item.Value);
                // A subject missing from the course data has nothing to unlock and is skipped.
                if (Data.IsExitsSubject(item.Key)
                    && AllCourseData.data.Find(sub => sub.subjectId == (int)item.Key)?.TryGetOpenGrades(out List<GradeData> _, out EditionData _, out PharseData _) == false)
                {
                    OpenBookManager.Instance.FirstOpenBook();

                    return;
                }
            }

            InitSubjectButton();
        }

        /// <summary>
        /// 关闭某科目下开放课本
        /// </summary>
        /// <param name="subject"></param>
        public void CloseOpenBook(Constants.Subject subject)
        {
            // Sets open to 0 on each grade TryGetOpenGrades reports for the subject. A subject
            // missing from the catalogue, or with nothing open, is left unchanged.
            var id = (int)subject;
            SubjectData subjectData = AllCourseData.data.Find(s => s.subjectId == id);
            if (subjectData != null && subjectData.TryGetOpenGrades(out List<GradeData> grades, out EditionData _, out PharseData _))
            {
                foreach (var grade in grades)
                {
                    grade.open = 0;
                }
            }
        }

        /// <summary>
        /// 设置新的开放课本
        /// </summary>
        /// <param name="subject"></param>
        /// <param name="pharse"></param>
        /// <param name="_editionid"></param>
        /// <param name="_gradeid"></param>
        public void SetOpenBook(Constants.Subject subject, Constants.Pharse pharse, int _editionid, int _gradeid)
        {
            // The book already open stays as it is, with its selected units.
            if (AllCourseData.SubjectData((int)subject)?.TryGetOpenGrades(out List<GradeData> opened, out EditionData openEdition, out PharseData openPharse) == true && openPharse.pharseId == (int)pharse
                && openEdition.editionId == _editionid && opened.Exists(g => g.gradeId == _gradeid) && opened.TrueForAll(g => g.gradeId <= _gradeid)) return;
            // Otherwise the old book is cleared first: its open flags, its subject entry in
            // OtherQuestionBankManager and the tiles cached by bookOtherCtrl.
            CloseOpenBook(subject);

            OtherQuestionBankManager.Instance.RemoveSubject((int)subject, false);

            bookOtherCtrl.DeleteOtherItemDic();

            var id = (int)subject;
            SubjectData subjectData = AllCourseData.data.Find(s => s.subjectId == id);

            // If the subject, phase or edition isn't found, the subject is left with nothing open,
            // because the closing above has already happened.
            if (subjectData != null)
            {
                int pid = (int)pharse;
                PharseData pharseData = subjectData.PharseData(pid);
                if (pharseData != null)
                {
                    EditionData editionData = pharseData.EditionData(_editionid);
                    if (editionData != null)
                    {
                        foreach (var item in editionData.list)
                        {
                            // Opening a grade also opens every lower gradeId in that edition. For
                            // example, _gradeid 3 sets open = 1 on grades 1, 2 and 3, which is the
                            // same set the early return accepts as already open.
                            if (item.gradeId <= _gradeid)
                            {
                                Debug.Log(subjectData.subjectName + " --> " + pharseData.pharseName + " --> " + editionData.name + " --> " + item.gradeName + "<color=green>开通</color>");
                                item.open = 1;
                            }
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// 初始化科目数据
        /// </summary>
        public void InitSubjectData()
        {
            // Rebuilding the buttons may switch SubjectID to the first listed subject before
            // bookOtherCtrl updates.
            InitSubjectButton();
            bookOtherCtrl.UpDateSubject();
        }

        /// <summary>
        /// 连接数据库
        /// </summary>
        private void ConnectDB()
        {
            // An open connection is reused. A failed open only shows a tip whose button logs a
            // message, and Awake goes on with the web requests.
            if (Singleton<MySqlAcces>.Instance.IsOpen())
            {
                return;
            }

            if (Singleton<MySqlAcces>.Instance.OpenSql())
            {
                Debug.Log("数据库连接成功");
            }
            else
            {
                UnityUISingleton<SHTipManager>.Instance.Show();
                UnityUISingleton<SHTipManager>.Instance.SetTipContent("提示", "数据库出错了！！！");
                UnityUISingleton<SHTipManager>.Instance.SetTipButtons(false, null, true, () =>
                {
                    Debug.Log("数据库出错，准备退出");
                });
            }
        }

        /// <summary>
        /// Reads the book-version table rows whose version and unit columns both match and collects
        /// word_id values without repeats, so rows a, b, a give [a, b]. Any exception, from the
        /// query or a missing column, returns false.
        /// </summary>
        public bool TrySelectUnitsData(string bookid, string unitid, out BookWordData.UnitWordStruct unitWord)
        {
            bool value = false;
            try
            {
                unitWord = new BookWordData.UnitWordStruct();
                unitWord.unitname = unitid;
                unitWord.words = new List<string>();

                DataTableReader read = Singleton<MySqlAcces>.Instance.Select(
                    "basicmodule_bookversion",//表名
                    new string[] { "version", "unit" },
                    new string[] { "=", "=" },
                    new string[] { bookid, unitid }
                    ).CreateDataReader();


                while (read.Read())
                {
                    var word = read.GetString(read.GetOrdinal("word_id"));

                    if (unitWord.words.Contains(word))
                    {
                        continue;
                    }
                    else
                    {
                        unitWord.words.Add(word);
                    }
                }

                value = true;
            }
            catch (Exception e)
            {
                // An out parameter must be assigned on every path, so the catch sets null even
                // when the struct had already been created.
                unitWord = null;
                Debug.Log("数据库出错了！！！" + e.Message);
            }

            return value;
        }

        /// <summary>
        /// Returns true as soon as any of the four word types is present. A list holding only
        /// QuestionBank, or an empty list, gives false.
        /// </summary>
        public bool IsHasWordType()
        {
            foreach (var type in questionTypes)
            {
                Debug.Log("-----------单词题型：" + type);
                switch (type)
                {
                    case QuestionType.ChiToEng:
                    case QuestionType.EngToChi:
                    case QuestionType.ListenWriteWord:
                    case QuestionType.ListenSpell:
                        {
                            return true;
                        }
                    default:
                        break;
                }
            }
            return false;
        }



        #region 操作数据

        /// <summary>
        /// Setting the current id does nothing. A new non-negative id must exist in AllCourseData,
        /// because subjectName is read from the lookup right away.
        /// </summary>
        public int SubjectID
        {
            get
            {
                return subjectId;
            }
            set
            {
                Debug.Log("选择科目：" + value);
                if (subjectId != value)
                {
                    if (value >= 0)
                    {

                        // The old id is kept so ChangeSubject receives both the previous and the
                        // new subject.
                        var last = subjectId;
                        //变更所有id
                        subjectId = value;
                        otherContent.SetActive(true);
                        subjectData = AllCourseData.SubjectData(subjectId);

                        subjectText.text = subjectData.subjectName;

                        // The fields are reset directly rather than through the setters, so
                        // pharseData, editionData and gradeData still point into the old subject
                        // until new ids are set.
                        pharseId = -1;
                        editionId = -1;
                        gradeId = -1;

                        if (!Constants.isToB)
                        {
                            // Outside ToB mode, the question-type panel is shown only for the
                            // subject named 英语.
                            if (subjectData.subjectName.Equals("英语"))
                            {
                                questionTypeObj.SetActive(true);
                            }
                            else
                            {
                                questionTypeObj.SetActive(false);
                            }
                        }

                        bookOtherCtrl.ChangeSubject(last, subjectId);
                    }
                    else//英语数据调整为-1时，清除英语数据
                    {
                        subjectId = value;
                        otherContent.SetActive(false);
                        subjectText.text = "英语";
                    }
                }
            }
        }

        /// <summary>
        /// Plain access to the cached object. Setting it doesn't change pharseId.
        /// </summary>
        public PharseData PharseData
        {
            get
            {
                return pharseData;
            }
            set
            {
                pharseData = value;
            }
        }

        /// <summary>
        /// A negative value only stores the id and leaves pharseData as it is. A new non-negative
        /// id is looked up in subjectData, so SubjectID must be set first, and repeating the
        /// current id does nothing.
        /// </summary>
        public int PharseId
        {
            get
            {
                return pharseId;
            }
            set
            {
                if (value < 0)
                {
                    pharseId = value;
                    return;
                }
                if (pharseId != value)
                {
                    Debug.Log("选择阶段：" + value);
                    pharseId = value;

                    pharseData = subjectData.PharseData(value);
                }
            }
        }

        public EditionData EditionData
        {
            get
            {
                return editionData;
            }
            set
            {
                editionData = value;
            }
        }

        /// <summary>
        /// Same rules as PharseId, with the lookup in pharseData, so PharseId must be set first.
        /// The lookup runs before the id is stored, so if it throws, editionId stays unchanged.
        /// </summary>
        public int EditionId
        {
            get
            {
                return editionId;
            }
            set
            {
                if (value < 0)
                {
                    editionId = value;
                    return;
                }

                if (editionId != value)
                {
                    Debug.Log("选择版本：" + value);
                    editionData = pharseData.EditionData(value);
                    editionId = value;
                }
            }
        }

        public GradeData GradeData
        {
            get
            {
                return gradeData;
            }
            set
            {
                gradeData = value;
            }
        }

        /// <summary>
        /// Negative values are ignored entirely, unlike the other id setters. Any non-negative
        /// value, new or repeated, shows and refreshes the unit panel, but only a new one re-reads
        /// gradeData from editionData, which must therefore be set.
        /// </summary>
        public int GradeId
        {
            get
            {
                return gradeId;
            }
            set
            {
                if (value >= 0)
                {
                    if (gradeId != value)
                    {
                        Debug.Log("选择课本：" + value);
                        // Both gradeData and gradeId are updated before unitCtrl runs.
                        gradeData = editionData.GradeData(value);
                        gradeId = value;

                        //创建单元
                        unitCtrl.Show();
                        unitCtrl.Refresh();
                    }
                    else
                    {
                        unitCtrl.Show();
                        unitCtrl.Refresh();
                    }
                }
            }
        }

        #endregion

        public Sprite GetOtherBookSprite(int pSubjectId, int pPharseId, int pEditionId, int _bookid)
        {
            return bookOtherCtrl.GetBookSprite(pSubjectId, pPharseId, pEditionId, _bookid);
        }

        /// <summary>
        /// When Data.IsSubject is false, the panel stays closed, a tip is shown and
        /// UIContentManager's current task is closed instead.
        /// </summary>
        public override void Show()
        {
            if (Data.IsSubject)//课程卡有效期内
            {
                base.Show();
            }
            else//课程卡失效
            {
                UnityUISingleton<SHTipManager>.Instance.Show();
                UnityUISingleton<SHTipManager>.Instance.SetTipContent("提示", "课程卡已经过期");
                UnityUISingleton<SHTipManager>.Instance.SetTipButtons(true, UnityUISingleton<SHTipManager>.Instance.Close);

                UnityUISingleton<UIContentManager>.Instance.CloseTask();
            }
        }

        /// <summary>
        /// Builds the summary from OtherQuestionBankManager's config rather than local state. The
        /// count adds every listed grade, found in the catalogue or not, while the text gets the
        /// subject name and each found grade name followed by " |". For example, one subject with
        /// grades A and B gives count 2 and text "Name：A |B |".
        /// </summary>
        public void RefreshSelectBookTip()
        {
            int tCount = 0;
            string text = "";
            if (OtherQuestionBankManager.Instance.IsHasOtherQB(out bool otherQb, out bool otherConfig))
            {
                foreach (var item in OtherQuestionBankManager.Instance.otherConfigData.other)
                {
                    SubjectData subjectdata = GetSubjectData(item.subjectId);
                    if (subjectdata != null)
                    {
                        text += subjectdata.subjectName + "：";
                    }
                    tCount += item.list.Count;
                    foreach (var grade in item.list)
                    {
                        // GetGradeData returns null instead of throwing when any level is missing,
                        // so unknown grades are simply left out of the text.
                        GradeData gradedata = GetGradeData(item.subjectId, item.pharseId,item.editionId, grade.gradeId);
                        if (gradedata != null)
                        {
                            text += gradedata.gradeName + " |";
                        }
                    }
                }
            }

            selectBookCountText.text = "已选择课本：" + tCount;
            selectBookContentText.text = text;

            // An open details view is shown again after the text changes.
            if (bookDetails.IsShow())
            {
                bookDetails.Show();
            }
        }

        public void ShowSelectBookDetial()
        {
            // Details open only when the summary holds some non-whitespace text.
            if (selectBookContentText.text.Trim() == "")
            {
                return;
            }

            Debug.Log("--------------- bookDetails.Show()");
            bookDetails.Show();
        }

        public override void Close()
        {
            // With no book config, no pending removals and no question types, the panel closes
            // without saving anything.
            if (!OtherQuestionBankManager.Instance.IsHasOtherQB(out _, out _) && OtherQuestionBankManager.Instance.RemoveBookList.Count == 0 && questionTypes.Count == 0)
            {
                Debug.Log("配置数据为空");
                base.Close();
                return;
            }

            UnityUISingleton<SHTipManager>.Instance.Show();
            UnityUISingleton<SHTipManager>.Instance.SetTipContent("提示", "正在保存，请稍等");
            UnityUISingleton<SHTipManager>.Instance.SetTipButtons(false, null, false, null);

            var bookList = OtherQuestionBankManager.Instance.GetBookList();

            // Both callbacks capture these flags. The request that finishes second sees the other
            // flag set and closes the panel and the tip, and a branch with nothing to send sets
            // its flag at once.
            bool isBook = false;
            bool isType = false;
            if (!Constants.isToB)
            {
                //设置英语题型
                if (questionTypes.Count >= 0)
                {
                    string str = "";

                    foreach (var type in questionTypes)
                    {
                        // Types are written in the format GetEnMode reads back: [1, 3] becomes
                        // "1_3" once TrimEnd removes the last separator.
                        str += (int)type + "_";
                    }

                    StartCoroutine(WebTools.SaveEnMode(str.TrimEnd('_'), (result, info) =>
                    {
                        if (result)
                        {
                            isType = true;
                            if (isBook)
                            {
                                base.Close();
                                UnityUISingleton<SHTipManager>.Instance.Close();
                            }
                        }
                        else
                        {
                            Debug.Log("保存失败：" + info);
                            // On failure the flag stays false, so the panel stays open and the tip
                            // offers only a close button.
                            UnityUISingleton<SHTipManager>.Instance.SetTipContent("提示", "保存失败");
                            UnityUISingleton<SHTipManager>.Instance.SetTipButtons(true, UnityUISingleton<SHTipManager>.Instance.Close);
                        }
                    }));
                }
                else
                {
                    isType = true;
                    if (isBook)
                    {
                        base.Close();
                        UnityUISingleton<SHTipManager>.Instance.Close();
                    }
                }
            }
            else
            {
                isType = true;
                if (isBook)
                {
                    base.Close();
                    UnityUISingleton<SHTipManager>.Instance.Close();
                }
            }


            //设置课本
            if (bookList.Count > 0)
            {
                StartCoroutine(WebTools.SetUserUnits(bookList, (result, info) =>
                {
                    if (result)
                    {
                        // After units are saved, WordQuestionManager and OtherQuestionBankManager
                        // are updated before the flags are checked.
                        WordQuestionManager.Instance.RefreshSourceWords();
                        OtherQuestionBankManager.Instance.UpdateRemoveBookList();

                        isBook = true;
                        if (isType)
                        {
                            base.Close();
                            UnityUISingleton<SHTipManager>.Instance.Close();
                        }
                    }
                    else
                    {
                        Debug.Log("保存失败：" + info);
                        UnityUISingleton<SHTipManager>.Instance.SetTipContent("提示", "保存失败");
                        UnityUISingleton<SHTipManager>.Instance.SetTipButtons(true, UnityUISingleton<SHTipManager>.Instance.Close);
                    }
                }));
            }
            else
            {
                isBook = true;
                if (isType)
                {
                    base.Close();
                    UnityUISingleton<SHTipManager>.Instance.Close();
                }
            }
        }

        public void OnOkBtnEvent()
        {
            // Close may only start the save requests and return, so the content task is closed
            // straight away, even if a save later fails.
            Close();
            UnityUISingleton<UIContentManager>.Instance.CloseTask();
        }

        void InitSubjectButton()
        {
            // The template button stays hidden and only its clones are shown. Earlier clones are
            // destroyed first, so repeated calls don't stack buttons.
            subjectButton.gameObject.SetActive(false);
            for (int i = 0; i < subjectButtonList.Count; i++)
            {
                Destroy(subjectButtonList[i].gameObject);
            }
            subjectButtonList.Clear();

            foreach (var item in AllCourseData.data)
            {
                // Catalogue subjects missing from the Constants.Subject enum are logged and
                // skipped, and subjects the user doesn't have are skipped silently.
                if (!Enum.IsDefined(typeof(Constants.Subject), item.subjectId))
                {
                    Debug.Log("缺失" + item.subjectId + " " + item.subjectName);
                    continue;
                }
                if (!Data.IsExitsSubject((Constants.Subject)item.subjectId))
                {
                    continue;
                }
                var button = Instantiate(subjectButton, subjectButton.transform.parent);
                button.GetComponentInChildren<Text>().text = item.subjectName;

                // The subject id is stored as the object name so the first button's id can be
                // parsed back below.
                button.gameObject.name = item.subjectId.ToString();
                button.onClick.AddListener(() =>
                {
                    onSubjectButtonClicked(item.subjectId);
                });

                button.gameObject.SetActive(true);
                subjectButtonList.Add(button);
            }

            // Selecting the first subject through SubjectID runs the full subject switch. With no
            // buttons, nothing is selected.
            if (subjectButtonList.Count > 0)
            {
                SubjectID = int.Parse(subjectButtonList[0].gameObject.name);
            }
        }

        public void onSubjectButtonClicked(int pSubjectId)
        {
            // Clicking the subject already chosen does nothing, which also matches the setter's
            // own check.
            if (SubjectID == pSubjectId)
            {
                return;
            }

            SubjectID = pSubjectId;
        }

        /// <summary>
        /// 获取科目数据
        /// </summary>
        /// <param name="pSubjectId"></param>
        /// <returns></returns>
        public SubjectData GetSubjectData(int pSubjectId)
        {
            SubjectData data = null;
            if (AllCourseData != null)
            {
                // Returns null for an unknown subject or while the catalogue hasn't loaded.
                data = AllCourseData.SubjectData(pSubjectId);
            }
            return data;
        }

        /// <summary>
        /// 获取阶段数据
        /// </summary>
        /// <param name="pSubjectId"></param>
        /// <param name="sPharseId"></param>
        /// <returns></returns>
        public PharseData GetPharseData(int pSubjectId, int sPharseId)
        {
            PharseData data = null;
            try
            {
                // A null subject makes the PharseData call throw, and the catch turns that into a
                // null result instead.
                data = GetSubjectData(pSubjectId).PharseData(sPharseId);
            }
            catch (Exception)
            {
            }
            return data;
        }

        /// <summary>
        /// 获取版本数据
        /// </summary>
        /// <param name="pSubjectId"></param>
        /// <param name="sPharseId"></param>
        /// <param name="pEditionId"></param>
        /// <returns></returns>
        public EditionData GetEditionData(int pSubjectId, int sPharseId, int pEditionId)
        {
            EditionData data = null;
            try
            {
                // Same pattern: a missing subject or phase anywhere above gives null instead of
                // throwing.
                data = GetPharseData(pSubjectId, sPharseId).EditionData(pEditionId);
            }
            catch (Exception)
            {
            }
            return data;
        }

        /// <summary>
        /// 获取年级数据
        /// </summary>
        /// <param name="pSubjectId"></param>
        /// <param name="sPharseId"></param>
        /// <param name="pEditionId"></param>
        /// <param name="pGradeId"></param>
        /// <returns></returns>
        public GradeData GetGradeData(int pSubjectId, int sPharseId, int pEditionId, int pGradeId)
        {
            GradeData data = null;
            try
            {
                // A missing subject, phase or edition yields null, and so does a grade the edition
                // doesn't contain, provided GradeData returns null for it.
                data = GetEditionData(pSubjectId, sPharseId, pEditionId).GradeData(pGradeId);
            }
            catch (Exception)
            {
            }
            return data;
        }


        /// <summary>
        /// 点击了题型按钮
        /// </summary>
        public void OnTypeBtnEvent(Transform typeTf)
        {
            // Counts how many other toggles are on, judged by whether each button's first
            // grandchild is active.
            int tEnable = 0;
            foreach (var btn in typeBtns)
            {
                if (typeTf == btn.transform)
                    continue;

                if (btn.transform.GetChild(0).GetChild(0).gameObject.activeSelf)
                {
                    tEnable++;
                }
            }
            bool activeBtn = typeTf.GetChild(0).GetChild(0).gameObject.activeSelf;
            // The button's position gives its type: index 0 is value 1, index 1 is value 2, so
            // typeBtns must follow enum order.
            int index = typeBtns.IndexOf(typeTf.GetComponent<Button>());

            if (!activeBtn)
            {
                typeTf.transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
                if (!questionTypes.Contains((QuestionType)(index + 1)))
                {
                    questionTypes.Add((QuestionType)(index + 1));
                }

            }
            else
            {
                // This handler never turns off the last active toggle, so a click can't leave the
                // selection empty.
                if (tEnable < 1)
                {
                    return;
                }
                else
                {
                    typeTf.GetChild(0).GetChild(0).gameObject.SetActive(!activeBtn);
                    if (questionTypes.Contains((QuestionType)(index + 1)))
                    {
                        questionTypes.Remove((QuestionType)(index + 1));
                    }
                }
            }

        }

        /// <summary>
        /// 显示题型选中
        /// </summary>
        void SetTypeState()
        {
            // A missing or empty list shows every toggle as on but adds nothing to questionTypes.
            if (questionTypes == null || questionTypes.Count <= 0)
            {
                foreach (var btn in typeBtns)
                {
                    btn.transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
                }
                Debug.Log("没有设置题型");
                return;
            }
            for (int i = 0; i < typeBtns.Count; i++)
            {
                // Toggle i is on exactly when value i + 1 is in the list.
                typeBtns[i].transform.GetChild(0).GetChild(0).gameObject.SetActive(questionTypes.Contains((QuestionType)(i + 1)));
            }
        }
    }


    public class OptionalDataType
    {

    }
}
