/*
 * Shows a ranked list of weak knowledge points for the selected subject, and caches both the
 * fetched data and the built rows by subject ID. RefreshData switches the subject and hides the
 * rows of the previous one. GetData then does one of three things: it reactivates cached rows,
 * builds rows from cached data, or requests data through WebTools.GetWeakKnowledge and builds rows
 * when the reply arrives. SetData ranks the entries, and InitProgress clones the prefab once per
 * entry and records each clone under subjectID. ClearData empties the data cache and destroys
 * every recorded row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;
using UnityEngine.UI;

using TMPro;
using BeldeMex;

public class LearnRecord_Knowledge : MyBase
{
    /// <summary>
    /// 薄弱知识点预置体
    /// </summary>
    public Transform prefab;

    /// <summary>
    /// 当前科目下薄弱知识点的数据字典
    /// </summary>
    private Dictionary<int, ListData<WeakKnowledgeData>> knowledgeDataDic;
    
    /// <summary>
    /// 当前科目下实例化实例后数据存储字典
    /// </summary>
    private Dictionary<int, List<GameObject>> subKnowledgeObjsDic;

    /// <summary>
    /// 科目
    /// </summary>
    private int subjectID = -1;

    protected override void GetData()
    {
        base.GetData();
        // A request is made only when no data is cached for the current subject. subjectID stays
        // -1 until RefreshData sets it.
        if (knowledgeDataDic == null || !knowledgeDataDic.ContainsKey(subjectID))
        {
            //数据未缓存，获取数据
            int requested = subjectID;
            StartCoroutine(WebTools.GetWeakKnowledge(subjectID, (bool result, ListData<WeakKnowledgeData> info) =>
            {
                if (result)
                {
                    if(knowledgeDataDic == null)
                    {
                        knowledgeDataDic = new Dictionary<int, ListData<WeakKnowledgeData>>();
                    }
                    // A reply for a subject no longer shown, or one already stored, is dropped.
                    if (requested != subjectID || knowledgeDataDic.ContainsKey(requested)) return;
                    // An empty reply fires noDataEvent but is not stored, so the next GetData for
                    // this subject requests again.
                    if(info == null || info.data == null || info.data.Count <= 0)
                    {
                        //无数据
                        noDataEvent?.Invoke();
                        return;
                    }
                    //有数据
                    hasDataEvent?.Invoke();

                    // Data is cached before rows are built, so a later GetData takes the cached
                    // branch. SetData sorts info.data in place, so the cached list stays in ranked
                    // order.
                    knowledgeDataDic.Add(subjectID, info);
                    SetData(info);
                }
                else
                {
                    Debug.Log("<color=red>获取薄弱知识点失败</color>");
                }
            }));
        }
        else
        {
            hasDataEvent?.Invoke();
            // If rows already exist for this subject they are only reactivated. Rebuilding would
            // add duplicates, because InitProgress appends to the subject's list.
            if(subKnowledgeObjsDic == null || !subKnowledgeObjsDic.ContainsKey(subjectID))
            {
                SetData(knowledgeDataDic[subjectID]);
            }
            else
            {
                SetSubjectObjsState(subjectID, true);
            }
        }
    }

    private void SetSubjectObjsState(int _subjectid, bool _switch)
    {
        // Indexing throws KeyNotFoundException when no rows are recorded, which is why both
        // callers check ContainsKey first.
        foreach (var item in subKnowledgeObjsDic[_subjectid])
        {
            item.gameObject.SetActive(_switch);
        }
    }

    private void SetData(ListData<WeakKnowledgeData> info)
    {
        if (info != null && info.data != null && info.data.Count > 0)
        {

            // Sorts by rate in descending order: rates 80, 35, 60 become 80, 60, 35, so the
            // highest rate gets rank 1.
            info.data.Sort((k1, k2) =>
            {
                return -(k1.rate.CompareTo(k2.rate));
            });

            foreach (var item in info.data)
            {
                // The rank is the position IndexOf returns plus one, so the third sorted entry
                // shows 3.
                InitProgress(item, info.data.IndexOf(item) + 1);
            }
        }
    }

    /// <summary>
    /// 初始化薄弱知识点数据
    /// </summary>
    /// <param name="knowledge"></param>
    /// <param name="index"></param>
    private void InitProgress(WeakKnowledgeData knowledge, int index)
    {
        //实例化文本
        Transform _trans = MonoBehaviour.Instantiate(prefab, prefab.parent);
        // The clone is placed under the prefab's own parent and activated explicitly. Children 0
        // to 3 must each contain a TextMeshProUGUI, for rank, name, total and rate.
        _trans.gameObject.SetActive(true);
        //按顺序填入文本
        _trans.GetChild(0).GetComponentInChildren<TextMeshProUGUI>().text = index.ToString();
        _trans.GetChild(1).GetComponentInChildren<TextMeshProUGUI>().text = knowledge.name;
        _trans.GetChild(2).GetComponentInChildren<TextMeshProUGUI>().text = knowledge.total.ToString();
        // A percent sign is appended to the rate, so 45 is shown as "45%".
        _trans.GetChild(3).GetComponentInChildren<TextMeshProUGUI>().text = knowledge.rate.ToString() + "%";
        //添加该科目对象记录
        if (subKnowledgeObjsDic == null)
        {
            subKnowledgeObjsDic = new Dictionary<int, List<GameObject>>();
        }
        // Rows are filed under subjectID as it is at call time. GetData's callback returns early
        // unless that still equals the requested subject.
        if (!subKnowledgeObjsDic.ContainsKey(subjectID))
        {
            subKnowledgeObjsDic.Add(subjectID, new List<GameObject>());
        }
        subKnowledgeObjsDic[subjectID].Add(_trans.gameObject);
    }

    //=====================================
    public override void RefreshData<T>(params T[] values)
    {
        base.RefreshData(values);

        if(values.Length >= 1)
        {
            // values[0] is converted to int through the TypeDescriptor converter for int.
            int newSubjectID = (int)TypeDescriptor.GetConverter(typeof(int)).ConvertTo(values[0], typeof(int));
            // Selecting the subject already shown leaves its rows visible and does not trigger a
            // reload.
            if (newSubjectID == subjectID) return;//若科目相同

            // The outgoing subject's rows are hidden, not destroyed, so switching back lets
            // GetData reactivate them.
            if (subKnowledgeObjsDic != null && subKnowledgeObjsDic.ContainsKey(subjectID))
            {
                //将原来的知识点实例数据影藏
                SetSubjectObjsState(subjectID, false);
            }
            //刷新科目
            subjectID = newSubjectID;
        }
    }

    public override void ClearData()
    {
        base.ClearData();

        //清空薄弱知识点的数据缓存
        Debug.Log("清空薄弱知识点分析数据");
        knowledgeDataDic?.Clear();

        //销毁已实例的游戏对象
        if(subKnowledgeObjsDic != null)
        {
            // Every row object is destroyed before its list and then the dictionary are cleared.
            // With both caches empty, the next GetData fetches and builds from scratch.
            foreach(var item in subKnowledgeObjsDic)
            {
                for (int i = 0; i < item.Value.Count; i++)
                {
                    Destroy(item.Value[i]);
                }
                item.Value.Clear();
            }
            subKnowledgeObjsDic.Clear();
        }
    }
}
