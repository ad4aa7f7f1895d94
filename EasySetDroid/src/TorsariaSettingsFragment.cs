/*
 * Builds the Wiegand settings section of a module screen in code and binds each row to a
 * TorsariaModuleSettingsModel. NewInstance puts the device id and module name into Arguments, and
 * OnCreateView inflates the empty root layout. OnActivityCreated runs after that; it creates the
 * model and adds the section. Each row writes its change into the model at once.
 */
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using DeviceStorage;
using Android.Support.V4.View;
using Android.Graphics;
using System.Text;
using I18NPortable;

namespace EasySetDroid
{
    public class TorsariaSettingsFragment : Fragment
    {
        public const string EXTRA_ID = "deviceId";
        public const string EXTRA_MODULE = "module";
        SubValueView modeView;
        CheckboxView facilityView;
        CheckboxView invertedView;
        TorsariaModuleSettingsModel _model;
        public static TorsariaSettingsFragment NewInstance(int deviceId, string module)
        {
            var fragment = new TorsariaSettingsFragment();
            var args = new Bundle();
            args.PutInt(EXTRA_ID, deviceId);
            args.PutString(EXTRA_MODULE, module);
            fragment.Arguments = args;
            return fragment;
        }


        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            int deviceId = Arguments.GetInt(EXTRA_ID, 0);
            string module = Arguments.GetString(EXTRA_MODULE);
            _model = new TorsariaModuleSettingsModel(EasySetApp.Current.SettingsManager, deviceId, module);

            // View is set by the time this runs, because OnCreateView has already returned the
            // inflated layout.
            var rootLayout = View.FindViewById<LinearLayout>(Resource.Id.torsaria_settings_root_layout);
            var section = new SectionView(Activity, "WiegandSettings".Translate());

            section.AddView(modeView = new SubValueView(Activity, "InputsWiegandMode".Translate(), _model.GetModeOptionStr(), true, 0));
            modeView.Click += (sender, e) =>
            {
                // Shows the model's ModeOptions with the current Mode selected. The callback
                // stores the chosen value and refreshes the row text from the model, so the row
                // shows the model's label rather than the raw value.
                DialogHelper.SingleChoiceDialog(Activity, "InputsWiegandMode".Translate(), _model.ModeOptions, _model.Mode, (val) =>
                {
                    _model.Mode = val;
                    modeView.Value = _model.GetModeOptionStr();
                });
            };
            section.AddView(invertedView = new CheckboxView(Activity, "InvertedLines".Translate(), _model.InvertedLines, true, 0));
            // Checkbox changes go straight to the model, with no confirm step.
            invertedView.CheckedChanged += (val) => { _model.InvertedLines = val; };
            section.AddView(facilityView = new CheckboxView(Activity, "FacilityCode".Translate(), _model.FaciltyCode, false, 0));
            facilityView.CheckedChanged += (val) => { _model.FaciltyCode = val; };

            rootLayout.AddView(section);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.torsaria_settings_fragment, container, false);
        }
    }
}
