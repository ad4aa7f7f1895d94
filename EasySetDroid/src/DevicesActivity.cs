/*
 * Lists the stored devices by name; tapping one offers configuration or direct control and opens
 * the chosen screen with the device's id.
 */
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using I18NPortable;
using AlertDialog = Android.Support.V7.App.AlertDialog;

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
            // Rows are the names in the order of devices, so the tapped position in the handler
            // below indexes the same device.
            list.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleListItem1, devices.Select(d => d.Name).ToList());
            list.ItemClick += (sender, e) =>
            {
                var device = devices[e.Position];
                new AlertDialog.Builder(this, Resource.Style.AlertDialogCustom)
                    .SetTitle(device.Name)
                    .SetItems(new[] { "Configuration".Translate(), "DirectControl".Translate() }, (s, choice) =>
                    {
                        // Item 0 is Configuration; any other item opens direct control.
                        var screen = choice.Which == 0 ? typeof(MainActivity) : typeof(DirectControlActivity);
                        // Whichever screen is picked, the device id travels under this one extra
                        // key.
                        StartActivity(new Intent(this, screen).PutExtra(MainActivity.EXTRA_CONFIG_INDEX, device.ID));
                    })
                    .Show();
            };
        }
    }
}
