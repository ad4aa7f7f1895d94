/*
 * Builds the video-codes settings screen for one device. The device ID and output count arrive
 * through the fragment arguments set by NewInstance and are read back once the host activity
 * exists. They feed a VideoCodesSettingsModel, through which every edit goes. When the model
 * reports global output options, a Settings section with a single-choice output picker comes
 * first. A disclosure row below shows the code count and opens VPINCodesActivity for the same
 * device.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using DeviceStorage;
using I18NPortable;

namespace EasySetDroid.Fragments
{
    public class VideoCodesFragment : Android.Support.V4.App.Fragment
    {
        public const string EXTRA_ID = "deviceId";
        public const string EXTRA_OUT_COUNT = "outputsCount";

        VideoCodesSettingsModel _vm;
        Device device;

        SubValueView outputView;

        /// <summary>
        /// Values go into the Arguments bundle rather than into fields, so the system can restore
        /// them when it recreates the fragment.
        /// </summary>
        public static VideoCodesFragment NewInstance(int deviceId, int outputsCount)
        {
            var f = new VideoCodesFragment();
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

            // A missing argument reads as 0. The device is fetched before the model is built
            // because the model needs the device's code count and ID.
            device = EasySetApp.Current.DeviceManager.GetDevice(Arguments.GetInt(EXTRA_ID, 0));
            _vm = new VideoCodesSettingsModel(EasySetApp.Current.SettingsManager, device.VideoCodesCount, Arguments.GetInt(EXTRA_OUT_COUNT, 0), device.ID);
            var container = View.FindViewById<LinearLayout>(Resource.Id.container);

            if (_vm.HasGlobalOutputsOptions)
            {
                var settingsSection = new SectionView(Activity, "Settings".Translate());
                settingsSection.AddView(outputView = new SubValueView(Activity, "VideoCodesOutput".Translate(), _vm.OutputSelectStr, false));
                outputView.Click += (sender, e) =>
                {
                    DialogHelper.SingleChoiceDialog(Activity, "VideoCodesOutput".Translate(), _vm.OutputOptions, _vm.OutputSelect,
                                                    (int idx) =>
                                                    {
                                                        // The choice is written to the model first, so
                                                        // OutputSelectStr already reflects it when the row
                                                        // label is refreshed.
                                                        _vm.OutputSelect = idx;
                                                        outputView.Value = _vm.OutputSelectStr;
                                                    });
                };
                container.AddView(settingsSection);
            }

            var sectionView = new SectionView(Activity, "VideoCodes".Translate());
            // The caption is the translated title followed by the count in brackets; with 8 codes
            // the row ends in "(8)".
            var codesView = new DisclosureView(Activity, string.Format("{0} ({1})", "VideoCodes".Translate(), _vm.CodesCount), false);
            codesView.SetDisclosureImage(Resource.Drawable.icon_disclosure_indicator, 22, 22);
            sectionView.AddView(codesView);
            codesView.Click += (sender, e) =>
            {
                var intent = new Intent(Activity, typeof(VPINCodesActivity));
                intent.PutExtra(VPINCodesActivity.EXTRA_ID, device.ID);
                // Tells the codes screen whether the output is already chosen globally in the
                // section above.
                intent.PutExtra(VPINCodesActivity.EXTRA_HIDE_OUTPUTS, _vm.HasGlobalOutputsOptions);
                StartActivity(intent);
            };
            container.AddView(sectionView);
        }
    }
}
