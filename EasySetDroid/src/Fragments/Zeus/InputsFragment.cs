/*
 * Edits a device's input settings. A common section holds caller ID control and an optional alarm
 * output override, and one section follows per input. The device ID and input count come from the
 * fragment arguments and build an InputsViewModel, which every row reads and writes by input
 * index. CreateInputSection builds each input's rows, and AddNumberView wires number pickers that
 * take the current value at tap time and refresh the label from the model after a change.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using DeviceStorage;
using I18NPortable;

namespace EasySetDroid.Fragments.Zeus
{
    public class InputsFragment : Android.Support.V4.App.Fragment
    {
        public const string EXTRA_ID = "deviceId";
        public const string EXTRA_IN_COUNT = "inputsCount";

        InputsViewModel _vm;

        SubValueView callerIdInputView;
        SubValueView alarmOverrideView;

        public static InputsFragment NewInstance(int deviceId, int inputsCount)
        {
            var f = new InputsFragment();
            var args = new Bundle();
            args.PutInt(EXTRA_ID, deviceId);
            args.PutInt(EXTRA_IN_COUNT, inputsCount);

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

            var inputsCount = Arguments.GetInt(EXTRA_IN_COUNT, 0);
            _vm = new InputsViewModel(EasySetApp.Current.SettingsManager, Arguments.GetInt(EXTRA_ID, 0), inputsCount, false, false, true);

            var container = View.FindViewById<LinearLayout>(Resource.Id.container);

            //Common settings
            var sectionView = new SectionView(Activity, "Settings".Translate());
            // The divider is drawn only when the override row follows this one.
            sectionView.AddView(callerIdInputView = new SubValueView(Activity, "CallerIDControlInput".Translate(), _vm.CallerIdByInputModeStr, _vm.SupportsAlarmTOOverride));
            callerIdInputView.Click += (sender, e) =>
            {
                DialogHelper.SingleChoiceDialog(Activity, "CallerIDControlInput".Translate(), _vm.CallerIdOptions, _vm.CallerIdByInputMode,
                                                (int idx) =>
                                                {
                                                    _vm.CallerIdByInputMode = idx;
                                                    callerIdInputView.Value = _vm.CallerIdByInputModeStr;
                                                });
            };
            // The override is edited from 0 to 255 and shown in seconds.
            if (_vm.SupportsAlarmTOOverride)
            {
                sectionView.AddView(alarmOverrideView = new SubValueView(Activity, "AlarmOutputOverride".Translate(), "SecondsShort".Translate(_vm.AlarmOutputTOOverride), false));
                alarmOverrideView.Click += (sender, e) =>
                {
                    DialogHelper.NumberPickerDialog(Activity, "AlarmOutputOverride".Translate(), 0, 255, _vm.AlarmOutputTOOverride, (int val) =>
                    {
                        _vm.AlarmOutputTOOverride = val;
                        alarmOverrideView.Value = "SecondsShort".Translate(_vm.AlarmOutputTOOverride);
                    });
                };
            }
            container.AddView(sectionView);

            //System arm/disarm input, then the numbered inputs
            for (int i = 0; i <= inputsCount; i++)
            {
                // Index 0 is the arm/disarm input and 1 to inputsCount are the numbered inputs, so
                // an inputsCount of 4 gives five sections.
                container.AddView(CreateInputSection(i));
            }
        }

        SectionView CreateInputSection(int index)
        {
            // Index 0 marks the arm/disarm input, which gets its own title and fewer rows.
            var isArmInput = index == 0;
            var sectionView = new SectionView(Activity, isArmInput ? "InputArmDisarm".Translate() : "InputNumber".Translate(index));

            //Mode
            var modeView = new SubValueView(Activity, "Mode".Translate(), _vm.GetInputModeStr(index), true);
            sectionView.AddView(modeView);
            modeView.Click += (sender, e) =>
            {
                // The dialog title reuses the row's caption, and every input is offered the same
                // mode list.
                DialogHelper.SingleChoiceDialog(Activity, modeView.Caption, _vm.GetSingleInputsModes, _vm.GetInputMode(index),
                                                (int val) =>
                                                {
                                                    _vm.SetInputMode(index, val);
                                                    modeView.Value = _vm.GetInputModeStr(index);
                                                });
            };

            AddNumberView(sectionView, "MinPulseLength".Translate(), 0, 255, true,
                          () => _vm.GetMinPulseLength(index), () => _vm.GetMinPulseLengthStr(index), val => _vm.SetMinPulseLength(index, val));
            // For the arm input this is the last row, so its divider is dropped; numbered inputs
            // continue with more rows.
            AddNumberView(sectionView, "InputDelay".Translate(), 0, 255, !isArmInput,
                          () => _vm.GetInputDelay(index), () => _vm.GetInputDelayStr(index), val => _vm.SetInputDelay(index, val));

            //Only the numbered inputs have timers and limits
            if (!isArmInput)
            {
                AddNumberView(sectionView, "TimerInterval".Translate(), 0, 255, true,
                              () => _vm.GetInputTimerInterval(index), () => _vm.GetInputTimerIntervalStr(index), val => _vm.SetInputTimerInterval(index, val));
                // The event count is capped at 99, while the other numbers here go up to 255.
                AddNumberView(sectionView, "MaxNumberOfEvents".Translate(), 0, 99, true,
                              () => _vm.GetMaxNumberOfEvents(index), () => _vm.GetMaxNumberOfEventsStr(index), val => _vm.SetMaxNumberOfEvents(index, val));
                // Block time ends each numbered section, so it has no divider.
                AddNumberView(sectionView, "InputBlockTime".Translate(), 0, 255, false,
                              () => _vm.GetInputBlockTime(index), () => _vm.GetInputBlockTimeStr(index), val => _vm.SetInputBlockTime(index, val));
            }

            return sectionView;
        }

        /// <summary>
        /// Adds a row labelled by getText. A tap opens a picker bounded by min and max and set to
        /// getValue() at that moment; a pick calls setValue and then reads getText again. Because
        /// the caller's lambdas capture the index parameter, each row stays tied to its own input.
        /// </summary>
        void AddNumberView(SectionView sectionView, string caption, int min, int max, bool itemDivider,
                           Func<int> getValue, Func<string> getText, Action<int> setValue)
        {
            var view = new SubValueView(Activity, caption, getText(), itemDivider);
            sectionView.AddView(view);
            view.Click += (sender, e) =>
            {
                DialogHelper.NumberPickerDialog(Activity, caption, min, max, getValue(), (int val) =>
                {
                    setValue(val);
                    view.Value = getText();
                });
            };
        }
    }
}
