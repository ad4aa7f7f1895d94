/*
 * Builds the logging settings screen for one device. NewInstance stores the device id in the
 * fragment arguments, and OnActivityCreated reads it back to create a LogViewModel and add the
 * rows. Each dialog or checkbox handler writes the new value into the view model. Where a row
 * shows a value, the handler then refreshes it from the view model's string property. Rows for
 * optional settings are added only when their configuration object is non-null.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using DeviceStorage;
using I18NPortable;

namespace EasySetDroid.Fragments
{
    public class LogFragment : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Bundle key for the device id. NewInstance writes it and OnActivityCreated reads it back.
        /// </summary>
        public const string EXTRA_ID = "deviceId";

        /// <summary>
        /// Created in OnActivityCreated. Every click and check handler reads or writes it.
        /// </summary>
        LogViewModel _vm;

        /// <summary>
        /// Kept as a field so the dialog callback can update the row text after a choice is made.
        /// </summary>
        SubValueView logModeView;
        /// <summary>
        /// Stays null when AutoLogRetrievalCfg is null, because the row is then never created.
        /// </summary>
        SubValueView retrievalView;

        public static LogFragment NewInstance(int deviceId)
        {
            var f = new LogFragment();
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

            // A missing id falls back to 0.
            _vm = new LogViewModel(EasySetApp.Current.SettingsManager, Arguments.GetInt(EXTRA_ID, 0));
            var container = View.FindViewById<LinearLayout>(Resource.Id.container);

            var sectionView = new SectionView(Activity, "Settings".Translate());
            sectionView.AddView(logModeView = new SubValueView(Activity, "LogMode".Translate(), _vm.LogModeStr, true));
            logModeView.Click += (sender, e) =>
            {
                DialogHelper.SingleChoiceDialog(Activity, "LogMode".Translate(), _vm.LogModeOptions, _vm.LogMode,
                                                (int idx) =>
                                                {
                                                    _vm.LogMode = idx;
                                                    // The row text is re-read from the view model rather
                                                    // than built from idx, so the row shows the view
                                                    // model's own rendering of the stored mode.
                                                    logModeView.Value = _vm.LogModeStr;
                                                });
            };

            // The last argument is true exactly when the retrieval row will follow. This matches
            // the other rows, where the last row of a section passes false.
            var autoClearView = new CheckboxView(Activity, "AutoLogClear".Translate(), _vm.AutoLogClear, _vm.AutoLogRetrievalCfg != null);
            sectionView.AddView(autoClearView);
            autoClearView.CheckedChanged += (bool enabled) =>
            {
                _vm.AutoLogClear = enabled;
            };

            if (_vm.AutoLogRetrievalCfg != null)
            {
                sectionView.AddView(retrievalView = new SubValueView(Activity, "AutoLogRetrieval".Translate(), _vm.AutomaticLogRetrievalStr, false));
                retrievalView.Click += (sender, e) =>
                {
                    // Allowed range is 0 to 24, with the current value preselected.
                    DialogHelper.NumberPickerDialog(Activity, "AutoLogRetrieval".Translate(), 0, 24, _vm.AutomaticLogRetrieval, (int val) =>
                    {
                        _vm.AutomaticLogRetrieval = val;
                        retrievalView.Value = _vm.AutomaticLogRetrievalStr;
                    });
                };
            }
            container.AddView(sectionView);

            //Events written to the log
            sectionView = new SectionView(Activity, "LoggedEvents".Translate());
            // Holds the last event row actually added. When AddEventView returns null, `??
            // lastView` keeps the previous row. For example, if only InputLogCfg and SystemLogCfg
            // are non-null, lastView ends as the System row.
            CheckboxView lastView = null;
            lastView = AddEventView(sectionView, "InputEvents", _vm.InputLogCfg, _vm.InputLog, (bool val) => _vm.InputLog = val) ?? lastView;
            lastView = AddEventView(sectionView, "OutputEvents", _vm.OutputsLogCfg, _vm.OutputsLog, (bool val) => _vm.OutputsLog = val) ?? lastView;
            lastView = AddEventView(sectionView, "CallerIDEvents", _vm.CallerIDLogCfg, _vm.CallerIDLog, (bool val) => _vm.CallerIDLog = val) ?? lastView;
            lastView = AddEventView(sectionView, "SystemEvents", _vm.SystemLogCfg, _vm.SystemLog, (bool val) => _vm.SystemLog = val) ?? lastView;
            lastView = AddEventView(sectionView, "PinEvents", _vm.PinLogCfg, _vm.PinLog, (bool val) => _vm.PinLog = val) ?? lastView;
            // When no event configuration exists, the whole logged-events section is left out.
            // Otherwise its final row loses its divider.
            if (lastView != null)
            {
                lastView.ItemDivider = false;
                container.AddView(sectionView);
            }
        }

        /// <summary>
        /// Returns null without adding a row when cfg is null. Otherwise it adds a checkbox and
        /// subscribes setValue directly, so every toggle is written to the view model at once.
        /// </summary>
        CheckboxView AddEventView(SectionView sectionView, string captionKey, Settings cfg, bool value, Action<bool> setValue)
        {
            if (cfg == null)
                return null;
            var eventView = new CheckboxView(Activity, captionKey.Translate(), value, true);
            sectionView.AddView(eventView);
            eventView.CheckedChanged += setValue;
            return eventView;
        }
    }
}
