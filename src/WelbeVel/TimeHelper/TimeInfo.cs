/*
 * TimeInfo holds a duration as four inspector fields and turns them into a TimeSpan;
 * DisplayTimeAttribute only records which of those four parts to show.
 */
using System;
using UnityEngine;

namespace WelbeVel.TimeHelper
{
    /// <summary>
    /// A duration set in the inspector.
    /// </summary>
    [Serializable]
    public class TimeInfo
    {
        public int Days;
        public int Hours;
        public int Minutes;
        public int Seconds;

        public TimeSpan GetTimeSpan()
        {
            // The parts are added together, not range-checked: Hours 30 gives one day and six
            // hours, and a negative part subtracts.
            return new TimeSpan(Days, Hours, Minutes, Seconds);
        }
    }

    /// <summary>
    /// Which parts of a TimeInfo the inspector shows.
    /// </summary>
    public class DisplayTimeAttribute : PropertyAttribute
    {
        public readonly bool ShowDays;
        public readonly bool ShowHours;
        public readonly bool ShowMinutes;
        public readonly bool ShowSeconds;

        public DisplayTimeAttribute(bool showDays, bool showHours, bool showMinutes, bool showSeconds)
        {
            ShowDays = showDays;
            ShowHours = showHours;
            ShowMinutes = showMinutes;
            ShowSeconds = showSeconds;
        }
    }
}
