/*
 * Builds a list screen for one device with one tappable row per character of a module string, and
 * opens a detail activity for the tapped module. NewInstance packs the device id and the string
 * into the fragment arguments. OnActivityCreated runs after OnCreateView has inflated the layout,
 * reads the arguments back and fills the root layout. Each row's click handler passes the device
 * id and that row's module character on as extras.
 */
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using DeviceStorage;

namespace EasySetDroid.Fragments.Gsw
{
    public class TorsariaModulesFragment : Android.Support.V4.App.Fragment
    {
        public const string EXTRA_ID = "deviceId";
        public const string EXTRA_MODULES = "modules";
        /// <summary>
        /// Holds one entry per character of the modules argument; click handlers read it again
        /// through the row's tag index.
        /// </summary>
        private char[] _modules;
        private int _deviceId;

        public static TorsariaModulesFragment NewInstance(int deviceId, string modules)
        {
            var fragment = new TorsariaModulesFragment();
            var args = new Bundle();
            args.PutInt(EXTRA_ID, deviceId);
            args.PutString(EXTRA_MODULES, modules);
            fragment.Arguments = args;

            return fragment;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            var modules = Arguments.GetString(EXTRA_MODULES);
            _deviceId = Arguments.GetInt(EXTRA_ID, 0);
           

            // Each character is one module, so "AB" yields two rows, "Module A" and "Module B".
            _modules = modules.ToCharArray();

            var root = View.FindViewById<LinearLayout>(Resource.Id.root);

            var moduleSection = new SectionView(Activity, "Connected modules");


            for (int i = 0; i < _modules.Length; i++)
            {

                var module = _modules[i];
                // The third argument is true for every row except the last; with "AB" it is true
                // for index 0 and false for index 1.
                var view = new DisclosureView(Activity, "Module " + module.ToString(), (i != _modules.Length - 1));

                // The index stored here is how the click handler finds its module character in
                // _modules.
                view.Tag = i;
                view.Click += (sender, e) =>
                {
                    DisclosureView clicked = (DisclosureView)sender;

                    var index = (int)clicked.Tag;

                    var moduleName = _modules[index];

                    var intent = new Intent(Activity, typeof(TorsariaModuleActivity));
                    // Reuses this fragment's "deviceId" key as the extra name for the id.
                    intent.PutExtra(EXTRA_ID, _deviceId);
                    intent.PutExtra(TorsariaModuleActivity.EXTRA_MODULE, moduleName.ToString());

                    Activity.StartActivity(intent);
                };
                moduleSection.AddView(view);
            }


            root.AddView(moduleSection);

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.torsaria_modules_fragment, container, false);
        }
    }
}
