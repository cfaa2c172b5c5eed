/*
 * Draws a bar chart of per-date topic counts for one subject, fetching each subject's data once
 * and caching it by subject ID. RefreshData sets the subject and empties the chart. Show then runs
 * GetData, which fetches on a cache miss or redraws from the cache. The chart itself is not
 * cached: it is rebuilt from the stored reply every time. ClearData empties the cache, so later
 * Shows request again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using BeldeMex;
using XCharts.Runtime;

public class LearnRecord_TopicCount : MyBase
{
    private Dictionary<int, ListData<TopicCountData>> topicCountDataDic;

    public BarChart chart;

    int subjectID = -1;

    protected override void GetData()
    {
        base.GetData();

        if (topicCountDataDic == null || !topicCountDataDic.ContainsKey(subjectID))
        {
            // Kept so a late reply for a subject that is no longer selected can be recognised.
            int requested = subjectID;
            StartCoroutine(WebTools.GetTopicCount(subjectID, delegate (bool result, ListData<TopicCountData> info)
            {
                if (result)
                {
                    if (topicCountDataDic == null)
                    {
                        topicCountDataDic = new Dictionary<int, ListData<TopicCountData>>();
                    }
                    // A reply for a subject no longer shown, or one already stored, is dropped.
                    if (requested != subjectID || topicCountDataDic.ContainsKey(requested)) return;

                    // Empty replies are not cached, so the subject is requested again on its next
                    // Show.
                    if (info == null || info.data == null || info.data.Count <= 0)
                    {
                        noDataEvent?.Invoke();
                        return;
                    }

                    hasDataEvent?.Invoke();
                    topicCountDataDic.Add(subjectID, info);
                    SetData(info);
                }
                else
                {
                    Debug.Log("<color=red>获取做题统计失败</color>");
                }
            }));
        }
        else
        {
            hasDataEvent?.Invoke();
            SetData(topicCountDataDic[subjectID]);
        }
    }

    /// <summary>
    /// Empties the chart first, so each call draws only this reply's entries.
    /// </summary>
    void SetData(ListData<TopicCountData> info)
    {
        chart.ClearData();

        if (info != null && info.data != null && info.data.Count > 0)
        {
            // With four entries or fewer the bar width is fixed at 0.2; with five or more it is
            // set to 0.
            if (info.data.Count <= 4)
            {
                chart.series[0].barWidth = 0.2f;
            }
            else
            {
                chart.series[0].barWidth = 0;
            }

            // Sorts the cached list itself by comparing the date strings, so the stored reply
            // stays in this order.
            info.data.Sort(delegate (TopicCountData _data1, TopicCountData _data2)
            {
                return _data1.date.CompareTo(_data2.date);
            });
            foreach (TopicCountData data in info.data)
            {
                // Each entry adds one x-axis label, its total to series 0 and its rate to series
                // 1.
                chart.AddXAxisData(data.date);
                chart.AddData(0, data.total);
                chart.AddData(1, data.rate);
            }
        }
    }

    public override void RefreshData<T>(params T[] values)
    {
        base.RefreshData(values);

        if (values.Length >= 1)
        {
            int newSubjectID = (int)TypeDescriptor.GetConverter(typeof(int)).ConvertTo(values[0], typeof(int));
            if (newSubjectID == subjectID)
            {
                return;
            }

            // The chart is emptied straight away, so the old subject's bars do not stay visible
            // while the new one loads.
            chart.ClearData();

            subjectID = newSubjectID;
        }
    }

    public override void ClearData()
    {
        base.ClearData();

        Debug.Log("清空薄弱知识点分析数据");
        // The chart is left as drawn; only the cache is emptied.
        topicCountDataDic?.Clear();
    }
}
