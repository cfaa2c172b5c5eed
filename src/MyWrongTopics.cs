/*
 * Shows a student's wrong-answer topics in an embedded browser. They are filtered by a date range
 * taken from a calendar and by a cascade of five dropdowns: subject, phase, grade, unit and
 * knowledge point. Show reads the calendar and marks a refetch when the range changes. GetData
 * then fetches the subjects, SetSubjectDp fills the first dropdown, and GetWrongTopic fetches the
 * tree beneath the chosen subject or takes it from a per-subject cache. Each lower dropdown is
 * filled from the item chosen one level up, and its handler clears every deeper selection and sets
 * level. SetTopic then builds a page address from the ids that are set, level and the range, and
 * loads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BeldeMex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MyWrongTopics : MyBase
{
    /// <summary>
    /// Subjects from the last successful GetData; the subject dropdown has no extra leading option,
    /// so option i is data[i].
    /// </summary>
    private ListData<WrongSubjectData> wrongSubjectList = null;

    /// <summary>
    /// Per-subject cache of the phase, grade, unit and knowledge tree, keyed by subject id and
    /// filled by GetWrongTopic; GetData clears it when new subjects arrive and ClearData drops it,
    /// since each tree was fetched for one date range.
    /// </summary>
    private Dictionary<int, ListData<WrongPharseData>> wrongPharseDataDic = null;

    public TMP_Dropdown subjectDp;

    public TMP_Dropdown versionDp;

    public TMP_Dropdown gradeDp;

    public TMP_Dropdown unitDp;

    public TMP_Dropdown knowledgeDp;

    /// <summary>
    /// Shown while GetWrongTopic waits for a subject's tree, hidden when the reply comes or the
    /// cache answers.
    /// </summary>
    public GameObject maskObj;

    /// <summary>
    /// Shown when a level has no entries to list, and while SetTopic checks for a subject.
    /// </summary>
    public GameObject noKnowledgeObj;

    /// <summary>
    /// Current choice at each level; null means no filter at that level, and every handler nulls
    /// all deeper levels when a level changes, so SetTopic never sends a child id without its
    /// parent.
    /// </summary>
    private WrongSubjectData subjectData = null;

    private WrongPharseData pharseData = null;

    private WrongGradeData gradeData = null;

    private WrongUnitsData unitsData = null;

    private WrongKnowledgeData knowledgeData = null;


    /// <summary>
    /// When true only beginTime is used: both ends of the request are derived from it and endTime
    /// is ignored.
    /// </summary>
    private bool isOneDay = false;
    private DateTime beginTime;
    private DateTime endTime;
    public MyCalendar calendar;
    public TextMeshProUGUI dateText;

    public RectTransform browserImage;
    /// <summary>
    /// Looked up once in InitWebView and reused by SetTopic and CloseWebView.
    /// </summary>
    private ZenFulcrum.EmbeddedBrowser.Browser browser;

    private void Awake()
    {
        InitWebView();
    }

    /// <summary>
    /// Runs from Awake so browser is set before Show, SetTopic or CloseWebView use it; the pointer
    /// component on the RawImage lets the rendered page receive UI pointer input.
    /// </summary>
    private void InitWebView()
    {
        browserImage.GetComponentInChildren<RawImage>().gameObject.AddComponent<ZenFulcrum.EmbeddedBrowser.PointerUIGUI>();

        browser = browserImage.GetComponentInChildren<ZenFulcrum.EmbeddedBrowser.Browser>();
        browser.LoadURL("https://learning.example/static/game/loading.html", true);
    }

    /// <summary>
    /// Hides every dropdown below subject because their options belong to the previous data. On
    /// success it clears IsGetData, so a later Show with an unchanged range calls SetTopic
    /// directly; on failure it only closes the loading overlay.
    /// </summary>
    protected override void GetData()
    {
        Debug.Log("获取错题数据");
        base.GetData();

        versionDp.gameObject.SetActive(false);
        gradeDp.gameObject.SetActive(false);
        unitDp.gameObject.SetActive(false);
        knowledgeDp.gameObject.SetActive(false);

        string beginStr = Tools.ConvertDateTimeInt(beginTime).ToString();
        // In one-day mode endTime is not used; the end bound is derived from beginTime.
        string endStr = isOneDay ? Tools.ConvertDateLastTimeInt(beginTime).ToString() : Tools.ConvertDateLastTimeInt(endTime).ToString();
        Debug.Log("开始时间：" + beginTime.ToLongDateString());
        Debug.Log("截至时间：" + endTime.ToLongDateString());

        StartCoroutine(WebTools.GetWrongSubject(beginStr, endStr, (result, info) =>
        {
            UnityUISingleton<MyInfo>.Instance.CloseLoading();
            if (result)
            {
                IsGetData = false;
                // Cached trees were fetched for the old range, so they are dropped along with the
                // old subjects.
                wrongPharseDataDic?.Clear();
                wrongSubjectList = info;
                SetSubjectDp();
            }
        }));
    }

    /// <summary>
    /// With no subjects it shows the no-data panel and leaves the lower dropdowns hidden. Otherwise
    /// it lists the subject values in data order, replaces the listener so handlers from earlier
    /// fills do not stack, and opens the first subject with the same resets the handler performs.
    /// </summary>
    private void SetSubjectDp()
    {
        if (wrongSubjectList == null || wrongSubjectList.data == null || wrongSubjectList.data.Count <= 0)
        {
            UnityUISingleton<MyInfo>.Instance.ShowNoData();
            return;
        }

        UnityUISingleton<MyInfo>.Instance.CloseNoData();
        List<string> subjects = new List<string>(wrongSubjectList.data.Select(d => d.value));
        subjectDp.ClearOptions();
        subjectDp.AddOptions(subjects);
        subjectDp.value = 0;
        subjectDp.onValueChanged.RemoveAllListeners();
        // A new subject resets the selection to that subject alone at level 1 and requests or
        // reuses its tree.
        subjectDp.onValueChanged.AddListener((value) =>
        {
            versionDp.gameObject.SetActive(false);
            gradeDp.gameObject.SetActive(false);
            unitDp.gameObject.SetActive(false);
            knowledgeDp.gameObject.SetActive(false);
            subjectData = wrongSubjectList.data[value];

            pharseData = null;
            gradeData = null;
            unitsData = null;
            knowledgeData = null;
            level = 1;
            GetWrongTopic(subjectData.id);
        });

        subjectData = wrongSubjectList.data[subjectDp.value];
        pharseData = null;
        gradeData = null;
        unitsData = null;
        knowledgeData = null;

        level = 1;
        GetWrongTopic(subjectData.id);

        // Loads the subject-level page at once, without waiting for the subject's tree request to
        // return.
        SetTopic();
    }

    /// <summary>
    /// Takes a subject id. A cached tree goes straight to SetVersionDp with the mask off; otherwise
    /// the tree is requested for the current range and the reply, successful or not, is passed to
    /// SetVersionDp, which shows noKnowledgeObj and closes the view when it holds no entries.
    /// </summary>
    private void GetWrongTopic(int value)
    {
        maskObj.SetActive(true);
        if (wrongPharseDataDic != null && wrongPharseDataDic.ContainsKey(value))
        {
            maskObj.SetActive(false);
            SetVersionDp(wrongPharseDataDic[value]);
            return;
        }

        string beginStr = Tools.ConvertDateTimeInt(beginTime).ToString();
        string endStr = isOneDay ? Tools.ConvertDateLastTimeInt(beginTime).ToString() : Tools.ConvertDateLastTimeInt(endTime).ToString();
        Debug.Log("开始时间：" + beginTime.ToLongDateString());
        Debug.Log("截至时间：" + endTime.ToLongDateString());
        StartCoroutine(WebTools.GetWrongTopic(value, beginStr, endStr, (result, info) =>
        {
            maskObj.SetActive(false);
            if (wrongPharseDataDic == null)
            {
                wrongPharseDataDic = new Dictionary<int, ListData<WrongPharseData>>();
            }
            // The key is checked again because two requests for the same subject can both return
            // before either is stored; a failed reply is not stored, so the next visit asks again.
            if (result && !wrongPharseDataDic.ContainsKey(value))
            {
                wrongPharseDataDic.Add(value, info);
            }
            SetVersionDp(info);
        }));
    }

    /// <summary>
    /// Fills the phase dropdown. Option 0 returns to subject-only at level 1; option n selects
    /// data[n-1] at level 2 and opens its grades. With phases [A, B] the options are [first, A, B],
    /// and choosing 2 selects B. An empty list shows noKnowledgeObj and closes the web view.
    /// </summary>
    private void SetVersionDp(ListData<WrongPharseData> listData)
    {
        if (listData != null && listData.data != null && listData.data.Count > 0)
        {
            noKnowledgeObj.SetActive(false);
            versionDp.gameObject.SetActive(true);

            versionDp.ClearOptions();
            List<int> ids = new List<int>(listData.data.Select(d => d.id));
            List<string> values = new List<string>(listData.data.Select(d => d.name));
            ids.Insert(0, -1);
            // This extra first option means no phase filter; it shifts every real entry up by one,
            // which is why the handler subtracts one.
            values.Insert(0, "全部");
            versionDp.AddOptions(values);
            versionDp.value = 0;
            versionDp.onValueChanged.RemoveAllListeners();
            versionDp.onValueChanged.AddListener((value) =>
            {
                gradeDp.gameObject.SetActive(false);
                unitDp.gameObject.SetActive(false);
                knowledgeDp.gameObject.SetActive(false);

                pharseData = null;
                gradeData = null;
                unitsData = null;
                knowledgeData = null;
                if (value == 0)
                {
                    level = 1;
                    SetTopic();
                }
                else
                {
                    pharseData = listData.data[value - 1];
                    level = 2;

                    SetGradeDp(pharseData);
                }
            });
            SetTopic();
        }
        else
        {
            noKnowledgeObj.SetActive(true);
            CloseWebView();
        }
    }

    /// <summary>
    /// Same pattern one level down: option 0 keeps level 2, option n selects grade[n-1] at level 3
    /// and opens its units. When the phase has no grades the view is closed and noKnowledgeObj
    /// shown.
    /// </summary>
    private void SetGradeDp(WrongPharseData wrongPharseData)
    {
        if (wrongPharseData != null && wrongPharseData.grade != null && wrongPharseData.grade.Count > 0)
        {
            noKnowledgeObj.SetActive(false);
            gradeDp.gameObject.SetActive(true);

            List<string> values = new List<string>(wrongPharseData.grade.Select(d => d.name));
            values.Insert(0, "全部");
            gradeDp.ClearOptions();
            gradeDp.AddOptions(values);
            gradeDp.value = 0;
            gradeDp.onValueChanged.RemoveAllListeners();
            gradeDp.onValueChanged.AddListener((value) =>
            {
                gradeData = null;
                unitsData = null;
                knowledgeData = null;
                unitDp.gameObject.SetActive(false);
                knowledgeDp.gameObject.SetActive(false);
                if (value == 0)
                {
                    level = 2;
                    SetTopic();
                }
                else
                {
                    gradeData = wrongPharseData.grade[value - 1];
                    level = 3;
                    SetUnits(gradeData);
                }
            });
            SetTopic();
        }
        else
        {
            noKnowledgeObj.SetActive(true);
            CloseWebView();
            Debug.Log("<color=red>没有年级数据</color>");
        }
    }

    /// <summary>
    /// Option 0 keeps level 3, option n selects units[n-1] at level 4 and opens its knowledge
    /// points; a grade with no units closes the view.
    /// </summary>
    private void SetUnits(WrongGradeData wrongGradeData)
    {
        if (wrongGradeData != null && wrongGradeData.units != null && wrongGradeData.units.Count > 0)
        {
            noKnowledgeObj.SetActive(false);
            unitDp.gameObject.SetActive(true);

            List<string> values = new List<string>(wrongGradeData.units.Select(u => u.name));
            values.Insert(0, "全部");
            unitDp.ClearOptions();
            unitDp.AddOptions(values);
            unitDp.value = 0;
            unitDp.onValueChanged.RemoveAllListeners();
            unitDp.onValueChanged.AddListener((value) =>
            {
                unitsData = null;
                knowledgeData = null;
                knowledgeDp.gameObject.SetActive(false);
                if (value == 0)
                {
                    level = 3;
                    SetTopic();
                }
                else
                {
                    unitsData = wrongGradeData.units[value - 1];
                    level = 4;
                    SetKnowledge(unitsData);
                }
            });
            SetTopic();
        }
        else
        {
            noKnowledgeObj.SetActive(true);
            CloseWebView();
            Debug.Log("<color=red>没有单元数据</color>");
        }
    }

    /// <summary>
    /// Last level, so both branches reload the page: option 0 gives level 4, option n selects
    /// knowledge[n-1] at level 5.
    /// </summary>
    private void SetKnowledge(WrongUnitsData wrongUnitsData)
    {
        if (wrongUnitsData != null && wrongUnitsData.knowledge != null && wrongUnitsData.knowledge.Count > 0)
        {
            noKnowledgeObj.SetActive(false);
            knowledgeDp.gameObject.SetActive(true);

            List<string> values = new List<string>(wrongUnitsData.knowledge.Select(know => know.name));
            values.Insert(0, "全部");
            knowledgeDp.ClearOptions();
            knowledgeDp.AddOptions(values);
            knowledgeDp.value = 0;
            knowledgeDp.onValueChanged.RemoveAllListeners();
            knowledgeDp.onValueChanged.AddListener((value) =>
            {
                knowledgeData = null;
                if (value == 0)
                {
                    level = 4;
                }
                else
                {
                    knowledgeData = wrongUnitsData.knowledge[value - 1];
                    level = 5;
                }
                SetTopic();
            });
            SetTopic();
        }
        else
        {
            noKnowledgeObj.SetActive(true);
            CloseWebView();
            Debug.Log("<color=red>没有知识点数据</color>");
        }
    }

    /// <summary>
    /// Sends each unset level as an empty string, and the knowledge name only when a knowledge
    /// point is chosen. For example, subject 7 with phase 3 and nothing deeper gives subject_id
    /// "7", phase_id "3", the rest "", level 2. Without a subject it returns with noKnowledgeObj
    /// left showing. browserImage is reactivated because CloseWebView may have hidden it.
    /// </summary>
    private void SetTopic()
    {
        noKnowledgeObj.SetActive(true);

        if (subjectData == null)
        {
            Debug.Log("subjectData is null");
            return;
        }

        string subject_id = subjectData == null ? "" : subjectData.id.ToString();
        string phase_id = pharseData == null ? "" : pharseData.id.ToString();
        string grade_id = gradeData == null ? "" : gradeData.id.ToString();
        string unit_id = unitsData == null ? "" : unitsData.id.ToString();
        string knowledge_id = knowledgeData == null ? "" : knowledgeData.id.ToString();
        string knowledge_s = knowledgeData == null ? "" : knowledgeData.name;
        noKnowledgeObj.SetActive(false);
        Debug.Log("显示错题: " + subjectData.value + "  -  " +
            (pharseData != null ? pharseData.name : "pharseData is null") + "  -  " +
            (gradeData != null ? gradeData.name : "gradeData is null") + "  -  " +
            (unitsData == null ? "unitsData is null" : unitsData.name) + "  -  " +
            (knowledgeData == null ? "knowledgeData is null" : knowledgeData.name));

        string beginStr = Tools.ConvertDateTimeInt(beginTime).ToString();
        string endStr = isOneDay ? Tools.ConvertDateLastTimeInt(beginTime).ToString() : Tools.ConvertDateLastTimeInt(endTime).ToString();
        Debug.Log("开始时间：" + beginTime.ToLongDateString());
        Debug.Log("截至时间：" + endTime.ToLongDateString());
        string url = WebTools.GetWrongHtml(subject_id, phase_id, grade_id, unit_id, knowledge_id, knowledge_s, level, beginStr, endStr);

        browserImage.gameObject.SetActive(true);
        browser.LoadURL(url, true);
        Debug.Log("已加载网页：" + browser.Url);
    }

    /// <summary>
    /// Depth of the current selection: 1 subject, 2 phase, 3 grade, 4 unit, 5 knowledge; each
    /// handler sets it together with the matching field.
    /// </summary>
    int level = 1;
    /// <summary>
    /// A change between one-day and range mode resets both dates and marks a refetch. Within the
    /// same mode a new begin marks one, and a new end does too, but only in range mode, since
    /// one-day mode ignores endTime.
    /// </summary>
    public override void Show()
    {
        bool oneDay = calendar.IsOneDay(out DateTime begin, out DateTime end);

        if (oneDay == isOneDay)
        {
            if (begin != beginTime)
            {
                IsGetData = true;
                beginTime = begin;
            }
            if (!isOneDay && end != endTime)
            {
                IsGetData = true;
                endTime = end;
            }
        }
        else
        {
            IsGetData = true;
            isOneDay = oneDay;
            beginTime = begin;
            endTime = end;
        }

        dateText.text = "";
        if (isOneDay)
        {
            dateText.text = beginTime.ToShortDateString();
        }
        else
        {
            string valueStr = "";
            // The label's end is capped at today for display only; a range ending after now still
            // requests up to endTime.
            if (endTime > DateTime.Now)
            {
                valueStr = DateTime.Today.ToShortDateString();
            }
            else
            {
                valueStr = endTime.ToShortDateString();
            }
            dateText.text = beginTime.ToShortDateString() + "~" + valueStr;
        }

        // When a fetch is pending only the loading overlay is shown here; base.Show then starts
        // GetData, since IsGetData is set.
        if (IsGetData)
        {
            UnityUISingleton<MyInfo>.Instance.ShowLoading();
        }
        else
        {
            SetTopic();
        }

        base.Show();
    }

    /// <summary>
    /// Marking IsGetData makes the next Show take the loading path even when the range is
    /// unchanged.
    /// </summary>
    public override void Close()
    {
        base.Close();
        CloseWebView();
        IsGetData = true;
    }

    private void CloseWebView()
    {
        browser.Stop();
        browserImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// Drops every fetched list, the cache and the whole selection and closes the view; the
    /// dropdown options stay until the next GetData refills them.
    /// </summary>
    public override void ClearData()
    {
        base.ClearData();
        Debug.Log("清空错题集数据");
        wrongSubjectList = null;
        wrongPharseDataDic = null;
        subjectData = null;
        pharseData = null;
        gradeData = null;
        unitsData = null;
        knowledgeData = null;

        IsGetData = true;
        CloseWebView();
    }
}
