/*
 * Switches a score panel between a one-day view and an all-days view and keeps the two child views
 * on the current subject. When a date is picked in the all-days view, it is passed back through
 * TimeString. That stores the date both as long-date text and as a timestamp, then returns to the
 * one-day view for that date. Until a date is picked, the one-day view gets timestamp -1 and
 * today's text.
 */
using UnityEngine;
using System;
using System.ComponentModel;
using TMPro;

public class LearnRecord_ScoreStatistics : MyBase
{
    public ScoreStatistics_All scoreStatistics_All;
    public ScoreStatistics_OneDay scoreStatistics_OneDay;
    public GameObject moreBtnObj, backBtnObj;
    public TextMeshProUGUI datetimeText;

    string timeString = DateTime.Today.ToString("D");
    int timestamp = -1;
    int subjectID;

    string TimeString
    {
        set
        {
            // Parses the incoming text twice: once to format it with the "D" long-date pattern,
            // and once to convert it with Tools.ConvertDateTimeInt.
            timeString = DateTime.Parse(value).ToString("D");
            datetimeText.text = timeString;
            timestamp = Tools.ConvertDateTimeInt(DateTime.Parse(value));
            OnBackBtnEvent();
        }
    }

    protected override void GetData()
    {
        base.GetData();

        hasDataEvent?.Invoke();

        // The date callback is handed to the all-days view again on every Show.
        scoreStatistics_All.SetEvent(delegate (String _time)
        {
            TimeString = _time;
        });
        OnBackBtnEvent();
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

            // Both child views are cleared before they get the new subject.
            ClearData();

            scoreStatistics_OneDay.RefreshData(newSubjectID);
            scoreStatistics_All.RefreshData(newSubjectID);
            subjectID = newSubjectID;
        }
    }

    public override void ClearData()
    {
        base.ClearData();

        Debug.Log("清空得分统计数据");
        scoreStatistics_OneDay.ClearData();
        scoreStatistics_All.ClearData();

        // Fetching is re-armed here even when base.ClearData returned early because IsLoopGetData
        // is set.
        IsGetData = true;
    }

    public void OnMoreBtnEvent()
    {
        scoreStatistics_OneDay.Close();
        scoreStatistics_All.Show();
        backBtnObj.SetActive(true);
        moreBtnObj.SetActive(false);
        datetimeText.gameObject.SetActive(false);
    }

    public void OnBackBtnEvent()
    {
        scoreStatistics_All.Close();
        scoreStatistics_OneDay.Show(timestamp, timeString);
        backBtnObj.SetActive(false);
        moreBtnObj.SetActive(true);
        datetimeText.gameObject.SetActive(true);
    }
}
