/*
 * Holds two calendars, one for a single day and one for a date range, and two toggles that swap
 * which calendar is visible. IsOneDay reports which mode the day toggle selects and hands back the
 * dates chosen in that calendar.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using ZTools;

public class MyCalendar : MyBase
{
    public ZCalendar zCalendar_day, zCalendar_days;
    public Toggle dayToggle, daysToggle;

    /// <summary>
    /// Existing listeners are removed before adding, so each toggle has exactly one handler.
    /// </summary>
    void Start()
    {
        dayToggle.onValueChanged.RemoveAllListeners();
        daysToggle.onValueChanged.RemoveAllListeners();
        daysToggle.onValueChanged.AddListener(DaysToggleEvent);
        dayToggle.onValueChanged.AddListener(DayToggleEvent);
    }

    /// <summary>
    /// Replaces the base Show, so GetData is never called; it only hides the no-data overlay and
    /// activates the panel.
    /// </summary>
    public override void Show()
    {
        UnityUISingleton<MyInfo>.Instance.CloseNoData();
        gameObject.SetActive(true);
    }

    /// <summary>
    /// The bool is ignored, so both the on and the off event of this toggle show the range
    /// calendar.
    /// </summary>
    void DaysToggleEvent(bool value)
    {
        zCalendar_days.gameObject.SetActive(true);
        zCalendar_day.gameObject.SetActive(false);
    }

    void DayToggleEvent(bool value)
    {
        zCalendar_days.gameObject.SetActive(false);
        zCalendar_day.gameObject.SetActive(true);
    }

    public bool IsOneDay(out DateTime beginDate, out DateTime endDate)
    {
        beginDate = DateTime.Today;
        endDate = DateTime.Today;

        // In single-day mode only beginDate is read from the calendar; endDate stays today.
        if (dayToggle.isOn)
        {
            beginDate = zCalendar_day.GetComponent<ZCalendarDemo>().beginTime;
        }
        else
        {
            beginDate = zCalendar_days.GetComponent<ZCalendarDemo>().beginTime;
            endDate = zCalendar_days.GetComponent<ZCalendarDemo>().endTime;
        }

        return dayToggle.isOn;
    }
}
