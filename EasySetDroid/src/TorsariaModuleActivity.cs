/*
 * Hosts the tabbed screen for one module of a stored device, which is picked by the device id and
 * module name passed as Intent extras. OnCreate resolves the device, sets the layout, and then
 * configures the toolbar and the ViewPager tabs, which need both the layout and the resolved
 * device.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Views;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using Android.Widget;
using I18NPortable;

namespace EasySetDroid
{
    [Activity(Label = "TORSARIA", Theme = "@style/MainActivityTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class TorsariaModuleActivity : AppCompatActivity
    {
        public const string EXTRA_ID = "deviceId";
        public const string EXTRA_MODULE = "module";
        private DeviceStorage.Device _device;
        private string _module;

       
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The toolbar's up arrow arrives as the platform Home id; it closes this activity and
            // returns true to mark the event handled.
            if (item.ItemId == global::Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // A missing extra gives id 0, which is passed straight to GetDevice.
            var id = Intent.GetIntExtra(EXTRA_ID, 0);
            _module = Intent.GetStringExtra(EXTRA_MODULE);
            _device = EasySetApp.Current.DeviceManager.GetDevice(id);
            Title = "ModuleName".Translate(_module);
            // Must come before SetupToolbar and SetupTabs, because their FindViewById calls need
            // the inflated layout.
            SetContentView(Resource.Layout.torsaria_module_layout);
            SetupToolbar();
            SetupTabs();
        }

        void SetupToolbar()
        {
            var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayShowTitleEnabled(true);
        }

        void SetupTabs()
        {
            var viewPager = FindViewById<ViewPager>(Resource.Id.viewpager);
            // Keeps up to four pages on each side of the current one alive; with the adapter's
            // three tabs, none is destroyed while swiping.
            viewPager.OffscreenPageLimit = 4;
            viewPager.Adapter = new TorsariaModulePagerAdapter(SupportFragmentManager, _device, _module);

            var tabLayout = FindViewById<TabLayout>(Resource.Id.sliding_tabs);
            tabLayout.TabMode = TabLayout.ModeFixed;
            tabLayout.SetupWithViewPager(viewPager);
        }
    }
}
