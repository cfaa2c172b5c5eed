/*
 * Builds the book-opening panel: Init clones one row per subject that Data.IsExitsSubject accepts,
 * fills the stage dropdown, and pushes each stage choice to every row. The rows are kept in a
 * dictionary keyed by subject. The OK button hands all rows to OpenBookResult, which submits only
 * the ones still editable. Init must run before the OK button is used, since openBookSubjects is
 * created there.
 */
using System.Collections.Generic;
using BeldeMex;
using UnityEngine;
using UnityEngine.UI;

public class FirstOpenBook : MonoBehaviour
{
    public List<Transform> prefabs;
    [SerializeField]
    public Dropdown levelDp;
    private List<SubjectData> subjects;
    private Dictionary<Constants.Subject, OpenBookSubject> openBookSubjects;
    public OpenBookResult openBookResult;
    public Text gradeTipText;
    
    // Start is called before the first frame update
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public void Init(List<SubjectData> subjectDatas)
    {
        // Only the first Init builds anything; later calls are ignored because subjects is already
        // set.
        if (subjects == null)
        {
            subjects = subjectDatas;
            InstanceSubjects();
            InitLevelDp();
            // A maxGradeID of -1 means no grade limit, so the tip is cleared; otherwise it names
            // the registered grade as the upper bound.
            if (UnityUISingleton<OpenBookManager>.Instance.maxGradeID != -1)
            {
                gradeTipText.text = "根据您注册时填写的信息，可以开通" + Data.loginData.data.grade + "以下（包含" +
                                    Data.loginData.data.grade + "）的课本";
            }
            else
            {
              gradeTipText.text = "";
            }
        }
    }

    private void InitLevelDp()
    {
        levelDp.ClearOptions();
        // Option index i stands for phase id i + 1 (see OnLevelDpEvent), so this relies on the
        // order of the dictionary's values.
        levelDp.AddOptions(new List<string>(Constants.PharseDic.Values));
        levelDp.onValueChanged.AddListener(OnLevelDpEvent);
        levelDp.value = 0;
        // Called directly so the rows get their first stage even if setting the value to 0 raises
        // no change event.
        OnLevelDpEvent(levelDp.value);
    }

    private void OnLevelDpEvent(int value)
    {
        foreach (var item in openBookSubjects)
        {
            item.Value.SetPharseData(value + 1);
        }
    }

    private void InstanceSubjects()
    {
        foreach (var item in prefabs)
        {
            item.gameObject.SetActive(false);
        }

        openBookSubjects = new Dictionary<Constants.Subject, OpenBookSubject>();
        foreach (var subject in subjects)
        {
            if (Data.IsExitsSubject((Constants.Subject)subject.subjectId))
            {
                InstanceSubject(subject);
            }
        }
    }

    private void InstanceSubject(SubjectData subject)
    {
        // The template is picked by subject id modulo the template count, e.g. 4 templates and
        // subjectId 6 give prefabs[2].
        var prefab = prefabs[subject.subjectId % prefabs.Count];
        var obj = Instantiate(prefab, prefab.parent);
        var key = (Constants.Subject)subject.subjectId;
        obj.name = Constants.SubjectDic[key];
        var openBookSubject = obj.GetComponent<OpenBookSubject>();
        openBookSubject.Init(subject);
        // Add throws on a repeated subject id, so each subject gets exactly one row.
        openBookSubjects.Add(key, openBookSubject);
    }

    public void OnOkBtnClicked()
    {
        if (openBookSubjects.Count > 0)
        {
            openBookResult.gameObject.SetActive(true);
            openBookResult.OpenBook(new List<OpenBookSubject>(openBookSubjects.Values));
        }
    }
}
