/*
 * Builds the temperature screen of a device: a thermostat section, an alarm section and a
 * measurement section, whose rows are bound to a TemperatureViewModel. Each row shows one of the
 * model's formatted properties. A click opens either a single-choice list or a bounded number
 * picker, seeded with the current raw value. The callback writes the picked value to the model and
 * then reloads the row text from the matching formatted property. All values live in the model;
 * the view fields only keep references to the rows so the callbacks can update their text.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using DeviceStorage;
using I18NPortable;

namespace EasySetDroid.Fragments
{
    public class TemperatureFragment : Android.Support.V4.App.Fragment
    {
        public const string EXTRA_ID = "deviceId";

        /// <summary>
        /// Loaded in OnActivityCreated; the click callbacks read and write it when the user picks a
        /// value.
        /// </summary>
        TemperatureViewModel _vm;

        SubValueView thermostatModeView;
        SubValueView thermostatOutputView;
        SubValueView ambientView;
        SubValueView notificationModeView;
        SubValueView minTemperatureView;
        SubValueView maxTemperatureView;
        SubValueView minLevelOutputView;
        SubValueView maxLevelOutputView;
        SubValueView measurementTimeView;
        SubValueView temperatureLogView;

        public static TemperatureFragment NewInstance(int deviceId)
        {
            var f = new TemperatureFragment();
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

            // A missing id argument falls back to device ID 0. The layout must contain a
            // LinearLayout with id container.
            _vm = new TemperatureViewModel(EasySetApp.Current.SettingsManager, Arguments.GetInt(EXTRA_ID, 0));
            var container = View.FindViewById<LinearLayout>(Resource.Id.container);

            //Thermostat
            var sectionView = new SectionView(Activity, "Thermostat".Translate());
            // Rows pair a raw model property, used to seed a dialog, with a formatted Str
            // property, used for display. Every callback reads display text back from the Str
            // property after a write.
            sectionView.AddView(thermostatModeView = new SubValueView(Activity, "ThermostatMode".Translate(), _vm.ThermostatModeStr, true));
            thermostatModeView.Click += (sender, e) =>
            {
                DialogHelper.SingleChoiceDialog(Activity, "ThermostatMode".Translate(), _vm.ThermostatModes, _vm.ThermostatMode,
                                                (int idx) =>
                                                {
                                                    _vm.ThermostatMode = idx;
                                                    thermostatModeView.Value = _vm.ThermostatModeStr;
                                                });
            };
            sectionView.AddView(thermostatOutputView = new SubValueView(Activity, "ThermostatOutput".Translate(), _vm.ThermostatOutputStr, true));
            thermostatOutputView.Click += (sender, e) =>
            {
                // OutputOptions is one list shared by the thermostat output row and both alarm
                // level-output rows, so they offer the same choices.
                DialogHelper.SingleChoiceDialog(Activity, "ThermostatOutput".Translate(), _vm.OutputOptions, _vm.ThermostatOutput,
                                                (int idx) =>
                                                {
                                                    _vm.ThermostatOutput = idx;
                                                    thermostatOutputView.Value = _vm.ThermostatOutputStr;
                                                });
            };
            // The trailing flag is false for the last row of each section and true for the others.
            sectionView.AddView(ambientView = new SubValueView(Activity, "AmbientTemperature".Translate(), _vm.AmbientTemperatureStr, false));
            ambientView.Click += (sender, e) =>
            {
                // The ambient value is picked in whole numbers between -40 and 80. The alarm's
                // minimum and maximum rows use the same bounds.
                DialogHelper.NumberPickerDialog(Activity, "AmbientTemperature".Translate(), -40, 80, _vm.AmbientTemperature, (int val) =>
                {
                    _vm.AmbientTemperature = val;
                    ambientView.Value = _vm.AmbientTemperatureStr;
                });
            };
            container.AddView(sectionView);

            //Alarm
            sectionView = new SectionView(Activity, "TemperatureAlarm".Translate());
            sectionView.AddView(notificationModeView = new SubValueView(Activity, "NotificationMode".Translate(), _vm.NotificationModeStr, true));
            notificationModeView.Click += (sender, e) =>
            {
                // The list opens on the current NotificationMode index and stores the picked index
                // unchanged.
                DialogHelper.SingleChoiceDialog(Activity, "NotificationMode".Translate(), _vm.NotificationModes, _vm.NotificationMode,
                                                (int idx) =>
                                                {
                                                    _vm.NotificationMode = idx;
                                                    notificationModeView.Value = _vm.NotificationModeStr;
                                                });
            };
            sectionView.AddView(minTemperatureView = new SubValueView(Activity, "MinTemperature".Translate(), _vm.MinTemperatureStr, true));
            minTemperatureView.Click += (sender, e) =>
            {
                // Minimum and maximum are picked through separate dialogs. Each reads and writes
                // only its own model property.
                DialogHelper.NumberPickerDialog(Activity, "MinTemperature".Translate(), -40, 80, _vm.MinTemperature, (int val) =>
                {
                    _vm.MinTemperature = val;
                    minTemperatureView.Value = _vm.MinTemperatureStr;
                });
            };
            sectionView.AddView(maxTemperatureView = new SubValueView(Activity, "MaxTemperature".Translate(), _vm.MaxTemperatureStr, true));
            maxTemperatureView.Click += (sender, e) =>
            {
                DialogHelper.NumberPickerDialog(Activity, "MaxTemperature".Translate(), -40, 80, _vm.MaxTemperature, (int val) =>
                {
                    _vm.MaxTemperature = val;
                    maxTemperatureView.Value = _vm.MaxTemperatureStr;
                });
            };
            sectionView.AddView(minLevelOutputView = new SubValueView(Activity, "MinLevelOutput".Translate(), _vm.MinLevelOutputStr, true));
            minLevelOutputView.Click += (sender, e) =>
            {
                // The picked index into OutputOptions is stored directly as MinLevelOutput.
                // MaxLevelOutput below is handled the same way.
                DialogHelper.SingleChoiceDialog(Activity, "MinLevelOutput".Translate(), _vm.OutputOptions, _vm.MinLevelOutput,
                                                (int idx) =>
                                                {
                                                    _vm.MinLevelOutput = idx;
                                                    minLevelOutputView.Value = _vm.MinLevelOutputStr;
                                                });
            };
            // The last row of the alarm section is created with the flag false.
            sectionView.AddView(maxLevelOutputView = new SubValueView(Activity, "MaxLevelOutput".Translate(), _vm.MaxLevelOutputStr, false));
            maxLevelOutputView.Click += (sender, e) =>
            {
                DialogHelper.SingleChoiceDialog(Activity, "MaxLevelOutput".Translate(), _vm.OutputOptions, _vm.MaxLevelOutput,
                                                (int idx) =>
                                                {
                                                    _vm.MaxLevelOutput = idx;
                                                    maxLevelOutputView.Value = _vm.MaxLevelOutputStr;
                                                });
            };
            container.AddView(sectionView);

            //Measurement
            sectionView = new SectionView(Activity, "Measurement".Translate());
            sectionView.AddView(measurementTimeView = new SubValueView(Activity, "MeasurementTime".Translate(), _vm.MeasurementTimeStr, true));
            measurementTimeView.Click += (sender, e) =>
            {
                // The measurement time picker allows values from 1 to 3600, so it cannot be set to
                // zero.
                DialogHelper.NumberPickerDialog(Activity, "MeasurementTime".Translate(), 1, 3600, _vm.MeasurementTime, (int val) =>
                {
                    _vm.MeasurementTime = val;
                    measurementTimeView.Value = _vm.MeasurementTimeStr;
                });
            };
            sectionView.AddView(temperatureLogView = new SubValueView(Activity, "TemperatureLog".Translate(), _vm.TemperatureLogStr, false));
            temperatureLogView.Click += (sender, e) =>
            {
                // The log value is picked from 1 to 24. The row shows TemperatureLogStr, the
                // model's formatted text.
                DialogHelper.NumberPickerDialog(Activity, "TemperatureLog".Translate(), 1, 24, _vm.TemperatureLog, (int val) =>
                {
                    _vm.TemperatureLog = val;
                    temperatureLogView.Value = _vm.TemperatureLogStr;
                });
            };
            container.AddView(sectionView);
        }
    }
}
