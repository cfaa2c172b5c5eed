/*
 * Drives one subject row: it holds the chosen stage, edition and grade, and fills the edition and
 * grade dropdowns from the subject's data. SetPharseData is called for the stage picked in
 * FirstOpenBook; it filters editions by OpenBookManager.maxGradeID, then calls Refresh, which may
 * adopt a course that is already open and lock the row. The edition dropdown feeds SetGradeDp,
 * whose choice sets gradeData. stateSwitch stays true while the row is editable;
 * OpenBookSucessState sets it to false, after which stage changes no longer reach the row and
 * OpenBookResult stops submitting it.
 */
using System.Collections.Generic;
using System.Linq;
using BeldeMex;
using UnityEngine;
using UnityEngine.UI;

public class OpenBookSubject : MonoBehaviour
{
    [SerializeField]
    private SubjectData subjectData;

    [SerializeField]
    private PharseData _pharseData;

    /// <summary>
    /// Every assignment is logged with the subject, so stage changes can be traced.
    /// </summary>
    private PharseData pharseData
    {
        get { return _pharseData;}
        set
        {
            _pharseData = value;
            Debug.Log("修改阶段数据========================" + (Constants.Subject)subjectData.subjectId);
        }
    }
    
    public Text subjectText;
    [SerializeField]
    private EditionData editionData;
    [SerializeField]
    private GradeData gradeData;
    public DR_TMP_DropDown versionDp;
    public DR_TMP_DropDown gradeDp;
    /// <summary>
    /// True while the user may still change the selection; IsUpData reports it.
    /// </summary>
    private bool stateSwitch = true;
    public GameObject sureObj;
    private List<EditionData> enableOpenVersion = new List<EditionData>();

    // Start is called before the first frame update
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public void Init(SubjectData subject)
    {
        subjectData = subject;
        subjectText.text = subject.subjectName;
    }

