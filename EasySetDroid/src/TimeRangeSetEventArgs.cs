/*
 * Carries the start and end times chosen in a time range dialog.
 */
using System;

namespace EasySetDroid
{
    public class TimeRangeSetEventArgs : EventArgs
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
    }
}
