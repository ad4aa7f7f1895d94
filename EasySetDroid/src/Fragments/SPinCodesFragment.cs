/*
 * Shows the SPIN code settings of one device: a row that picks the output, and a link that opens
 * the code editor. NewInstance stores the device id and the outputs count in the arguments.
 * OnActivityCreated loads the device and builds SPinCodeSettingsModel from its TempPinCodesCount,
 * the outputs count and its ID. The output dialog writes the chosen index into the model and
 * refreshes the row from OutputSelectStr.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using DeviceStorage;
using I18NPortable;

namespace EasySetDroid.Fragments
{
    public class SPinCodesFragment : Android.Support.V4.App.Fragment
    {
        public const string EXTRA_ID = "deviceId";
        /// <summary>
        /// Bundle key for the outputs count. It is passed into the model, which provides the output
        /// choices.
        /// </summary>
        public const string EXTRA_OUT_COUNT = "outputsCount";

        SPinCodeSettingsModel _vm;
        Device device;

        SubValueView outputView;

        public static SPinCodesFragment NewInstance(int deviceId, int outputsCount)
        {
            var f = new SPinCodesFragment();
            var args = new Bundle();
            args.PutInt(EXTRA_ID, deviceId);
            args.PutInt(EXTRA_OUT_COUNT, outputsCount);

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
            // A missing id or outputs count falls back to 0.
            _vm = new SPinCodeSettingsModel(EasySetApp.Current.SettingsManager, device.TempPinCodesCount, Arguments.GetInt(EXTRA_OUT_COUNT, 0), device.ID);
            var container = View.FindViewById<LinearLayout>(Resource.Id.container);

            var sectionView = new SectionView(Activity, "Settings".Translate());
            sectionView.AddView(outputView = new SubValueView(Activity, "SpinCodesOutput".Translate(), _vm.OutputSelectStr, false));
            outputView.Click += (sender, e) =>
            {
                DialogHelper.SingleChoiceDialog(Activity, "SpinCodesOutput".Translate(), _vm.OutputOptions, _vm.OutputSelect,
                                                (int idx) =>
                                                {
                                                    _vm.OutputSelect = idx;
                                                    outputView.Value = _vm.OutputSelectStr;
                                                });
            };
            container.AddView(sectionView);

            // The codes open the output chosen above, so their editor has no outputs tab
            sectionView = new SectionView(Activity, "SpinCodes".Translate());
            // The count in the caption comes from the model's CodesCount. It is fixed when the
            // section is built.
            var codesView = new DisclosureView(Activity, string.Format("{0} ({1})", "SpinCodes".Translate(), _vm.CodesCount), false);
            codesView.SetDisclosureImage(Resource.Drawable.icon_disclosure_indicator, 22, 22);
            sectionView.AddView(codesView);
            codesView.Click += (sender, e) =>
            {
                // The editor intent depends on the device in two ways: its ID, and whether FWUtils
                // reports the extended PIN structure for it. All other flags are fixed.
                StartActivity(TorsariaSpinCodesActivity.CreateIntent(Activity, device.ID, true, false, false,
                    FWUtils.HasExtendedPinsVpinsStructure(device), false));
            };
            container.AddView(sectionView);
        }
    }
}
