using System;
using UnityEngine;
using ZTools;

/// <summary>
/// Sits beside a ZCalendar and keeps the dates picked on it: the day (single mode) or the first
/// and last day (range mode). Both start as today.
/// </summary>
public class ZCalendarDemo : MonoBehaviour
{
    public DateTime beginTime = DateTime.Today;
    public DateTime endTime = DateTime.Today;

    void Awake()
    {
        ZCalendar calendar = GetComponent<ZCalendar>();
        // A day clicked is the whole choice in single mode, and the start of a new range in range mode.
        calendar.onChoiceDay.AddListener(day => beginTime = endTime = day);
        calendar.onRangeTime.AddListener((begin, end) =>
        {
            beginTime = begin;
            endTime = end;
        });
    }
}
