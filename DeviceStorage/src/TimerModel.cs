/*
 * Holds the timer slots for one device, timer number and day, loaded once in the constructor from
 * TimerManager into a private list. ActiveTimers is a view of the slots that have both a start and
 * an end string, sorted by start time and rebuilt on every read. Index-based methods therefore
 * mean positions in that sorted view, not in the full list. The validation methods test a proposed
 * range against the active slots by time of day only. Setters and clears write the slot strings,
 * set Changed and hand the slot to the manager.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System;
using I18NPortable;

namespace DeviceStorage
{
    public class TimerModel
    {
        readonly TimerManager manager;

        public string Title { set; get; }

        private IList<Timer> Timers { set; get; }

        /// <summary>
        /// Each read builds a new list. Callers holding an index must read it again after any
        /// change, because clearing or editing a slot can move it or remove it from the view.
        /// </summary>
        public IList<Timer> ActiveTimers
        {
            get
            {
                return Timers.Where(x => !string.IsNullOrEmpty(x.TimerFrom) && !string.IsNullOrEmpty(x.TimerTo))
                                                .OrderBy(y => DateTime.Parse(y.TimerFrom)).ToList();
            }
        }

        /// <summary>
        /// Two ranges overlap when each starts before the other ends, compared by time of day only.
        /// Touching ranges such as 08:00-10:00 and 10:00-12:00 do not count. The slot at idx is
        /// skipped so it is not tested against its own old value.
        /// </summary>
        public bool ValidateTimerNotIntersected(int idx, DateTime fromVal, DateTime toVal)
        {
            var timer = ActiveTimers[idx];

            foreach (var t in ActiveTimers)
            {
                if (t == timer) continue;

                var tFrom = DateTime.Parse(t.TimerFrom).TimeOfDay;
                var tTo = DateTime.Parse(t.TimerTo).TimeOfDay;
                if (fromVal.TimeOfDay < tTo && tFrom < toVal.TimeOfDay)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Skips the slot equal to timer. If that slot is not active, checkTimer is null and every
        /// active slot is checked.
        /// </summary>
        public bool ValidateTimerNotIntersected(Timer timer, DateTime fromVal, DateTime toVal)
        {
            var checkTimer = ActiveTimers.FirstOrDefault(x => x.Equals(timer));

            foreach (var t in ActiveTimers)
            {
                if (t == checkTimer) continue;

                var tFrom = DateTime.Parse(t.TimerFrom).TimeOfDay;
                var tTo = DateTime.Parse(t.TimerTo).TimeOfDay;
                if (fromVal.TimeOfDay < tTo && tFrom < toVal.TimeOfDay)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Checks against all active slots, with none excluded.
        /// </summary>
        public bool ValidateTimerNotIntersected(DateTime fromVal, DateTime toVal)
        {
            foreach (var t in ActiveTimers)
            {
                var tFrom = DateTime.Parse(t.TimerFrom).TimeOfDay;
                var tTo = DateTime.Parse(t.TimerTo).TimeOfDay;
                if (fromVal.TimeOfDay < tTo && tFrom < toVal.TimeOfDay)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the first overlapping slot in start-time order, or null when none overlaps.
        /// </summary>
        public Timer GetIntersectedTimer(DateTime from, DateTime to)
        {
            Timer intersected = null;
            foreach (var t in ActiveTimers)
            {
                var tFrom = DateTime.Parse(t.TimerFrom).TimeOfDay;
                var tTo = DateTime.Parse(t.TimerTo).TimeOfDay;
                if (from.TimeOfDay < tTo && tFrom < to.TimeOfDay)
                {
                    intersected = t;
                    break;
                }
            }
            return intersected;
        }

        /// <summary>
        /// Lists each overlapping slot other than the one with the given Id as a "start  - end"
        /// pair, for example "08:00:00  - 09:00:00, 12:00:00  - 13:00:00". The trailing separator
        /// is trimmed, and the result is empty when nothing overlaps.
        /// </summary>
        public string GetIntersecetedTimerStr(DateTime from, DateTime to, int id)
        {
            StringBuilder sb = new StringBuilder();

            foreach (var t in ActiveTimers)
            {
                if (!id.Equals(t.Id))
                {
                    var tFrom = DateTime.Parse(t.TimerFrom).TimeOfDay;
                    var tTo = DateTime.Parse(t.TimerTo).TimeOfDay;

                    if (from.TimeOfDay < tTo && tFrom < to.TimeOfDay)
                        sb.Append(string.Format("{0}  - {1}, ", tFrom, tTo));
                }
            }

            return sb.ToString().TrimEnd(',', ' ');
        }

        public TimerModel(TimerManager manager, int deviceId, int timerNo, int timerDay, string dayName)
        {
            this.manager = manager;

            Title = dayName;
            Timers = manager.GetTimersByDayId(deviceId, timerNo, timerDay).ToList();

        }

        /// <summary>
        /// Emptying both strings drops the slot from ActiveTimers and makes it the kind of slot
        /// AddTimer can reuse.
        /// </summary>
        public void ClearTimer(int idx)
        {
            var timer = ActiveTimers[idx];
            timer.TimerFrom = null;
            timer.TimerTo = null;
            UpdateTimer(timer);
        }

        public void ClearTimerById(int id)
        {
            var timer = ActiveTimers.FirstOrDefault(x => x.Id.Equals(id));

            if (timer == null)
                return;

            timer.TimerFrom = null;
            timer.TimerTo = null;
            UpdateTimer(timer);
        }

        public void ClearTimer(Timer timer)
        {
            timer.TimerFrom = null;
            timer.TimerTo = null;
            UpdateTimer(timer);
        }

        /// <summary>
        /// Marks the slot changed before handing it to the manager.
        /// </summary>
        private void UpdateTimer(Timer timer)
        {
            timer.Changed = true;
            manager.Update(timer);
        }

        private Timer GetTimer(int position)
        {
            return null;
        }

        /// <summary>
        /// Times are stored as HH:mm:ss strings; DateTime.Parse elsewhere reads them back as that
        /// time on today's date.
        /// </summary>
        public static Timer CreateTimer(DateTime fromVal, DateTime toVal, int id)
        {
            return new Timer()
            {
                Id = id,
                TimerFrom = fromVal.ToString("HH:mm:ss"),
                TimerTo = toVal.ToString("HH:mm:ss"),
            };
        }

        public string GetTimerSummary(Timer timer)
        {
            var timeFrom = DateTime.Parse(timer.TimerFrom).ToString("HH:mm");
            var timeTo = DateTime.Parse(timer.TimerTo).ToString("HH:mm");
            return timeFrom + " - " + timeTo;
        }

        public DateTime GetTimerFromValue(int idx)
        {
            return DateTime.Parse(ActiveTimers[idx].TimerFrom);
        }
        public DateTime GetTimerToValue(int idx)
        {
            return DateTime.Parse(ActiveTimers[idx].TimerTo);
        }

        /// <summary>
        /// Gives 24 whole-hour entries, "0:00" through "23:00", with no leading zero.
        /// </summary>
        public static string[] TimerOptions
        {
            get
            {
                var hours = new List<string>();
                for (int i = 0; i < 24; i++)
                {
                    hours.Add(i.ToString() + ":00");
                }
                return hours.ToArray();
            }
        }

        public void SetTimerValue(Timer timer, DateTime fromVal, DateTime toVal)
        {
            timer.TimerFrom = fromVal.ToString("HH:mm:ss");
            timer.TimerTo = toVal.ToString("HH:mm:ss");

            UpdateTimer(timer);
        }

        public void SetTimerValue(int idx, DateTime fromVal, DateTime toVal)
        {
            var timer = ActiveTimers[idx];
            SetTimerValue(timer, fromVal, toVal);
        }

        /// <summary>
        /// Fills the first slot in the full list whose start string is empty. If every slot already
        /// has one, nothing is stored and the call returns quietly. Overlap is not checked here;
        /// the Validate methods do that separately.
        /// </summary>
        public void AddTimer(DateTime fromVal, DateTime toVal)
        {
            var timer = Timers.FirstOrDefault(x => string.IsNullOrEmpty(x.TimerFrom));

            if (timer != null)
            {
                SetTimerValue(timer, fromVal, toVal);
            }
        }
    }
}
