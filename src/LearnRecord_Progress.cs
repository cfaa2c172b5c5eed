/*
 * Shows a table of learning-progress rows for one subject at a time, one row per entry the server
 * returns. A caller first passes the subject to RefreshData, then calls Show, which runs GetData.
 * The first time a subject is shown, its reply is stored in progressDataDic and its rows in
 * subjectProgressObjDic. After that, switching subjects only hides and re-enables the rows already
 * built, and nothing is fetched again. ClearData drops both caches and destroys every row, so the
 * next Show fetches again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using TMPro;
using BeldeMex;

public class LearnRecord_Progress : MyBase
{
    public Transform prefab;

    private Dictionary<int, ListData<LearnProgressData>> progressDataDic;
    private Dictionary<int, List<GameObject>> subjectProgressObjDic;

    int subjectID = -1;

    /// <summary>
    /// MyBase leaves IsGetData set, so this runs on every Show; the two dictionaries keep it from
    /// fetching or building twice.
    /// </summary>
    protected override void GetData()
    {
        base.GetData();

        if (progressDataDic == null || !progressDataDic.ContainsKey(subjectID))
        {
            // Captures the subject at request time, so the callback can tell whether RefreshData
            // switched subjects while the request ran.
            int requested = subjectID;
            StartCoroutine(WebTools.GetLearnProgress(subjectID, delegate (bool result, ListData<LearnProgressData> info)
            {
                if (result)
                {
                    if (progressDataDic == null)
                    {
                        progressDataDic = new Dictionary<int, ListData<LearnProgressData>>();
                    }
                    // A reply for a subject no longer shown, or one already stored, is dropped.
                    if (requested != subjectID || progressDataDic.ContainsKey(requested)) return;

                    // An empty reply is not stored, so the next Show for this subject asks the
                    // server again.
                    if (info == null || info.data == null || info.data.Count <= 0)
                    {
                        noDataEvent?.Invoke();
                        return;
                    }

                    hasDataEvent?.Invoke();
                    progressDataDic.Add(subjectID, info);
                    SetData(info);
                }
                else
                {
                    // A failed request stores nothing either, so it is retried on the next Show.
                    Debug.Log("<color=red>获取学习进度失败</color>");
                }
            }));
        }
        else
        {
            hasDataEvent?.Invoke();

            // Data can be cached with no rows when ClearData ran after a fetch; in that case the
            // rows are rebuilt from the cache.
            if (subjectProgressObjDic == null || !subjectProgressObjDic.ContainsKey(subjectID))
            {
                SetData(progressDataDic[subjectID]);
            }
            else
            {
                SetSubjectObjsState(subjectID, true);
            }
        }
    }

    /// <summary>
    /// Requires that rows exist for _subjectid; both callers check the key first.
    /// </summary>
    void SetSubjectObjsState(int _subjectid, Boolean _switch)
    {
        Debug.Log("科目 【" + (Constants.Subject)_subjectid + "】 状态：" + _switch);

        foreach (GameObject obj in subjectProgressObjDic[_subjectid])
        {
            obj.gameObject.SetActive(_switch);
        }
    }

    void SetData(ListData<LearnProgressData> info)
    {
        if (info != null && info.data != null && info.data.Count > 0)
        {
            foreach (LearnProgressData data in info.data)
            {
                InitProgress(data);
            }
        }
    }

    /// <summary>
    /// Clones the template under its own parent. The clone's children 0 to 4 hold date, total,
    /// mastered, not mastered and time used.
    /// </summary>
    void InitProgress(LearnProgressData progress)
    {
        Transform progressTF = Instantiate(prefab, prefab.parent);
        progressTF.gameObject.SetActive(true);

        progressTF.GetChild(0).GetComponentInChildren<TextMeshProUGUI>().text = progress.date;
        progressTF.GetChild(1).GetComponentInChildren<TextMeshProUGUI>().text = progress.total.ToString();
        progressTF.GetChild(2).GetComponentInChildren<TextMeshProUGUI>().text = progress.master.ToString();
        progressTF.GetChild(3).GetComponentInChildren<TextMeshProUGUI>().text = progress.notMaster.ToString();
        // usetime is in seconds and is split into hours, minutes and seconds, e.g. 3725 gives 1,
        // (3725 - 3600) / 60 = 2 and 3725 % 60 = 5, shown as "01 : 02 : 05"; hours above 99 print
        // all their digits.
        int hour = progress.usetime / 3600;
        int minute = (progress.usetime - hour * 3600) / 60;
        int second = progress.usetime % 60;
        progressTF.GetChild(4).GetComponentInChildren<TextMeshProUGUI>().text = hour.ToString("00") + " : " + minute.ToString("00") + " : " + second.ToString("00");

        if (subjectProgressObjDic == null)
        {
            subjectProgressObjDic = new Dictionary<int, List<GameObject>>();
        }

        // Rows are filed under the current subjectID; the fetch callback has already checked that
        // it still equals the requested subject.
        if (!subjectProgressObjDic.ContainsKey(subjectID))
        {
            subjectProgressObjDic.Add(subjectID, new List<GameObject>());
        }

        subjectProgressObjDic[subjectID].Add(progressTF.gameObject);
    }

    public override void RefreshData<T>(params T[] values)
    {
        base.RefreshData(values);

        if (values.Length >= 1)
        {
            // values[0] is converted to int whatever T is, so callers can pass an int[] or a boxed
            // enum value.
            int newSubjectID = (int)TypeDescriptor.GetConverter(typeof(int)).ConvertTo(values[0], typeof(int));
            if (newSubjectID == subjectID)
            {
                return;
            }

            // Rows for the old subject are hidden, not destroyed, so they can be shown again
            // without a new request.
            if (subjectProgressObjDic != null && subjectProgressObjDic.ContainsKey(subjectID))
            {
                SetSubjectObjsState(subjectID, false);
            }

            subjectID = newSubjectID;
        }
    }

    public override void ClearData()
    {
        base.ClearData();

        Debug.Log("清空学习进度数据");
        progressDataDic?.Clear();

        if (subjectProgressObjDic != null)
        {
            foreach (KeyValuePair<int, List<GameObject>> pair in subjectProgressObjDic)
            {
                for (int i = 0; i < pair.Value.Count; i++)
                {
                    Destroy(pair.Value[i]);
                }
                pair.Value.Clear();
            }
            subjectProgressObjDic.Clear();
        }
    }
}
