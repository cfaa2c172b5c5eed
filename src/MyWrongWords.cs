/*
 * Shows wrong words for a date range taken from a calendar, filtered by a cascade of three
 * dropdowns: course version, grade and unit. Show detects range changes and marks a refetch, and
 * GetData clears the selection and fetches the version tree. SetVersionDp selects the first
 * version, and SetGradeDp and SetUnitDp fill the lower levels, each change updating the selection
 * fields and level. GetWebData then requests the words for that selection and passes them to
 * wrongWordsCtrl. The version list has no extra leading option, so some version is selected
 * whenever data exists.
 */
using System.Linq;
using BeldeMex;
using TMPro;
using UnityEngine;

public class MyWrongWords : MyBase
{
    public TMP_Dropdown versionDp;
    public TMP_Dropdown gradeDp;
    public TMP_Dropdown unitDp;

    public WrongWordsCtrl wrongWordsCtrl;
    public GameObject maskObj;
    public GameObject noWordsObj;

    public MyCalendar calendar;
    public TextMeshProUGUI dateText;
    private bool isOneDay = false;
    private System.DateTime beginTime;
    private System.DateTime endTime;

    /// <summary>
    /// Version tree from the last successful GetData; option i of the version dropdown is data[i].
    /// </summary>
    [SerializeField] private ListData<WrongCouresData> wordVersionListData = null;
    /// <summary>
    /// Current selection; a null grade or unit means no filter at that level.
    /// </summary>
    [SerializeField] private WrongCouresData wordVersionData = null;
    [SerializeField] private WrongCouresGradeData wordGradeData = null;
    [SerializeField] private WrongCouresUnitsData wordUnitData = null;
    private void Start()
    {
    }

    private void Update()
    {
    }

    /// <summary>
    /// Same range detection as the topics view: a mode change resets both dates, a new begin marks
    /// a refetch, and a new end does so only in range mode.
    /// </summary>
    public override void Show()
    {
        bool oneDay = calendar.IsOneDay(out System.DateTime begin, out System.DateTime end);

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
            // The label's end is capped at today; the request still uses endTime.
            if (endTime > System.DateTime.Now)
            {
                valueStr = System.DateTime.Today.ToShortDateString();
            }
            else
            {
                valueStr = endTime.ToShortDateString();
            }
            dateText.text = beginTime.ToShortDateString() + "~" + valueStr;
        }

        if (IsGetData)
        {
            UnityUISingleton<MyInfo>.Instance.ShowLoading();
        }
        else
        {
            SetWords();
        }