    public void SetPharseData(int _pharseid)
    {
        // A locked row ignores stage changes and keeps its opened course.
        if (!stateSwitch)
            return;
        pharseData = subjectData.PharseData(_pharseid);

        // The row is hidden when the subject has no data for this stage, and also when no edition
        // can be offered.
        if (pharseData == null)
        {
            gameObject.SetActive(false);
            return;
        }

        SetEnableOpenVersions();
        if (enableOpenVersion.Count > 0)
        {
            gameObject.SetActive(true);
            Refresh();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Keeps editions with at least one grade up to maxGradeID; with maxGradeID -1 (no limit) all
    /// are kept.
    /// </summary>
    private void SetEnableOpenVersions()
    {
        enableOpenVersion.Clear();
        foreach (var item in pharseData.list)
        {
            if (UnityUISingleton<OpenBookManager>.Instance.maxGradeID == -1) enableOpenVersion.Add(item); else
            {
                if (item.list.Where(grade =>
                    grade.gradeId <= UnityUISingleton<OpenBookManager>.Instance.maxGradeID).ToList().Count > 0)
                {
                    enableOpenVersion.Add(item);
                }
            }
        }
    }

    private void Refresh()
    {
        if (!stateSwitch)
            return;
        stateSwitch = true;

        gameObject.SetActive(false);
        if (Data.IsExitsSubject((Constants.Subject)subjectData.subjectId))
        {
            Debug.Log("-------------------------显示科目：" +transform.name);
            gameObject.SetActive(true);
            List<GradeData> openGrades;
            PharseData openPharse;
            // If the subject already has unlocked grades, the row adopts that stage (with all its
            // editions, so the unlocked one is listed), edition and highest grade and locks.
            if (subjectData.TryGetOpenGrades(out openGrades, out editionData, out openPharse))
            {
                pharseData = openPharse;
                enableOpenVersion.Clear();
                enableOpenVersion.AddRange(openPharse.list);
                // Takes the highest opened grade: with opened ids 3 and 5, GRADEID is 5 and Find
                // returns the grade with id 5.
                var GRADEID = openGrades.Max(g => g.gradeId);
                gradeData = openGrades.Find(g => g.gradeId >= GRADEID);
                // Locks the row before SetVersionDp runs, so SetGradeDp keeps this gradeData
                // instead of clearing it.
                OpenBookSucessState();
            }
        }

        SetVersionDp();
    }

    public void SetVersionDp()
    {
        Debug.Log("初始化版本列表========================" + (Constants.Subject)subjectData.subjectId);
        var value = 0;
        var versionOptions = new List<string>();
        foreach (var item in enableOpenVersion)
        {
            versionOptions.Add(item.name);
            // With no edition chosen, the first one is taken, so the dropdown starts at index 0.
            if (editionData == null)
            {
                editionData = item;
            }

            if (editionData != null)
            {
                if (editionData.name == item.name)
                {
                    value = versionOptions.Count - 1;
                }
            }
        }

        versionDp.ClearOptions();
        versionDp.AddOptions(versionOptions);
        versionDp.onValueChanged.AddListener(OnVersionDpEvent);
        versionDp.value = value;
        // Invoked directly so that editionData and the grade list follow the preselected edition.
        OnVersionDpEvent(versionDp.value);
    }

    private void OnVersionDpEvent(int value)
    {
        // The indexes match because versionOptions was built from enableOpenVersion in the same
        // order.
        editionData = enableOpenVersion[value];
        SetGradeDp();
    }

    public void SetGradeDp()
    {
        var value = 0;
        // A locked row keeps its unlocked grade; an editable one starts from no grade.
        if (stateSwitch) gradeData = null;
        var gradeOptions = new List<string>();
        var disableOptions = new List<int>();
        foreach (var item in editionData.list)
        {
            if (UnityUISingleton<OpenBookManager>.Instance.maxGradeID != -1)
            {
                if (item.gradeId > UnityUISingleton<OpenBookManager>.Instance.maxGradeID)
                {
                    // Example: with maxGradeID 3 and grades with ids 1 to 6 at indices 0 to 5,
                    // indices 3, 4 and 5 are disabled, and an editable row then selects index 0.
                    disableOptions.Add(editionData.list.IndexOf(item));
                }
            }

            gradeOptions.Add(item.gradeName);
            if (gradeData != null)
            {
                if (gradeData.gradeName == item.gradeName)
                {
                    value = gradeOptions.Count - 1;
                }
            }
        }

        gradeDp.ClearOptions();
        gradeDp.ClearDisableOptions();
        gradeDp.AddOptions(gradeOptions);
        gradeDp.onValueChanged.AddListener(OnGradeDpEvent);
        // With disabled entries an editable row takes the first enabled grade; if all are disabled
        // value stays -1 and gradeData stays null.
        if (stateSwitch && disableOptions.Count > 0)
        {
            value = -1;
            gradeDp.AddDisableOptions(disableOptions);
            for (var i = 0; i < gradeOptions.Count; i++)
            {
                if (!disableOptions.Contains(i))
                {
                    value = i;
                    break;
                }
            }
        }

        // When nothing is selected, gradeData keeps its earlier value, which is null for an
        // editable row.
        if (value >= 0)
        {
            gradeDp.value = value;
            OnGradeDpEvent(gradeDp.value);
        }
    }

    private void OnGradeDpEvent(int value)
    {
        // The indexes follow the order of editionData.list, since gradeOptions was built in that
        // order.
        gradeData = editionData.list[value];
    }

    public void OpenBookSucessState()
    {
        // Needs pharseData, editionData and gradeData to be set; it records the course with
        // OptionalBookManager before locking the row.
        UnityUISingleton<OptionalBookManager>.Instance.SetOpenBook((Constants.Subject)subjectData.subjectId,
            (Constants.Pharse)pharseData.pharseId, editionData.editionId, gradeData.gradeId);
        stateSwitch = false;
        versionDp.interactable = false;
        gradeDp.interactable = false;
        versionDp.transform.GetChild(1).gameObject.SetActive(false);
        gradeDp.transform.GetChild(1).gameObject.SetActive(false);
        sureObj.SetActive(true);
    }

    public bool IsUpData()
    {
        return stateSwitch;
    }

    public bool TryGetUpData(out SubjectData subject, out PharseData pharse, out EditionData edition,
        out GradeData grade)
    {
        subject = subjectData;
        pharse = pharseData;
        edition = editionData;
        grade = gradeData;
        // Succeeds only for an active row with all four values set; OpenBookResult skips rows that
        // fail.
        return gameObject.activeSelf && subject != null && pharse != null && edition != null && grade != null;
    }
}
