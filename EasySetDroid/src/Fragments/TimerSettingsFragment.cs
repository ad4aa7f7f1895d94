/*
 * Builds the timer screen of a device. When the TimerManager reports no local changes, the
 * device's timer table is first downloaded from the server; otherwise the views are built straight
 * from the stored data. CreateViews counts timers by probing settings parameters, builds a
 * TimerSettingsModel and adds one section per timer. Each section has enable, mode, output and
 * output-mode rows, an optional holidays row and one row per day. Day rows edit time ranges
 * through TimerModel and a time range picker. The holidays row edits dates through
 * TimerHolidayModel and saves after each change.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using DeviceStorage;
using I18NPortable;
using ServerConector;

namespace EasySetDroid.Fragments
{
    public class TimerSettingsFragment : Android.Support.V4.App.Fragment
    {
        public const string EXTRA_ID = "deviceId";

        TimerSettingsModel _vm;
        Device device;
        /// <summary>
        /// Kept in a field so that CreateViews, which can run later from the fetch callback, has
        /// the layout to fill.
        /// </summary>
        LinearLayout container;

        public static TimerSettingsFragment NewInstance(int deviceId)
        {
            var f = new TimerSettingsFragment();
            var args = new Bundle();
            args.PutInt(EXTRA_ID, deviceId);

            f.Arguments = args;

            return f;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.FragmentOptionsSolo, container, false);
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            device = EasySetApp.Current.DeviceManager.GetDevice(Arguments.GetInt(EXTRA_ID, 0));
            container = View.FindViewById<LinearLayout>(Resource.Id.container);

            // With no local changes the table is fetched so the screen matches the server. With
            // changes present, the stored data is shown as it is, so local edits are not
            // overwritten by the download.
            if (!EasySetApp.Current.TimerManager.IsDataChanged(device.ID))
                FetchTimers();
            else
                CreateViews();
        }

        void FetchTimers()
        {
            // Activity and View are captured before the background work starts. The callback
            // compares the fragment's current View with the captured one and builds rows only if
            // the same view is still in place.
            var activity = Activity;
            var view = View;
            var dlg = DialogHelper.CreateProgressDialog(activity, "PleaseWait".Translate());
            dlg.Show();
            // The async lambda resumes after the await on a pool thread, so dialog and view work
            // is posted back with RunOnUiThread.
            System.Threading.ThreadPool.QueueUserWorkItem(async t =>
            {
                // A null result leaves the TimerManager's data as it was, and the views are still
                // built from whatever data exists.
                var timers = await new Rest(EasySetApp.Current.AuthToken).GetTableParameters<TimerJson>("/rest/dev_timer/", device.ID);
                if (timers != null)
                    EasySetApp.Current.TimerManager.UpdateTimers(timers);

                activity.RunOnUiThread(() =>
                {
                    // The progress dialog is dismissed whether the fetch succeeded or not.
                    dlg.Dismiss();
                    if (View == view)
                        CreateViews();
                });
            });
        }

        void CreateViews()
        {
            // Timers the device has settings for: stt1-*, stt2-*, ...
            int timersCount = 0;
            // The format uses the index twice, so timer 1 is probed as stt1-t1en. Counting stops
            // at the first missing parameter: with stt1-t1en and stt2-t2en present and stt3-t3en
            // absent, timersCount is 2. Timers must therefore be numbered contiguously from 1.
            while (EasySetApp.Current.SettingsManager.GetParameter(string.Format("stt{0}-t{0}en", timersCount + 1), device.ID) != null)
            {
                timersCount++;
            }
            _vm = new TimerSettingsModel(EasySetApp.Current.SettingsManager, device.ID, timersCount);

            // Timers are numbered from 1, matching the probed parameter names.
            for (int timer = 1; timer <= timersCount; timer++)
            {
                container.AddView(CreateTimerSection(timer));
            }
        }

        SectionView CreateTimerSection(int timer)
        {
            var sectionView = new SectionView(Activity, "Timer".Translate(timer));

            // Each callback captures the timer argument of this call, so every section edits only
            // its own timer in the shared model.
            var enabledView = new CheckboxView(Activity, "Enabled".Translate(), _vm.GetTimerEnabled(timer), true);
            sectionView.AddView(enabledView);
            enabledView.CheckedChanged += (bool enabled) =>
            {
                _vm.SetTimerEnabled(timer, enabled);
            };

            SubValueView modeView;
            sectionView.AddView(modeView = new SubValueView(Activity, "TimerMode".Translate(), _vm.GetTimerModeDescr(timer), true));
            modeView.Click += (sender, e) =>
            {
                DialogHelper.SingleChoiceDialog(Activity, "TimerMode".Translate(), _vm.ModeOptions, _vm.GetTimerMode(timer),
                                                (int idx) =>
                                                {
                                                    _vm.SetTimerMode(timer, idx);
                                                    modeView.Value = _vm.GetTimerModeDescr(timer);
                                                });
            };

            SubValueView outputView;
            sectionView.AddView(outputView = new SubValueView(Activity, "DriveOutput".Translate(), _vm.GetTimerOutputDescr(timer), true));
            outputView.Click += (sender, e) =>
            {
                DialogHelper.SingleChoiceDialog(Activity, "DriveOutput".Translate(), _vm.OutputOptions, _vm.GetTimerOutput(timer),
                                                (int idx) =>
                                                {
                                                    _vm.SetTimerOutput(timer, idx);
                                                    outputView.Value = _vm.GetTimerOutputDescr(timer);
                                                });
            };

            SubValueView outputModeView;
            sectionView.AddView(outputModeView = new SubValueView(Activity, "TimerOutputMode".Translate(), _vm.GetTimerOutputModeDescr(timer), true));
            outputModeView.Click += (sender, e) =>
            {
                DialogHelper.SingleChoiceDialog(Activity, "TimerOutputMode".Translate(), _vm.OutputModeOptions, _vm.GetTimerOutputMode(timer),
                                                (int idx) =>
                                                {
                                                    _vm.SetTimerOutputMode(timer, idx);
                                                    outputModeView.Value = _vm.GetTimerOutputModeDescr(timer);
                                                });
            };

            // The holidays row needs both the device flag and a non-null holidays value from the
            // model.
            if (device.HasHolidays && _vm.GetHolidays(timer) != null)
            {
                AddHolidaysView(sectionView, timer);
            }

            // One row per entry of ParamsConstants.DaysOptions; the array index is passed on as
            // the day number.
            for (int day = 0; day < ParamsConstants.DaysOptions.Length; day++)
            {
                AddDayView(sectionView, timer, day);
            }

            return sectionView;
        }

        void AddHolidaysView(SectionView sectionView, int timer)
        {
            var holidays = new TimerHolidayModel(EasySetApp.Current.SettingsManager, device.ID, timer);
            SubValueView holidaysView;
            sectionView.AddView(holidaysView = new SubValueView(Activity, "Holidays".Translate(), GetHolidaysStr(holidays), true));
            holidaysView.Click += (sender, e) =>
            {
                // Index 0 is the add entry, so choice i above 0 maps to holiday i - 1.
                var choices = new List<string> { "AddHoliday".Translate() };
                choices.AddRange(holidays.HolidaysStr);
                // A preselected index of -1 leaves no entry marked.
                DialogHelper.SingleChoiceDialog(Activity, "Holidays".Translate(), choices, -1, (int idx) =>
                {
                    if (idx > 0)
                    {
                        DialogHelper.CancelableDialog(Activity, "Delete".Translate(), choices[idx], () =>
                        {
                            // After confirmation the shifted index is removed, the change is
                            // saved, and the row text is rebuilt.
                            holidays.RemoveDate(idx - 1);
                            holidays.SaveData();
                            holidaysView.Value = GetHolidaysStr(holidays);
                        });
                        return;
                    }
                    // Fullness is checked before the date dialog opens, so no text is asked for
                    // when no date can be added.
                    if (holidays.IsFull)
                    {
                        Toast.MakeText(Activity, "HolidaysFull".Translate(), ToastLength.Short).Show();
                        return;
                    }
                    DialogHelper.TextEntryDialog(Activity, "AddHoliday".Translate(), "", "dd.MM", (string val) =>
                    {
                        DateTime date;
                        // The typed day and month get a year appended and are parsed day-first.
                        // For example, 29.02 becomes 29.02.2000 and parses because 2000 has a 29
                        // February, and 5.3 matches d.M.yyyy. Anything else shows the invalid-date
                        // toast.
                        if (!DateTime.TryParseExact(val + ".2000", new[] { "d.M.yyyy", "dd.MM.yyyy" }, new CultureInfo("fr-FR"), DateTimeStyles.None, out date)) // in a leap year, as TimerHolidayModel reads the stored ones
                        {
                            Toast.MakeText(Activity, "HolidayNotValid".Translate(), ToastLength.Short).Show();
                            return;
                        }
                        // If AddDate returns false, nothing is saved and the row keeps its text.
                        if (holidays.AddDate(date))
                        {
                            holidays.SaveData();
                            holidaysView.Value = GetHolidaysStr(holidays);
                        }
                    }, 5);
                });
            };
        }

        void AddDayView(SectionView sectionView, int timer, int day)
        {
            // Each day row has its own TimerModel for this timer and day, built on the shared
            // TimerManager.
            var model = new TimerModel(EasySetApp.Current.TimerManager, device.ID, timer, day, ParamsConstants.DaysOptions[day]);
            SubValueView dayView;
            // The last day's row is created with the trailing flag false.
            sectionView.AddView(dayView = new SubValueView(Activity, model.Title, GetDayTimersStr(model), day < ParamsConstants.DaysOptions.Length - 1));
            dayView.Click += (sender, e) =>
            {
                var activeTimers = model.ActiveTimers;
                // Choices are the summaries of the active time ranges followed by an add entry, so
                // an index equal to activeTimers.Count means add.
                var choices = activeTimers.Select(x => model.GetTimerSummary(x)).ToList();
                choices.Add("AddTimeRange".Translate());
                DialogHelper.SingleChoiceDialog(Activity, model.Title, choices, -1, (int idx) =>
                {
                    if (idx == activeTimers.Count)
                    {
                        PickTimeRange(model, null, dayView);
                        return;
                    }
                    var picked = activeTimers[idx];
                    // In the second list, 0 is Edit and any other index deletes the picked range.
                    DialogHelper.SingleChoiceDialog(Activity, choices[idx], new[] { "Edit".Translate(), "Delete".Translate() }, -1, (int action) =>
                    {
                        if (action == 0)
                        {
                            PickTimeRange(model, picked, dayView);
                            return;
                        }
                        model.ClearTimer(picked);
                        dayView.Value = GetDayTimersStr(model);
                    });
                });
            };
        }

        // Sets the time range of a timer of the day, or of a new one when timer is null
        void PickTimeRange(TimerModel model, DeviceStorage.Timer timer, SubValueView dayView)
        {
            // A new range starts with both ends at today's midnight. An existing range parses its
            // stored from and to strings with DateTime.Parse.
            var start = timer == null ? DateTime.Today : DateTime.Parse(timer.TimerFrom);
            var end = timer == null ? DateTime.Today : DateTime.Parse(timer.TimerTo);
            ITimeRangeDialog dialog = TimeRangePickerDialog.NewInstance(start.Ticks, end.Ticks);
            dialog.TimeRangeSet += (sender, e) =>
            {
                // Only the time of day is compared, and the start must be strictly earlier. For
                // example, 22:00 to 06:00 and 08:00 to 08:00 are both rejected.
                if (e.StartTime.TimeOfDay >= e.EndTime.TimeOfDay)
                {
                    Toast.MakeText(Activity, "TimeRangeNotValid".Translate(), ToastLength.Short).Show();
                    return;
                }
                // A new range is checked on its own, while an edit calls the overload that also
                // takes the timer being changed.
                var free = timer == null ? model.ValidateTimerNotIntersected(e.StartTime, e.EndTime)
                                         : model.ValidateTimerNotIntersected(timer, e.StartTime, e.EndTime);
                if (!free)
                {
                    Toast.MakeText(Activity, "TimeRangesOverlap".Translate(), ToastLength.Short).Show();
                    return;
                }
                if (timer == null)
                {
                    // AddTimer returns nothing, so success is detected by a change in
                    // ActiveTimers.Count. An unchanged count is reported as the day being full,
                    // and the row is not refreshed.
                    var count = model.ActiveTimers.Count;
                    model.AddTimer(e.StartTime, e.EndTime);
                    if (model.ActiveTimers.Count == count)
                    {
                        Toast.MakeText(Activity, "TimeRangesFull".Translate(), ToastLength.Short).Show();
                        return;
                    }
                }
                else
                {
                    model.SetTimerValue(timer, e.StartTime, e.EndTime);
                }
                // Reached only when the range was added or changed, so the row text is rebuilt
                // from the model.
                dayView.Value = GetDayTimersStr(model);
            };
            ((Android.Support.V4.App.DialogFragment)dialog).Show(Activity.SupportFragmentManager, "dialog");
        }

        static string GetDayTimersStr(TimerModel model)
        {
            // With no active ranges the row reads NotSet; otherwise it shows the range summaries
            // joined by commas.
            var activeTimers = model.ActiveTimers;
            if (activeTimers.Count == 0)
                return "NotSet".Translate();
            return string.Join(", ", activeTimers.Select(x => model.GetTimerSummary(x)));
        }

        static string GetHolidaysStr(TimerHolidayModel holidays)
        {
            // Uses the same rule as the day rows: NotSet when there are no holidays, otherwise the
            // dates joined by commas.
            if (holidays.Holidays.Count == 0)
                return "NotSet".Translate();
            return string.Join(", ", holidays.HolidaysStr);
        }
    }
}