        base.Show();
    }

    private void SetWords()
    {

    }

    /// <summary>
    /// Selection fields are nulled before the request, so GetWebData called while it is pending
    /// finds no version list and returns with noWordsObj shown. On success the no-data panel
    /// closes, IsGetData is cleared and the dropdowns are built; on failure the no-data panel is
    /// shown.
    /// </summary>
    protected override void GetData()
    {
        base.GetData();
        Debug.Log("获取单词错题集");
        versionDp.gameObject.SetActive(false);
        gradeDp.gameObject.SetActive(false);
        unitDp.gameObject.SetActive(false);

        wordVersionListData = null;
        wordVersionData = null;
        wordGradeData = null;
        wordUnitData = null;
        noWordsObj.SetActive(false);

        string beginStr = Tools.ConvertDateTimeInt(beginTime).ToString();
        string endStr = isOneDay ? Tools.ConvertDateLastTimeInt(beginTime).ToString() : Tools.ConvertDateLastTimeInt(endTime).ToString();

        Debug.Log("开始时间：" + beginTime.ToLongDateString());
        Debug.Log("截至时间：" + endTime.ToLongDateString());
        StartCoroutine(WebTools.GetWordWrongTopic(beginStr, endStr, (result, data) =>
        {
            UnityUISingleton<MyInfo>.Instance.CloseLoading();
            if (result)
            {
                UnityUISingleton<MyInfo>.Instance.CloseNoData();
                IsGetData = false;
                wordVersionListData = data;
                SetVersionDp();
            }
            else
            {
                UnityUISingleton<MyInfo>.Instance.ShowNoData();
            }
        }));
    }

    /// <summary>
    /// level stays -1 while there is no version list. The first version is selected directly; the
    /// handler switches version, hides the lower dropdowns, clears grade and unit at level 1, and
    /// rebuilds grades. With versions [X, Y], choosing 1 selects Y.
    /// </summary>
    private void SetVersionDp()
    {
        level = -1;
        if (wordVersionListData != null && wordVersionListData.data.Count > 0)
        {
            versionDp.gameObject.SetActive(true);

            level = 1;
            var versions = new System.Collections.Generic.List<string>(wordVersionListData.data.Select(ver => ver.course_name));
            versionDp.ClearOptions();
            versionDp.AddOptions(versions);
            versionDp.value = 0;
            wordVersionData = wordVersionListData.data[0];
            versionDp.onValueChanged.RemoveAllListeners();
            versionDp.onValueChanged.AddListener((value) =>
            {
                wordVersionData = wordVersionListData.data[value];
                level = 1;
                gradeDp.gameObject.SetActive(false);
                unitDp.gameObject.SetActive(false);
                wordGradeData = null;
                wordUnitData = null;
                SetGradeDp();
            });
            SetGradeDp();
        }
        else
        {
            UnityUISingleton<MyInfo>.Instance.ShowNoData();
        }
    }

    /// <summary>
    /// Option 0 means all grades: the unit dropdown is hidden and words are fetched at level 1.
    /// Option n selects grade[n-1] at level 2 and builds its units. After filling, words for the
    /// version alone are fetched once.
    /// </summary>
    private void SetGradeDp()
    {
        wordGradeData = null;
        if (wordVersionData != null && wordVersionData.grade != null && wordVersionData.grade.Count > 0)
        {
            gradeDp.gameObject.SetActive(true);
            var gradeDatas = new System.Collections.Generic.List<string>(wordVersionData.grade.Select(gra => gra.grade_name));
            gradeDatas.Insert(0, "全部");
            gradeDp.ClearOptions();
            gradeDp.AddOptions(gradeDatas);
            gradeDp.value = 0;
            gradeDp.onValueChanged.RemoveAllListeners();
            gradeDp.onValueChanged.AddListener((value) =>
            {
                Debug.Log("gradedp value is " + value);
                wordGradeData = null;
                wordUnitData = null;
                if (value == 0)
                {
                    unitDp.gameObject.SetActive(false);
                    level = 1;
                    GetWebData();
                    return;
                }
                wordGradeData = wordVersionData.grade[value - 1];
                Debug.Log("选择年级：" + wordGradeData.grade_name);
                level = 2;
                SetUnitDp();
            });
            GetWebData();
        }
    }
    /// <summary>
    /// Option 0 clears the unit at level 2, option n selects unit[n-1] at level 3; either way words
    /// are refetched. After filling, or when the grade has no units, words for the grade level are
    /// fetched.
    /// </summary>
    private void SetUnitDp()
    {
        if (wordGradeData != null && wordGradeData.unit != null && wordGradeData.unit.Count > 0)
        {
            Debug.Log("set unitdp");
            unitDp.gameObject.SetActive(true);
            var units = new System.Collections.Generic.List<string>(wordGradeData.unit.Select(unit => unit.unit_name));
            units.Insert(0, "全部");

            unitDp.ClearOptions();
            unitDp.AddOptions(units);
            unitDp.value = 0;
            unitDp.onValueChanged.RemoveAllListeners();
            unitDp.onValueChanged.AddListener((value) =>
            {
                if (value == 0)
                {
                    wordUnitData = null;
                    level = 2;
                    GetWebData();
                }
                else
                {
                    wordUnitData = wordGradeData.unit[value - 1];
                    level = 3;
                    GetWebData();
                }
            });
        }
        else
        {
            Debug.Log("not set unitdp");
            // A grade without units hides the previous grade's unit list.
            unitDp.gameObject.SetActive(false);
        }
        GetWebData();
    }

    /// <summary>
    /// noWordsObj is shown first and stays on when no version list exists or the request fails.
    /// Unset levels go as empty strings: edition 5 with a grade whose grade_id is 8 and no unit
    /// sends "5", "8", "" at level 2. On success wrongWordsCtrl is shown and refreshed with the
    /// reply.
    /// </summary>
    private void GetWebData()
    {
        noWordsObj.SetActive(true);
        if (wordVersionListData == null || wordVersionListData.data == null || wordVersionListData.data.Count <= 0)
        {
            Debug.Log("没有单词数据: wordVersionListData is null");
            return;
        }
        Debug.Log("获取单词数据: " + level + "   【版本：" + (wordVersionData == null ? "null" : wordVersionData.course_name) + "】【年级：" + (wordGradeData == null ? "null" : wordGradeData.grade_name) + "】【单元：" + (wordUnitData == null ? "null" : wordUnitData.unit_name));

        string courseID = wordVersionData == null ? "" : wordVersionData.edition_id.ToString();
        string gradeID = wordGradeData == null ? "" : wordGradeData.grade_id.ToString();
        string unitID = wordUnitData == null ? "" : wordUnitData.unit_id.ToString();
        string beginStr = Tools.ConvertDateTimeInt(beginTime).ToString();
        string endStr = isOneDay ? Tools.ConvertDateLastTimeInt(beginTime).ToString() : Tools.ConvertDateLastTimeInt(endTime).ToString();

        StartCoroutine(WebTools.GetWordWrong(beginStr, endStr, courseID, gradeID, unitID, level, (result, data) =>
        {
            if (result)
            {
                noWordsObj.SetActive(false);
                wrongWordsCtrl.Show();
                wrongWordsCtrl.Refresh(data);
            }
            else
            {
                noWordsObj.SetActive(true);
            }
        }));
    }

    /// <summary>
    /// Marking IsGetData makes the next Show take the loading path even when the range is
    /// unchanged.
    /// </summary>
    public override void Close()
    {
        base.Close();
        IsGetData = true;
    }

    /// <summary>
    /// Drops the version tree and selection; the dropdowns keep their old options until GetData
    /// runs again.
    /// </summary>
    public override void ClearData()
    {
        base.ClearData();
        wordVersionListData = null;
        wordVersionData = null;
        wordGradeData = null;
        wordUnitData = null;
        IsGetData = true;
    }

    /// <summary>
    /// Depth of the selection: 1 version, 2 grade, 3 unit; SetVersionDp sets -1 before checking for
    /// data.
    /// </summary>
    private int level = 1;
}
