/*
 * Fragments built on a shared codes base, one per kind of code list. Each adds a codes section in
 * OnActivityCreated whose click opens the matching list activity for the fragment's device. The
 * two extended variants first add a Settings section: a table-mode chooser and a "show extended
 * codes" checkbox, both written straight into a settings view model. Their click handlers read
 * that model when clicked, so the latest choices reach the opened list.
 */
using Android.Content;
using Android.OS;
using Android.Widget;
using DeviceStorage;
using I18NPortable;

namespace EasySetDroid
{
    public class TorsariaPinCodesFragment : TorsariaCodesFragment
    {
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            AddCodesSection(STANDARD_CODES, () =>
            {
                var intent = new Intent(Activity, typeof(TorsariaPinCodesActivity));
                // The list activity gets the id of this fragment's device.
                intent.PutExtra(TorsariaPinCodesActivity.EXTRA_ID, _device.ID);
                StartActivity(intent);
            });
        }
    }

    public class TorsariaSpinCodesFragment : TorsariaCodesFragment
    {
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            AddCodesSection(TEMP_CODES, () =>
                StartActivity(TorsariaSpinCodesActivity.CreateIntent(Activity, _device.ID, false, false, false, false, false)));
        }
    }

    public class ExtendedSPinCodesFragment : TorsariaCodesFragment
    {
        /// <summary>
        /// Table mode index that sets the last flag of the list intent.
        /// </summary>
        const int HOTEL_ACCESS_MODE = 3;

        ExtendedPinCodesSettingsModel _vm;

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // The view model reads and writes this device's settings.
            _vm = new ExtendedPinCodesSettingsModel(EasySetApp.Current.SettingsManager, _device.ID, false);

            var sectionView = new SectionView(Activity, "Settings".Translate());
            SubValueView tableModeView;
            // The row shows the current mode's description as its value.
            sectionView.AddView(tableModeView = new SubValueView(Activity, "PinTableMode".Translate(), _vm.TableModeDescr, true));
            tableModeView.Click += (sender, e) =>
            {
                // The chooser preselects the current mode. A choice writes the new index to the
                // model and refreshes the row's value text.
                DialogHelper.SingleChoiceDialog(Activity, "PinTableMode".Translate(), _vm.TableModesDescr, _vm.TableMode,
                                                (int idx) =>
                                                {
                                                    _vm.TableMode = idx;
                                                    tableModeView.Value = _vm.TableModeDescr;
                                                });
            };
            var extendedView = new CheckboxView(Activity, "ShowExtendedCodes".Translate(), _vm.ShowExtendedCodes, false);
            sectionView.AddView(extendedView);
            // Every tick change is written to the model at once.
            extendedView.CheckedChanged += (bool val) =>
            {
                _vm.ShowExtendedCodes = val;
            };
            ((LinearLayout)View).AddView(sectionView);

            // The model is read when clicked. The third flag is the opposite of ShowExtendedCodes,
            // and the last is true only when the table mode equals 3.
            AddCodesSection(TEMP_CODES, () =>
                StartActivity(TorsariaSpinCodesActivity.CreateIntent(Activity, _device.ID, false, false,
                    !_vm.ShowExtendedCodes, true, _vm.TableMode == HOTEL_ACCESS_MODE)));
        }
    }

    public class TorsariaVideoCodesFragment : TorsariaCodesFragment
    {
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            AddCodesSection(VIDEO_CODES, () =>
                StartActivity(TorsariaVpinCodesActivity.CreateIntent(Activity, _device.ID, false, false, false)));
        }
    }

    public class ExtendedVideoCodesFragment : TorsariaCodesFragment
    {
        ExtendedVideoCodesSettingsModel _vm;

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // The view model reads and writes this device's video-code settings.
            _vm = new ExtendedVideoCodesSettingsModel(EasySetApp.Current.SettingsManager, _device.ID);

            var sectionView = new SectionView(Activity, "Settings".Translate());
            SubValueView tableModeView;
            sectionView.AddView(tableModeView = new SubValueView(Activity, "VpinTableMode".Translate(), _vm.TableModeDescr, true));
            tableModeView.Click += (sender, e) =>
            {
                // The chooser preselects the current mode. A choice writes the new index to the
                // model and refreshes the row's value text.
                DialogHelper.SingleChoiceDialog(Activity, "VpinTableMode".Translate(), _vm.TableModesDescr, _vm.TableMode,
                                                (int idx) =>
                                                {
                                                    _vm.TableMode = idx;
                                                    tableModeView.Value = _vm.TableModeDescr;
                                                });
            };
            var extendedView = new CheckboxView(Activity, "ShowExtendedCodes".Translate(), _vm.ShowExtendedCodes, false);
            sectionView.AddView(extendedView);
            extendedView.CheckedChanged += (bool val) =>
            {
                // Every tick change is written to the model at once.
                _vm.ShowExtendedCodes = val;
            };
            ((LinearLayout)View).AddView(sectionView);

            // The model is read when clicked. The second flag is the opposite of
            // ShowExtendedCodes, and the last is always true.
            AddCodesSection(VIDEO_CODES, () =>
                StartActivity(TorsariaVpinCodesActivity.CreateIntent(Activity, _device.ID, false, !_vm.ShowExtendedCodes, true)));
        }
    }

    public class TorsariaClipsFragment : TorsariaCodesFragment
    {
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // Opens the clips list for this fragment's device.
            AddCodesSection(CLIPS, () =>
            {
                var intent = new Intent(Activity, typeof(TorsariaClipsActivity));
                intent.PutExtra(TorsariaClipsActivity.EXTRA_ID, _device.ID);
                StartActivity(intent);
            });
        }
    }
}
