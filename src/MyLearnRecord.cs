/*
 * Learning-report panel with a subject dropdown built from Constants.SubjectDicZh, whose values
 * give the labels and whose keys give the subject codes. The selected tag button's panel is told
 * the chosen subject through RefreshData and is then shown. Show turns on the loading overlay when
 * a fetch is pending, and GetData turns it off.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class MyLearnRecord : MyBase
{
    /// <summary>
    /// Index into the dropdown options; it starts at, and OnButtonClicked resets it to, index 2.
    /// </summary>
    private int subjectDpValue = 2;
    private TagButton _tag;
    public TagButton Tag
    {
        get { return _tag; }
        set
        {
            // Closes the previous panel when the tag changes, but does not deselect it;
            // OnButtonClicked deselects it first.
            if (_tag != value)
            {
                if (_tag != null)
                {
                    _tag.panel.Close();
                }
                _tag = value;
            }
        }
    }
    public TMP_Dropdown subjectDp;
    List<string> subNameList;
    List<Constants.Subject> subKeyList;

    public UIEvent.SimpleEvent showEvent;
    public UIEvent.SimpleEvent clearEvent;

    protected override void GetData()
    {
        base.GetData();

        subNameList = new List<string>(Constants.SubjectDicZh.Values);
        subKeyList = new List<Constants.Subject>(Constants.SubjectDicZh.Keys);

        SetSubjectDp();

        UnityUISingleton<MyInfo>.Instance.CloseLoading();
        UnityUISingleton<MyInfo>.Instance.CloseNoData();

        // showEvent fires only while no tag has been selected yet.
        if (Tag == null)
        {
            showEvent?.Invoke();
        }
    }

    void SetSubjectDp()
    {
        subjectDp.ClearOptions();
        subjectDp.AddOptions(subNameList);

        subjectDp.value = subjectDpValue;

        // The listener is replaced on each GetData so that one handler stays attached.
        subjectDp.onValueChanged.RemoveAllListeners();
        subjectDp.onValueChanged.AddListener(delegate (int value)
        {
            subjectDpValue = value;
            Tag.panel.RefreshData(new int[] { (int)subKeyList[value] });
            Tag.panel.Show();
        });
    }

    public override void Show()
    {
        if (IsGetData)
        {
            UnityUISingleton<MyInfo>.Instance.ShowLoading();
        }
        base.Show();
    }

    public override void ClearData()
    {
        base.ClearData();

        Debug.Log("清空学习报告数据");
        clearEvent?.Invoke();
    }

    public void OnButtonClicked(TagButton target)
    {
        subjectDpValue = 2;

        Tag?.CancleSelectTag();
        Tag = target;
        Tag.SelectTag();
        // Uses the dropdown's current index, not subjectDpValue, to pick the subject key.
        Tag.panel.RefreshData(new int[] { (int)subKeyList[subjectDp.value] });
        Tag.panel.Show();
    }
}
