/*
 * Runs one static countdown that SetTime arms with a duration, a pie chart and a callback. Update
 * must be called every frame to subtract elapsed time and redraw the chart. At zero it hides the
 * chart and fires the callback once, and StopTime cancels it early.
 */
using CP.ProChart;
using System;
using UnityEngine;

public class RecordTools
{

    #region 音频录制计时器
    private static float maxTime;
    private static float currentTime;
    private static bool isTime;
    private static PieChart pieChart;
    private static Action action;

    public static void SetTime(float pMaxTime, PieChart pPieChart, Action stopCallBake)
    {
        currentTime = pMaxTime;
        maxTime = pMaxTime;
        pieChart = pPieChart;
        action = stopCallBake;
        pieChart.enabled = true;
        isTime = true;
    }

    public static void Update()
    {
        if (isTime)
        {
            currentTime -= Time.deltaTime;
            Tools.SetPieChart(pieChart, currentTime, maxTime);
            try
            {
                if (currentTime <= 0)
                {
                    // The flag is cleared before the callback runs, so a callback that throws is
                    // logged and never retried.
                    isTime = false;
                    pieChart.enabled = false;
                    action();
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
                isTime = false;
            }
        }
    }

    public static void StopTime()
    {
        if (pieChart != null)
        {
            pieChart.enabled = false;
        }
        isTime = false;
        pieChart = null;
    }
    #endregion

}
