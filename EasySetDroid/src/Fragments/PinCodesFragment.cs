/*
 * Shows the PIN code settings of one device and links to a separate activity where the codes are
 * edited. It loads the Device from DeviceManager, because the device's ID and PinCodesCount are
 * needed, then creates a PinCodesSettingsViewModel for that ID. The output-assignment and
 * keypad-limit rows are added only when the view model reports them. Each dialog callback writes
 * into the view model and then refreshes the row text from it.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using DeviceStorage;
using I18NPortable;

namespace EasySetDroid.Fragments
{
    public class PinCodesFragment : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Bundle key for the device id, used by NewInstance and OnActivityCreated.
        /// </summary>
        public const string EXTRA_ID = "deviceId";

        PinCodesSettingsViewModel _vm;
        /// <summary>
        /// Kept for the keypad picker's upper bound and for the id passed to the codes activity.
        /// </summary>
        Device device;

        SubValueView tableModeView;
        SubValueView codes1OutputView;
        SubValueView codes2OutputView;
        SubValueView keypadLimitView;

        public static PinCodesFragment NewInstance(int deviceId)
        {
            var f = new PinCodesFragment();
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

            // The device is looked up by the id from the arguments, with 0 when the id is missing.
            device = EasySetApp.Current.DeviceManager.GetDevice(Arguments.GetInt(EXTRA_ID, 0));
            _vm = new PinCodesSettingsViewModel(EasySetApp.Current.SettingsManager, device.ID);
            var container = View.FindViewById<LinearLayout>(Resource.Id.container);

            var sectionView = new SectionView(Activity, "Settings".Translate());
            // The row text comes from TableControlModeDescr, while the dialog lists
            // TableModesDescr indexed by TableMode.
            sectionView.AddView(tableModeView = new SubValueView(Activity, "PinTableMode".Translate(), _vm.TableControlModeDescr, true));
            tableModeView.Click += (sender, e) =>
            {
                DialogHelper.SingleChoiceDialog(Activity, "PinTableMode".Translate(), _vm.TableModesDescr, _vm.TableMode,
                                                (int idx) =>
                                                {
                                                    _vm.TableMode = idx;
                                                    tableModeView.Value = _vm.TableControlModeDescr;
                                                });
            };

            if (_vm.HasCodes1Output)
            {
                // Argument 1 marks this row and dialog as the first code table.
                sectionView.AddView(codes1OutputView = new SubValueView(Activity, "PinTableOutput".Translate(1), _vm.Codes1OutputDescr, true));
                codes1OutputView.Click += (sender, e) =>
                {
                    DialogHelper.SingleChoiceDialog(Activity, "PinTableOutput".Translate(1), _vm.OutputModes, _vm.Codes1Output,
                                                    (int idx) =>
                                                    {
                                                        _vm.Codes1Output = idx;
                                                        codes1OutputView.Value = _vm.Codes1OutputDescr;
                                                    });
                };

                // the second table's output exists only on devices with two outputs
                if (_vm.OutputModes.Length > 2)
                {
                    // For example, OutputModes of length 3 adds this row, while length 2 does not.
                    // Both output rows choose from the same OutputModes list.
                    sectionView.AddView(codes2OutputView = new SubValueView(Activity, "PinTableOutput".Translate(2), _vm.Codes2OutputDescr, true));
                    codes2OutputView.Click += (sender, e) =>
                    {
                        DialogHelper.SingleChoiceDialog(Activity, "PinTableOutput".Translate(2), _vm.OutputModes, _vm.Codes2Output,
                                                        (int idx) =>
                                                        {
                                                            _vm.Codes2Output = idx;
                                                            codes2OutputView.Value = _vm.Codes2OutputDescr;
                                                        });
                    };
                }
            }

            if (_vm.HasKeyLimitsOption)
            {
                sectionView.AddView(keypadLimitView = new SubValueView(Activity, "KeypadLastCodes".Translate(), KeypadLimitStr, true));
                keypadLimitView.Click += (sender, e) =>
                {
                    // The upper bound is the device's PinCodesCount, so the limit can range from 0
                    // up to the number of codes. A value of 0 is shown as disabled.
                    DialogHelper.NumberPickerDialog(Activity, "KeypadLastCodes".Translate(), 0, device.PinCodesCount, _vm.LimitKeyPadToLastNCodes, (int val) =>
                    {
                        _vm.LimitKeyPadToLastNCodes = val;
                        keypadLimitView.Value = KeypadLimitStr;
                    });
                };
            }

            // False is passed because this is the last row of the settings section.
            var notifView = new CheckboxView(Activity, "AdminNotification".Translate(), _vm.NotificationsEnabled, false);
            sectionView.AddView(notifView);
            notifView.CheckedChanged += (bool enabled) =>
            {
                _vm.NotificationsEnabled = enabled;
            };
            container.AddView(sectionView);

            sectionView = new SectionView(Activity, "PinAccessCodes".Translate());
            // The caption includes the code count, for example "(20)". It is computed once when
            // the screen is built.
            var codesView = new DisclosureView(Activity, string.Format("{0} ({1})", "PinAccessCodes".Translate(), device.PinCodesCount), false);
            codesView.SetDisclosureImage(Resource.Drawable.icon_disclosure_indicator, 22, 22);
            sectionView.AddView(codesView);
            codesView.Click += (sender, e) =>
            {
                // Only the device id is passed. The launched activity loads everything else
                // itself.
                var intent = new Intent(Activity, typeof(TorsariaPinCodesActivity));
                intent.PutExtra(TorsariaPinCodesActivity.EXTRA_ID, device.ID);
                StartActivity(intent);
            };
            container.AddView(sectionView);
        }

        /// <summary>
        /// Any value above 0 is shown as a number, for example 5 becomes "5". A value of 0 or below
        /// is shown as the translated "Disabled" text.
        /// </summary>
        string KeypadLimitStr
        {
            get { return _vm.LimitKeyPadToLastNCodes > 0 ? _vm.LimitKeyPadToLastNCodes.ToString() : "Disabled".Translate(); }
        }
    }
}
