/*
 * Dialog fragment with a start and an end date picker, seeded from tick values in its arguments.
 * OK raises TimeRangeSet with both picked dates; Cancel closes without an event.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using I18NPortable;
using DialogFragment = Android.Support.V4.App.DialogFragment;

namespace EasySetDroid
{
    /// <summary>
    /// Picks a date range: the day access starts and the day it ends.
    /// </summary>
    public class DateRangePickerDialog : DialogFragment, ITimeRangeDialog
    {
        const string EXTRA_START = "startTicks";
        const string EXTRA_END = "endTicks";

        public event EventHandler<TimeRangeSetEventArgs> TimeRangeSet;

        /// <summary>
        /// Dates travel as DateTime ticks in longs, so the fragment's argument Bundle can hold
        /// them.
        /// </summary>
        public static DateRangePickerDialog NewInstance(long startTicks, long endTicks)
        {
            var args = new Bundle();
            args.PutLong(EXTRA_START, startTicks);
            args.PutLong(EXTRA_END, endTicks);
            return new DateRangePickerDialog { Arguments = args };
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var startPicker = CreatePicker(Arguments.GetLong(EXTRA_START));
            var endPicker = CreatePicker(Arguments.GetLong(EXTRA_END));

            return new Android.Support.V7.App.AlertDialog.Builder(Activity, Resource.Style.AlertControl)
                .SetTitle("AccessDate".Translate())
                .SetView(TimeRangePickerDialog.RangeView(Activity, startPicker, endPicker))
                .SetPositiveButton("OK".Translate(), (s, e) =>
                {
                    // The listener gets the dates as the pickers show them when OK is pressed.
                    TimeRangeSet?.Invoke(this, new TimeRangeSetEventArgs { StartTime = startPicker.DateTime, EndTime = endPicker.DateTime });
                })
                .SetNegativeButton("Cancel".Translate(), (s, e) => { })
                .Create();
        }

        // A range never set comes as DateTime.MinValue: the picker then starts at today.
        DatePicker CreatePicker(long ticks)
        {
            var date = ticks > 0 ? new DateTime(ticks) : DateTime.Today;
            var picker = new DatePicker(Activity);
            // Android months count from zero: a date in March, month 3, is set as 2.
            picker.UpdateDate(date.Year, date.Month - 1, date.Day);
            return picker;
        }
    }
}
