/*
 * Builds the textbook-change form: one UpdateBookSubject row per subject that already has an
 * opened book, keyed by subject, plus a stage dropdown that pushes the chosen stage to every row.
 * Init does its work only once; later calls are ignored after subjects is set. The OK button opens
 * UpdateBookResult with all rows when at least one row reports a change, and otherwise closes
 * OpenBookManager.
 */
using BeldeMex;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UpdateOpenBook : MonoBehaviour
{
    public List<Transform> prefabs;

    public Dropdown levelDp;

    List<SubjectData> subjects;
    Dictionary<Constants.Subject, UpdateBookSubject> updateBookSubjects;

    public UpdateBookResult updateBookResult;
    public Text maxGradeTipText;

    // Start is called before the first frame update
    void Start()
    {

    }

    void Update()
    {
    }

    public void Init(List<SubjectData> subjectDatas)
    {
        if (subjects == null)
        {
            subjects = subjectDatas;
            InstanceSubjects();
            InitLevelDp();

            // A maxGradeID of -1 means no limit, so the tip is cleared; otherwise the tip names
            // the registered grade as the inclusive upper bound.
            if (UnityUISingleton<OpenBookManager>.Instance.maxGradeID != -1)
            {
                maxGradeTipText.text = "根据您注册时填写的信息，可以修改为" + Data.loginData.data.grade + "以下（包含" + Data.loginData.data.grade + "）的课本";
            }
            else
            {
                maxGradeTipText.text = "";
            }
        }
    }

    public void SetChangeSubject(int subjectid)
    {
        if (updateBookSubjects.ContainsKey((Constants.Subject)subjectid))
        {
            // Only subjects that received a row react; other ids are ignored.
            updateBookSubjects[(Constants.Subject)subjectid].SetState(true);
        }
    }

    void InitLevelDp()
    {
        levelDp.ClearOptions();
        // Options follow the value order of Constants.PharseDic. Each row's stage id is the option
        // index plus one.
        levelDp.AddOptions(new List<string>(Constants.PharseDic.Values));
        levelDp.onValueChanged.AddListener(OnLevelDpEvent);

        levelDp.value = 0;

        // Called directly so every row starts on stage 1, whether or not assigning 0 fired the
        // listener.
        OnLevelDpEvent(levelDp.value);
    }

    void OnLevelDpEvent(int value)
    {
        foreach (var item in updateBookSubjects)
        {
            // Option 0 gives stage 1 to every row, and rows lacking that stage hide themselves.
            item.Value.SetPharseData(value + 1);
        }
    }

    void InstanceSubjects()
    {
        // Templates stay hidden; each row is a copy placed under its template's parent.
        foreach (Transform item in prefabs)
        {
            item.gameObject.SetActive(false);
        }

        updateBookSubjects = new Dictionary<Constants.Subject, UpdateBookSubject>();

        foreach (SubjectData item in subjects)
        {
            List<GradeData> openGrades;
            EditionData edition;
            PharseData openState;
            // Subjects without an opened book get no row.
            if (item.TryGetOpenGrades(out openGrades, out edition, out openState))
            {
                InstanceSubject(item);
            }
        }
    }

    void InstanceSubject(SubjectData subject)
    {
        // The template is chosen by subjectId modulo the template count, so with 3 templates
        // subject 4 uses template 1.
        Transform prefab = prefabs[subject.subjectId % prefabs.Count];

        Transform obj = Instantiate(prefab, prefab.parent);

        Constants.Subject sub = (Constants.Subject)subject.subjectId;

        obj.name = Constants.SubjectDic[sub];

        UpdateBookSubject updateBookSubject = obj.GetComponent<UpdateBookSubject>();

        updateBookSubject.Init(subject);

        updateBookSubjects.Add(sub, updateBookSubject);
    }

    public void OnOkBtnClicked()
    {
        bool isNeedChange = false;
        if (updateBookSubjects.Count > 0)
        {
            foreach (var item in updateBookSubjects)
            {
                SubjectData subject;
                PharseData pharse;
                EditionData edition;
                GradeData grade;
                if (item.Value.TryGetUpData(out subject, out pharse, out edition, out grade))
                {
                    isNeedChange = true;
                    break;
                }
            }

            if (isNeedChange)
            {
                updateBookResult.gameObject.SetActive(true);
                // All rows are passed, including those that report no change.
                updateBookResult.UpdateOpenBook(new List<UpdateBookSubject>(updateBookSubjects.Values));
            }
            else
            {
                UnityUISingleton<OpenBookManager>.Instance._Close();
            }
        }
        else
        {
            UnityUISingleton<OpenBookManager>.Instance._Close();
        }
    }
}
