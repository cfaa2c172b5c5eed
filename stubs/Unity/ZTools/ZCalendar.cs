// Stand-in for ZTools' ZCalendar (a date-picker widget): it keeps the day or range picked and raises
// its choice events; the host picks a day with ClickDay, as a click on a day cell would. Not drawn.
using System;
using UnityEngine;
using UnityEngine.Events;

namespace ZTools
{
    public class ZCalendar : MonoBehaviour
    {
        [Serializable] public class ChoiceDayEvent : UnityEvent<DateTime> { }
        [Serializable] public class RangeTimeEvent : UnityEvent<DateTime, DateTime> { }

        /// <summary>Range mode: two clicks pick a begin and an end day.</summary>
        public bool RangeCalendar;
        /// <summary>Raised with the day clicked.</summary>
        public ChoiceDayEvent onChoiceDay = new ChoiceDayEvent();
        /// <summary>Raised in range mode with (begin, end) once the second day is clicked.</summary>
        public RangeTimeEvent onRangeTime = new RangeTimeEvent();

        public DateTime Begin { get; private set; } = DateTime.Today;
        public DateTime End { get; private set; } = DateTime.Today;
        bool waitingForEnd;

        public void ClickDay(DateTime day)
        {
            day = day.Date;
            if (!RangeCalendar || !waitingForEnd)
            {
                Begin = End = day;
                waitingForEnd = RangeCalendar;
                onChoiceDay.Invoke(day);
                return;
            }
            waitingForEnd = false;
            if (day < Begin) { End = Begin; Begin = day; } else End = day;
            onRangeTime.Invoke(Begin, End);
        }
    }
}
