/*
 * Builds the service-button screen of a device: one section of three rows backed by a
 * DirectModeModel loaded for the id in the arguments. Each row opens a dialog whose callback
 * writes the choice to the model and refreshes the row text from the model's formatted property.
 * The output and working-hours rows are shown only while the mode equals DIRECT_ACCESS_MODE.
 * UpdateDirectModeViews applies that rule once after the rows are created and again after every
 * mode change.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using DeviceStorage;
using I18NPortable;

namespace EasySetDroid.Fragments.SoloKp
{
    public class ServiceButtonFragment : Android.Support.V4.App.Fragment
    {
        public const string EXTRA_ID = "deviceId";
        /// <summary>
        /// Mode index that reveals the drive output and working hours rows.
        /// </summary>
        const int DIRECT_ACCESS_MODE = 1;

        DirectModeModel _vm;

        SubValueView modeView;
        SubValueView outputView;
        SubValueView hoursView;

        public static ServiceButtonFragment NewInstance(int deviceId)
        {
            var f = new ServiceButtonFragment();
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

            // A missing id argument falls back to device ID 0.
            _vm = new DirectModeModel(EasySetApp.Current.SettingsManager, Arguments.GetInt(EXTRA_ID, 0));
            var container = View.FindViewById<LinearLayout>(Resource.Id.container);

            var sectionView = new SectionView(Activity, "ServiceButton".Translate());
            sectionView.AddView(modeView = new SubValueView(Activity, "ServiceButtonMode".Translate(), _vm.ServiceButtonStr, true));
            sectionView.AddView(outputView = new SubValueView(Activity, "DriveOutput".Translate(), _vm.OutputModeStr, true));
            sectionView.AddView(hoursView = new SubValueView(Activity, "WorkingHours".Translate(), _vm.WorkingHoursDirect, false));
            // This must run after all three rows are assigned, because it sets properties on each
            // of them.
            UpdateDirectModeViews();

            modeView.Click += (sender, e) =>
            {
                // The list opens with the current ServiceMode index preselected, and the callback
                // stores the picked index as the new mode.
                DialogHelper.SingleChoiceDialog(Activity, "ServiceButtonMode".Translate(), _vm.ButtonModes, _vm.ServiceMode,
                                                (int idx) =>
                                                {
                                                    _vm.ServiceMode = idx;
                                                    modeView.Value = _vm.ServiceButtonStr;
                                                    // Visibility is re-evaluated after each mode change.
                                                    // Picking index 1 shows the two dependent rows; any
                                                    // other index hides them.
                                                    UpdateDirectModeViews();
                                                });
            };
            outputView.Click += (sender, e) =>
            {
                DialogHelper.SingleChoiceDialog(Activity, "DriveOutput".Translate(), _vm.OutputModes, _vm.OutputMode,
                                                (int idx) =>
                                                {
                                                    _vm.OutputMode = idx;
                                                    outputView.Value = _vm.OutputModeStr;
                                                });
            };
            hoursView.Click += (sender, e) =>
            {
                DialogHelper.RangePickerDialog(Activity, "WorkingHours".Translate(), "From".Translate(), "To".Translate(),
                                               new[] { _vm.TimeZoneStartDirect, _vm.TimeZoneEndDirect }, _vm.WorkingHoursOptions,
                                               (int from, int to) =>
                                               {
                                                   _vm.TimeZoneStartDirect = from;
                                                   _vm.TimeZoneEndDirect = to;
                                                   hoursView.Value = _vm.WorkingHoursDirect;
                                               }, false);
            };

            container.AddView(sectionView);
        }

        void UpdateDirectModeViews()
        {
            // Gone removes the rows from the layout instead of leaving blank space.
            var visibility = _vm.ServiceMode == DIRECT_ACCESS_MODE ? ViewStates.Visible : ViewStates.Gone;
            // The mode row draws its divider only when the dependent rows are visible below it.
            modeView.ItemDivider = _vm.ServiceMode == DIRECT_ACCESS_MODE;
            outputView.Visibility = visibility;
            hoursView.Visibility = visibility;
        }
    }
}
