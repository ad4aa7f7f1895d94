/*
 * Builds a settings screen for a device's Wiegand input and output options from a device id and
 * two show flags passed in the fragment arguments. OnCreateView inflates a layout that holds a
 * container. OnActivityCreated then creates the view model and appends one section to that
 * container for each flag that is set. Every row shows a string read from the view model. Tapping
 * a row opens a dialog whose callback writes the choice back to the view model and then re-reads
 * the display string, so the view model holds all the state the rows share.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using DeviceStorage;
using I18NPortable;
namespace EasySetDroid.Fragments.Solo
{
    public class DigitalInterfaceFragment : Android.Support.V4.App.Fragment
    {
        DigitalInterfaceViewModel _vm;

        /// <summary>
        /// These rows are kept as fields so their click handlers can refresh the shown value after
        /// a dialog choice; they stay null when the output section is not built.
        /// </summary>
        SubValueView wOutputTypeView;
        SubValueView wModeView;
        SubValueView wOutFrontParityView;
        SubValueView wOutTrailParityView;
        SubValueView wOutFacilityCodeView;

        /// <summary>
        /// NewInstance writes the argument bundle under these keys and OnActivityCreated reads it
        /// back, so both sides must use the same strings.
        /// </summary>
        public const string EXTRA_ID = "deviceId";
        public const string EXTRA_SHOW_OUT = "showOut";
        public const string EXTRA_SHOW_IN = "showIn";
        Device device;
        int outputsCount;

        /// <summary>
        /// Parameters go into Arguments rather than fields because Android keeps a fragment's
        /// argument bundle when it recreates the fragment through its parameterless constructor.
        /// </summary>
        public static DigitalInterfaceFragment NewInstance(int deviceId, bool showInput, bool showOutput)
        {
            var f = new DigitalInterfaceFragment();
            var args = new Bundle();
            args.PutInt(EXTRA_ID, deviceId);
            args.PutBoolean(EXTRA_SHOW_IN, showInput);
            args.PutBoolean(EXTRA_SHOW_OUT, showOutput);

            f.Arguments = args;

            return f;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // This variable is reused by both branches, and each one assigns a new instance before
            // adding it. With both flags false, nothing is added to the container.
            SectionView sectionView=null;
            var showInput = Arguments.GetBoolean(EXTRA_SHOW_IN);
            var showOutput = Arguments.GetBoolean(EXTRA_SHOW_OUT);

            // A missing id falls back to 0 and a missing flag to false; the flags are also passed
            // to the view model.
            _vm = new DigitalInterfaceViewModel(EasySetApp.Current.SettingsManager, Arguments.GetInt(EXTRA_ID, 0), showInput, showOutput);
            // View is non-null here because OnCreateView runs before OnActivityCreated, and the
            // inflated layout must contain a LinearLayout with this id.
            var container = View.FindViewById<LinearLayout>(Resource.Id.container);

            //Input
            if (showInput)
            {
                // Translate(1) passes 1 as a format argument to the localized section title.
                sectionView = new SectionView(Activity, "WiegandInputConfig".Translate(1));
                SubValueView wiegandInputTypeView;
                // The row is assigned inside AddView to keep a local reference, which the click
                // lambda below captures to update the shown text.
                sectionView.AddView(wiegandInputTypeView = new SubValueView(Activity, "WiegandType".Translate(), _vm.WiegandModeStr, true));
                var facilityCodeInputView = new CheckboxView(Activity, "FacilityCode".Translate(), _vm.FacilityCodeInput, false);
                sectionView.AddView(facilityCodeInputView);
                wiegandInputTypeView.Click += (sender, e) =>
                {
                    // The dialog opens with the current index preselected. On a choice the
                    // callback stores the index and then shows the view model's string for it, so
                    // the label always matches the stored value.
                    DialogHelper.SingleChoiceDialog(Activity, "WiegandType".Translate(), _vm.WiegandModeOptions, _vm.WiegandMode,
                                                         (int idx) => {
                                                             _vm.WiegandMode = idx;
                                                             wiegandInputTypeView.Value = _vm.WiegandModeStr;
                                                         });
                };
                // Checkbox changes go straight to the view model; no text refresh is needed
                // because the checkbox shows its own state.
                facilityCodeInputView.CheckedChanged += (enabled) => {
                    _vm.FacilityCodeInput = enabled;
                };
                container.AddView(sectionView);
            }

            //Output
            if (showOutput)
            {
                sectionView = new SectionView(Activity, "WiegandOutput".Translate());
                // The final flag is true for every row except facility code, which is the last row
                // of this section.
                sectionView.AddView(wOutputTypeView = new SubValueView(Activity, "WiegandType".Translate(), _vm.WiegandTypeStr, true));
                sectionView.AddView(wModeView = new SubValueView(Activity, "InputsWiegandMode".Translate(), _vm.WiegandDataFormatStr, true));
                sectionView.AddView(wOutFrontParityView = new SubValueView(Activity, "FrontParity".Translate(), _vm.FrontParityStr, true));
                sectionView.AddView(wOutTrailParityView = new SubValueView(Activity, "TrailingParity".Translate(), _vm.TrailingParityStr, true));
                sectionView.AddView(wOutFacilityCodeView = new SubValueView(Activity, "FacilityCode".Translate(), _vm.FacilityCodeOuput.ToString(), false));

                wOutputTypeView.Click += (sender, e) =>
                {
                    DialogHelper.SingleChoiceDialog(Activity, "WiegandType".Translate(), _vm.WiegandTypeOptions, _vm.WiegandType,
                                                         (int idx) => {
                                                             _vm.WiegandType = idx;
                                                             wOutputTypeView.Value = _vm.WiegandTypeStr;
                                                         });
                };
                wModeView.Click += (sender, e) =>
                {
                    DialogHelper.SingleChoiceDialog(Activity, "InputsWiegandMode".Translate(), _vm.DataFormatOptions, _vm.WiegandDataFormat,
                                                         (int idx) => {
                                                             _vm.WiegandDataFormat = idx;
                                                             wModeView.Value = _vm.WiegandDataFormatStr;
                                                         });
                };
                wOutFrontParityView.Click += (sender, e) =>
                {
                    DialogHelper.SingleChoiceDialog(Activity, "FrontParity".Translate(), _vm.ParityOptions, _vm.FrontParity,
                                                         (int idx) => {
                                                             _vm.FrontParity = idx;
                                                             wOutFrontParityView.Value = _vm.FrontParityStr;
                                                         });
                };
                wOutTrailParityView.Click += (sender, e) =>
                {
                    DialogHelper.SingleChoiceDialog(Activity, "TrailingParity".Translate(), _vm.ParityOptions, _vm.TrailingParity,
                                                         (int idx) => {
                                                             _vm.TrailingParity = idx;
                                                             wOutTrailParityView.Value = _vm.TrailingParityStr;
                                                         });
                };
                wOutFacilityCodeView.Click += (sender, e) =>
                {
                    // The picker is limited to 0 through 255, and the chosen number is shown
                    // through ToString, so picking 42 displays "42".
                    DialogHelper.NumberPickerDialog(Activity, "FacilityCode".Translate(), 0, 255, _vm.FacilityCodeOuput, (int val) =>
                    {
                        _vm.FacilityCodeOuput = val;
                        wOutFacilityCodeView.Value = _vm.FacilityCodeOuput.ToString();
                    });
                };
                container.AddView(sectionView);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment manager itself adds the returned view to
            // the container.
            return inflater.Inflate(Resource.Layout.FragmentOptionsSolo, container, false);
        }

    }
}
