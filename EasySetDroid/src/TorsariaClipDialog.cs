/*
 * Opens the caller ID (clip) editor as a tabbed dialog and sets its title from the mode.
 * base.OnCreate must run first, because it inflates the layout and reads the device id, clip id
 * and edit flag that the pager adapter and title use. In edit mode the title shows the stored
 * clip's position, for example "Edit CID 4".
 */
using Android.Views.InputMethods;
using Android.App;
using Android.Content.PM;
using Android.OS;
using DeviceStorage;
using I18NPortable;
using ServerConnector;

namespace EasySetDroid
{
    [Activity(Label = "   New SPIN code", Icon = "@drawable/icon", Theme = "@style/MainActivityTheme", MainLauncher = false, ScreenOrientation = ScreenOrientation.Portrait)]
    public class TorsariaClipDialog : TorsariaParameterDialog
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            
            base.OnCreate(savedInstanceState);
            
            SetupTabs(new TorsariaClipPagerAdapter(SupportFragmentManager, _deviceId, TYPE_CLIP, _parameterId));
            if (_edit)
            {
                var code = EasySetApp.Current.ClipsManager.GetClip(_parameterId);
                Title = "   " + "Edit".Translate() + " CID " + code.Position;
            }
            else
                Title = "   " + "NewCallerID".Translate();
        }
    }
}
