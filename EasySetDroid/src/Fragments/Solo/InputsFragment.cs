/*
 * Builds the input settings screen: common settings first, then an optional Wiegand section, then
 * one section per input. The arguments carry the device id, the input count and the close-pulse
 * flag. Wiegand support is detected by whether the "siwc-wi2e" parameter exists for the device.
 * That flag is passed into InputsViewModel and also decides whether the Wiegand section is built.
 * CreateInputSection builds each per-input section, and its handlers use the input's zero-based
 * index. UpdateWiegandViews shows or hides the rows that depend on the operation mode.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using DeviceStorage;
using I18NPortable;

namespace EasySetDroid.Fragments.Solo
{
    public class InputsFragment : Android.Support.V4.App.Fragment
    {
        public const string EXTRA_ID = "deviceId";
        public const string EXTRA_IN_COUNT = "inputsCount";
        public const string EXTRA_CLOSE_PULSE = "showClosePulse";
        /// <summary>
        /// The operation mode index treated as Wiegand. The Wiegand mode and facility code rows are
        /// visible only when InputsOperationMode equals it.
        /// </summary>
        const int WIEGAND_OPERATION_MODE = 1;

        InputsViewModel _vm;

        /// <summary>
        /// These fields stay null when their rows are not built. The alarm row depends on
        /// SupportsAlarmTOOverride, and the three Wiegand rows depend on the Wiegand flag.
        /// </summary>
        SubValueView callerIdInputView;
        SubValueView alarmOverrideView;
        SubValueView locationIdView;
        SubValueView operationModeView;
        SubValueView wiegandModeView;
        CheckboxView facilityCodeView;

        public static InputsFragment NewInstance(int deviceId, int inputsCount, bool showClosePulse)
        {
            var f = new InputsFragment();
            var args = new Bundle();
            args.PutInt(EXTRA_ID, deviceId);
            args.PutInt(EXTRA_IN_COUNT, inputsCount);
            args.PutBoolean(EXTRA_CLOSE_PULSE, showClosePulse);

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

            var deviceId = Arguments.GetInt(EXTRA_ID, 0);
            var inputsCount = Arguments.GetInt(EXTRA_IN_COUNT, 0);
            // GetBoolean returns false when the key is missing.
            var showClosePulse = Arguments.GetBoolean(EXTRA_CLOSE_PULSE);
            // Wiegand support is inferred only from whether the parameter exists, not from its
            // value.
            var wiegand = EasySetApp.Current.SettingsManager.GetParameter("siwc-wi2e", deviceId) != null;
            _vm = new InputsViewModel(EasySetApp.Current.SettingsManager, deviceId, inputsCount, showClosePulse, wiegand, false);

            var container = View.FindViewById<LinearLayout>(Resource.Id.container);

            //Common settings
            var sectionView = new SectionView(Activity, "Settings".Translate());
            sectionView.AddView(callerIdInputView = new SubValueView(Activity, "CallerIDControlInput".Translate(), _vm.CallerIdByInputModeStr, true));
            callerIdInputView.Click += (sender, e) =>
            {
                DialogHelper.SingleChoiceDialog(Activity, "CallerIDControlInput".Translate(), _vm.CallerIdOptions, _vm.CallerIdByInputMode,
                                                (int idx) =>
                                                {
                                                    _vm.CallerIdByInputMode = idx;
                                                    callerIdInputView.Value = _vm.CallerIdByInputModeStr;
                                                });
            };

            // The alarm override row exists only when the view model reports support for it.
            if (_vm.SupportsAlarmTOOverride)
            {
                // The value is shown as the SecondsShort text filled with the stored number, both
                // here and after each change.
                sectionView.AddView(alarmOverrideView = new SubValueView(Activity, "AlarmOutputOverride".Translate(), "SecondsShort".Translate(_vm.AlarmOutputTOOverride), true));
                alarmOverrideView.Click += (sender, e) =>
                {
                    // The picker allows 0 to 255.
                    DialogHelper.NumberPickerDialog(Activity, "AlarmOutputOverride".Translate(), 0, 255, _vm.AlarmOutputTOOverride, (int val) =>
                    {
                        _vm.AlarmOutputTOOverride = val;
                        alarmOverrideView.Value = "SecondsShort".Translate(_vm.AlarmOutputTOOverride);
                    });
                };
            }

            // A null or empty location id is shown as the translated NotSet text.
            sectionView.AddView(locationIdView = new SubValueView(Activity, "LocationId".Translate(), TextOrNotSet(_vm.LocationId), false));
            locationIdView.Click += (sender, e) =>
            {
                DialogHelper.TextEntryDialog(Activity, "LocationId".Translate(), _vm.LocationId, "", (string val) =>
                {
                    // Whatever is entered is stored, including an empty string. The row then shows
                    // NotSet.
                    _vm.LocationId = val;
                    locationIdView.Value = TextOrNotSet(_vm.LocationId);
                });
            };
            container.AddView(sectionView);

            //Wiegand
            if (wiegand)
            {
                sectionView = new SectionView(Activity, "WiegandSettings".Translate());
                sectionView.AddView(operationModeView = new SubValueView(Activity, "InputsOperationMode".Translate(), _vm.InputsOperationModeStr, true));
                sectionView.AddView(wiegandModeView = new SubValueView(Activity, "InputsWiegandMode".Translate(), _vm.WiegandModeStr, true));
                sectionView.AddView(facilityCodeView = new CheckboxView(Activity, "FacilityCode".Translate(), _vm.InputFacilityCode, false));
                // Runs once right after the three rows are assigned, so their first visibility
                // matches the stored mode before any click.
                UpdateWiegandViews();

                operationModeView.Click += (sender, e) =>
                {
                    DialogHelper.SingleChoiceDialog(Activity, "InputsOperationMode".Translate(), _vm.InputOpOptions, _vm.InputsOperationMode,
                                                    (int idx) =>
                                                    {
                                                        _vm.InputsOperationMode = idx;
                                                        operationModeView.Value = _vm.InputsOperationModeStr;
                                                        // A mode change can hide or reveal the other Wiegand
                                                        // rows, so visibility is recomputed after the text
                                                        // is updated.
                                                        UpdateWiegandViews();
                                                    });
                };
                wiegandModeView.Click += (sender, e) =>
                {
                    DialogHelper.SingleChoiceDialog(Activity, "InputsWiegandMode".Translate(), _vm.WiegandModeOptions, _vm.WiegandMode,
                                                    (int idx) =>
                                                    {
                                                        _vm.WiegandMode = idx;
                                                        wiegandModeView.Value = _vm.WiegandModeStr;
                                                    });
                };
                // Each toggle writes straight to the view model. The row needs no text refresh.
                facilityCodeView.CheckedChanged += (bool val) => { _vm.InputFacilityCode = val; };
                container.AddView(sectionView);
            }

            //Individual inputs
            for (int i = 0; i < inputsCount; i++)
            {
                // With an input count of 0, no input sections are added. Titles are one-based, so
                // i = 0 is shown as input 1.
                container.AddView(CreateInputSection(i, showClosePulse));
            }
        }

        /// <summary>
        /// The index parameter is fresh for each call, so the handlers in each section read and
        /// write their own input's settings.
        /// </summary>
        SectionView CreateInputSection(int index, bool showClosePulse)
        {
            var sectionView = new SectionView(Activity, "InputNumber".Translate(index + 1));

            //Mode
            var modeView = new SubValueView(Activity, "InputMode".Translate(index + 1), _vm.GetInputModeStr(index), true);
            sectionView.AddView(modeView);
            modeView.Click += (sender, e) =>
            {
                DialogHelper.SingleChoiceDialog(Activity, "InputMode".Translate(index + 1), _vm.GetSingleInputsModes, _vm.GetInputMode(index),
                                                (int val) =>
                                                {
                                                    _vm.SetInputMode(index, val);
                                                    modeView.Value = _vm.GetInputModeStr(index);
                                                });
            };

            //Close pulse (intercoms) or SMS delay (gate controllers)
            var delayCaption = showClosePulse ? "InputClosePulse".Translate(index + 1) : "InputSMSTimeDelay".Translate(index + 1);
            var delayView = new SubValueView(Activity, delayCaption, _vm.GetInputDelayStr(index), true);
            sectionView.AddView(delayView);
            delayView.Click += (sender, e) =>
            {
                // The delay can be picked from 0 to 1000.
                DialogHelper.NumberPickerDialog(Activity, delayCaption, 0, 1000, _vm.GetInputDelay(index), (int val) =>
                {
                    _vm.SetInputDelay(index, val);
                    delayView.Value = _vm.GetInputDelayStr(index);
                });
            };

            //Label
            var labelView = new SubValueView(Activity, "InputLabel".Translate(index + 1), TextOrNotSet(_vm.GetInputLabelId(index)), false);
            sectionView.AddView(labelView);
            labelView.Click += (sender, e) =>
            {
                // The label is stored as entered. An empty label is shown as NotSet.
                DialogHelper.TextEntryDialog(Activity, "InputLabel".Translate(index + 1), _vm.GetInputLabelId(index), "", (string val) =>
                {
                    _vm.SetInputLabel(index, val);
                    labelView.Value = TextOrNotSet(_vm.GetInputLabelId(index));
                });
            };

            return sectionView;
        }

        /// <summary>
        /// For example, when the mode is 1, the operation row keeps its divider and both dependent
        /// rows are visible. For any other mode, the divider is removed and both rows are set to
        /// Gone, leaving the operation row as the last visible row. This must be called only after
        /// all three Wiegand fields have been assigned.
        /// </summary>
        void UpdateWiegandViews()
        {
            var isWiegand = _vm.InputsOperationMode == WIEGAND_OPERATION_MODE;
            operationModeView.ItemDivider = isWiegand;
            wiegandModeView.Visibility = isWiegand ? ViewStates.Visible : ViewStates.Gone;
            facilityCodeView.Visibility = isWiegand ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Shows the translated NotSet text for null or empty values, and returns any other value
        /// unchanged.
        /// </summary>
        static string TextOrNotSet(string value)
        {
            return string.IsNullOrEmpty(value) ? "NotSet".Translate() : value;
        }
    }
}
