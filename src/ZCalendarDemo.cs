using System;
using UnityEngine;

/// <summary>
/// Sits beside a ZCalendar and keeps the dates picked on it: the day (single mode) or the first
/// and last day (range mode). Both start as today.
/// </summary>
public class ZCalendarDemo : MonoBehaviour
{
    public DateTime beginTime = DateTime.Today;
    public DateTime endTime = DateTime.Today;
}
