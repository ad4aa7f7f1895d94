/*
 * Builds one section per unit: the main unit, with an output count set by device type, then one
 * section for each character of the device's module string, with four outputs each. Each section's
 * adapter raises OutputTrigger. The handler texts that output's command to the device's phone
 * number, marks the command as done and redraws the row.
 */
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Telephony;
using Android.Widget;
using DeviceStorage;
using I18NPortable;

namespace EasySetDroid
{
    /// <summary>
    /// Switches a device's outputs, and each Torsaria module's, ON and OFF by SMS to the device's phone number.
    /// </summary>
    [Activity(Label = "Direct control", Icon = "@drawable/icon", Theme = "@style/MainActivityTheme", MainLauncher = false, ScreenOrientation = ScreenOrientation.Portrait)]
    public class DirectControlActivity : BaseActivity
    {
        public const string EXTRA_ID = "deviceId";
        const int ModuleOutputsCount = 4;

        Device _device;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.DirectControl);
            // Device id from the intent, 0 when missing.
            _device = EasySetApp.Current.DeviceManager.GetDevice(Intent.GetIntExtra(EXTRA_ID, 0));
            Title = _device.Name;
            var units = FindViewById<LinearLayout>(Resource.Id.units);

            // The main unit has an empty module name.
            AddUnit(units, "MainUnit".Translate(), "", OutputsCount(_device.Type));
            if (!string.IsNullOrEmpty(_device.TorsariaModules) && _device.TorsariaModules != "NONE")
            {
                // Each character is one module: "AB" gives units A and B, each titled with its
                // module letter.
                foreach (var module in _device.TorsariaModules)
                    AddUnit(units, "ModuleName".Translate(module), module.ToString(), ModuleOutputsCount);
            }
        }

        void AddUnit(LinearLayout units, string title, string module, int outputsCount)
        {
            var recycler = new RecyclerView(this);
            // Each adapter gets the shared DirectControlManager along with the device name, module
            // and output count.
            var adapter = new DirectControlsAdapter(this, EasySetApp.Current.DirectControlManager, _device.Name, module, outputsCount);
            adapter.OutputTrigger += (sender, e) =>
            {
                var control = adapter.GetItem(e.Position);
                // No sent or delivery intents are given, so the row is marked at once rather than
                // on delivery.
                SmsManager.Default.SendTextMessage(_device.PhoneNumber, null, control.GetCommandString(e.Command, false), null, null);
                control.SetSuccess(e.Command);
                adapter.NotifyItemChanged(e.Position);
            };
            recycler.SetLayoutManager(new LinearLayoutManager(this));
            recycler.SetAdapter(adapter);
            units.AddView(new TextView(this) { Text = title });
            units.AddView(recycler);
        }

        /// <summary>
        /// Types not listed, among them the ZEUS4 lite types, get two outputs.
        /// </summary>
        static int OutputsCount(int deviceType)
        {
            switch ((DeviceType)deviceType)
            {
                case DeviceType.GSW1:
                case DeviceType.WIGI:
                case DeviceType.WLOCK:
                    return 1;
                case DeviceType.ZEUS4_MC:
                case DeviceType.ZEUS4_VD:
                    return 4;
                case DeviceType.ZEUS8:
                    return 8;
                default:
                    return 2;
            }
        }
    }
}
