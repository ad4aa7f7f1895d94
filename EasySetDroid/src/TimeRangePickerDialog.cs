/*
 * Dialog fragment that picks a daily time range. The start and end are passed as DateTime ticks in
 * the argument bundle, so they survive the fragment being recreated. Two TimePickers are stacked
 * in a scroll view. OK raises TimeRangeSet with each original date carrying the picked hour and
 * minute, and Cancel does nothing.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using I18NPortable;
using DialogFragment = Android.Support.V4.App.DialogFragment;

namespace EasySetDroid
{
    /// <summary>
    /// Picks a daily time range: the time of day access starts and the time it ends.
    /// </summary>
    public class TimeRangePickerDialog : DialogFragment, ITimeRangeDialog
    {
        const string EXTRA_START = "startTicks";
        const string EXTRA_END = "endTicks";

        public event EventHandler<TimeRangeSetEventArgs> TimeRangeSet;

        public static TimeRangePickerDialog NewInstance(long startTicks, long endTicks)
        {
            var args = new Bundle();
            args.PutLong(EXTRA_START, startTicks);
            args.PutLong(EXTRA_END, endTicks);
            return new TimeRangePickerDialog { Arguments = args };
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // Tick 0 gives midnight of year 1.
            var start = new DateTime(Arguments.GetLong(EXTRA_START));
            var end = new DateTime(Arguments.GetLong(EXTRA_END));
            var startPicker = new TimePicker(Activity) { Hour = start.Hour, Minute = start.Minute };
            var endPicker = new TimePicker(Activity) { Hour = end.Hour, Minute = end.Minute };

            return new Android.Support.V7.App.AlertDialog.Builder(Activity, Resource.Style.AlertControl)
                .SetTitle("AccessTime".Translate())
                .SetView(RangeView(Activity, startPicker, endPicker))
                .SetPositiveButton("OK".Translate(), (s, e) =>
                {
                    TimeRangeSet?.Invoke(this, new TimeRangeSetEventArgs
                    {
                        StartTime = start.Date.AddHours(startPicker.Hour).AddMinutes(startPicker.Minute),
                        EndTime = end.Date.AddHours(endPicker.Hour).AddMinutes(endPicker.Minute)
                    });
                })
                .SetNegativeButton("Cancel".Translate(), (s, e) => { })
                .Create();
        }

        // The start picker under "From" and the end picker under "To", scrolled together.
        internal static View RangeView(Context context, View startPicker, View endPicker)
        {
            // Padding is 15dp at the sides. The scroll view keeps both pickers reachable when they
            // are taller than the dialog.
            var layout = new LinearLayout(context) { Orientation = Orientation.Vertical };
            int marg = context.GetDpUnit(15);
            layout.SetPadding(marg, 0, marg, 0);
            layout.AddView(new TextView(context) { Text = "From".Translate() });
            layout.AddView(startPicker);
            layout.AddView(new TextView(context) { Text = "To".Translate() });
            layout.AddView(endPicker);
            var scroll = new ScrollView(context);
            scroll.AddView(layout);
            return scroll;
        }
    }
}
