using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using I18NPortable;

namespace EasySetDroid
{
    [Activity(Label = "Devices", Icon = "@drawable/icon", Theme = "@style/MainActivityTheme", MainLauncher = false, ScreenOrientation = ScreenOrientation.Portrait)]
    public class DevicesActivity : BaseActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Devices);
            Title = "Devices".Translate();
            var devices = EasySetApp.Current.DeviceManager.GetDevices();
            var list = FindViewById<ListView>(Resource.Id.deviceList);
            list.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleListItem1, devices.Select(d => d.Name).ToList());
        }
    }
}
