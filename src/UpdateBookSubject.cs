/*
 * One subject row in the textbook-change form. It has a version dropdown, a grade dropdown limited
 * by OpenBookManager.maxGradeID, and a toggle that marks the subject for change. SetPharseData
 * stores the stage, which recomputes the allowed editions, and Refresh shows the row only if the
 * subject exists and has an allowed edition. With the toggle off, Refresh loads the opened edition
 * and highest opened grade and locks the dropdowns. SetVersionDp and SetGradeDp fill the dropdowns
 * and keep editionData and gradeData in step with the selection, which TryGetUpData and
 * UpdateOpenBookData read.
 */
using DG.Tweening;
using Newtonsoft.Json;
using BeldeMex;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UpdateBookSubject : MonoBehaviour
{
    [SerializeField]
    SubjectData subjectData;
    public Text subjectText;

    public TMPro.TextMeshProUGUI versionText;
    public TMPro.TextMeshProUGUI gradeText;

    public DR_TMP_DropDown versionDp;
    public DR_TMP_DropDown gradeDp;

    public Toggle isChangeToggle;

    public PharseData _pharseData;

    /// <summary>
    /// The last stage id passed to SetPharseData, reloaded when the toggle is switched on.
    /// </summary>
    int pharseID;

    public EditionData editionData;
    public GradeData gradeData;

    /// <summary>
    /// Every assignment, including null, rebuilds enableOpenVersion, so the allowed editions always
    /// follow the current stage.
    /// </summary>
    PharseData pharseData
    {
        get
        {
            return _pharseData;
        }
        set
        {
            _pharseData = value;
            Debug.Log("修改阶段数据========================" + (Constants.Subject)subjectData.subjectId);

            SetEnableOpenVersions();
        }
    }

    public List<EditionData> enableOpenVersion = new List<EditionData>();
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetState(bool _switch)
    {
        isChangeToggle.isOn = _switch;
        SetState();
    }

    /// <summary>
    /// Toggle on unlocks both dropdowns, shows child 1 of each, and reloads the saved stage. Toggle
    /// off locks them, and Refresh restores the opened book's edition and grade.
    /// </summary>
    void SetState()
    {
        if (isChangeToggle.isOn)
        {
            versionDp.interactable = true;
            gradeDp.interactable = true;

            versionDp.transform.GetChild(1).gameObject.SetActive(true);
            gradeDp.transform.GetChild(1).gameObject.SetActive(true);

            SetPharseData(pharseID);
        }
        else
        {
            versionDp.interactable = false;
            gradeDp.interactable = false;

            versionDp.transform.GetChild(1).gameObject.SetActive(false);
            gradeDp.transform.GetChild(1).gameObject.SetActive(false);

            Refresh();
        }
    }

    public void Init(SubjectData subject)
    {
        subjectData = subject;
        subjectText.text = subject.subjectName;
        // The toggle handler re-reads isOn, so user clicks and SetState(bool) go through the same
        // path.
        isChangeToggle.onValueChanged.AddListener((bool value) =>
        {
            SetState();
        });
    }

    public void SetPharseData(int _pharseid)
    {
        pharseID = _pharseid;

        // A stage the subject lacks yields null; the row is then hidden and Refresh is skipped.
        pharseData = subjectData.PharseData(_pharseid);
        if (pharseData == null)
        {
            this.gameObject.SetActive(false);
            return;
        }
        this.gameObject.SetActive(true);
        Refresh();
    }

    void Refresh()
    {
        // The row starts hidden and is reactivated only when both checks pass.
        this.gameObject.SetActive(false);
        if (Data.IsExitsSubject((Constants.Subject)subjectData.subjectId) && enableOpenVersion.Count > 0)
        {
            Debug.Log("-------------------------显示科目：" + this.transform.name);
            this.gameObject.SetActive(true);

            if (!isChangeToggle.isOn)
            {
                List<GradeData> openGrades;
                PharseData openState;
                // The opened stage replaces pharseData, which rebuilds enableOpenVersion for that
                // stage before SetVersionDp uses it.
                if (subjectData.TryGetOpenGrades(out openGrades, out editionData, out openState))
                {
                    pharseData = openState;

                    // Picks the highest opened grade. Find with >= max returns the first grade
                    // holding that id, so opened grades 3, 5, 4 give 5.
                    int GRADEID = openGrades.Max(g => g.gradeId);
                    gradeData = openGrades.Find(g => g.gradeId >= GRADEID);
                    OpenBookSucessState();
                }
            }
            SetVersionDp();
        }
    }

    /// <summary>
    /// maxGradeID of -1 means no registered limit: every edition is kept. A stage the subject lacks
    /// leaves the list empty.
    /// </summary>
    void SetEnableOpenVersions()
    {
        enableOpenVersion.Clear();
        if (pharseData == null) return;
        foreach (var item in pharseData.list)
        {
            if (UnityUISingleton<OpenBookManager>.Instance.maxGradeID == -1) enableOpenVersion.Add(item); else
            {
                // An edition is kept if any of its grades is within the limit. With limit 4, an
                // edition with grades 3 and 5 is kept, and one with only 5 and 6 is dropped.
                if (item.list.Where(grade => grade.gradeId <= UnityUISingleton<OpenBookManager>.Instance.maxGradeID).ToList().Count > 0)
                {
                    enableOpenVersion.Add(item);
                }
            }
        }

    }

    public void SetVersionDp()
    {
        Debug.Log("初始化版本列表========================" + (Constants.Subject)subjectData.subjectId);

        if (enableOpenVersion.Count <= 0)
        {
            Debug.Log("允许开通的版本为空");
            this.gameObject.SetActive(false);
            return;
        }
        this.gameObject.SetActive(true);

        // If no edition is current, the first allowed one becomes current at index 0. Otherwise
        // the index is the position of the matching editionId, or 0 if it is not listed.
        int value = 0;
        List<string> versionOptions = new List<string>();
        foreach (EditionData item in enableOpenVersion)
        {
            versionOptions.Add(item.name);
            if (editionData == null)
            {
                editionData = item;
            }
            if (editionData != null && editionData.editionId == item.editionId)
            {
                value = versionOptions.Count - 1;
            }
        }
        versionDp.ClearOptions();
        versionDp.AddOptions(versionOptions);
        versionDp.onValueChanged.AddListener(OnVersionDpEvent);

        // Calling OnVersionDpEvent directly keeps editionData and the grade list in step whether
        // or not assigning value raised onValueChanged.
        versionDp.value = value;
        OnVersionDpEvent(versionDp.value);
    }

    void OnVersionDpEvent(int value)
    {
        Debug.Log("versiondp value: " + value);
        // Indexes enableOpenVersion directly, so the dropdown options must stay in the same order
        // as that list.
        editionData = enableOpenVersion[value];
        SetGradeDp();
    }

    public void SetGradeDp()
    {
        int value = 0;
        List<string> gradeOptions = new List<string>();
        List<int> disableIndexs = new List<int>();
        // Grades above maxGradeID still appear but are disabled by index. With limit 4 and grades
        // 3, 4, 5, index 2 is disabled.
        foreach (GradeData item in editionData.list)
        {
            if (UnityUISingleton<OpenBookManager>.Instance.maxGradeID != -1)
            {
                if (item.gradeId > UnityUISingleton<OpenBookManager>.Instance.maxGradeID)
                {
                    disableIndexs.Add(editionData.list.IndexOf(item));
                }
            }
            gradeOptions.Add(item.gradeName);
            // Grades are matched by name, so a selection carries over to a new edition that uses
            // the same grade name; otherwise index 0 is chosen.
            if (gradeData != null && gradeData.gradeName == item.gradeName)
            {
                value = gradeOptions.Count - 1;
            }
        }
        gradeDp.ClearOptions();
        gradeDp.ClearDisableOptions();
        gradeDp.AddOptions(gradeOptions);
        if (disableIndexs.Count > 0)
        {
            gradeDp.AddDisableOptions(disableIndexs);
        }
        gradeDp.onValueChanged.AddListener(OnGradeDpEvent);

        gradeDp.value = value;
        gradeData = editionData.list[value];
    }

    void OnGradeDpEvent(int value)
    {
        gradeData = editionData.list[value];
    }

    /// <summary>
    /// Locks the dropdowns to show an already opened book; ignored while the toggle is on, so an
    /// edit in progress stays editable.
    /// </summary>
    public void OpenBookSucessState()
    {
        if (isChangeToggle.isOn)
        {
            return;
        }

        versionDp.interactable = false;
        gradeDp.interactable = false;

        versionDp.transform.GetChild(1).gameObject.SetActive(false);
        gradeDp.transform.GetChild(1).gameObject.SetActive(false);
    }

    public void UpdateOpenBookData()
    {
        // Reads the current stage, edition and grade, which must all be set; TryGetUpData checks
        // this.
        OptionalBookManager.Instance.SetOpenBook((Constants.Subject)subjectData.subjectId, (Constants.Pharse)pharseData.pharseId, editionData.editionId, gradeData.gradeId);
    }

    public bool TryGetUpData(out SubjectData subject, out PharseData pharse, out EditionData edition, out GradeData grade)
    {
        subject = this.subjectData;
        pharse = this.pharseData;
        edition = this.editionData;
        grade = this.gradeData;

        // A row counts as a change only if it is visible, its toggle is on and all four selections
        // are set.
        return this.gameObject.activeSelf && isChangeToggle.isOn && subject != null && pharse != null && edition != null && grade != null;
    }
}
