/*
 * Opens a VPIN code editor as a tabbed dialog built from VideoCodePagerAdapter, which takes no
 * page flags. base.OnCreate must run first because it reads the device id, code id and edit flag
 * used here. In edit mode the title shows the code's position from VideoPinCodeManager, for
 * example "VPIN 7"; otherwise it names a new VPIN.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using Android.Text.Method;
using Android.Util;
using Android.Views.InputMethods;
using ServerConector;
using DeviceStorage;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using I18NPortable;
using ServerConnector;

namespace EasySetDroid
{
    [Activity(Label = "   New VPIN code", Icon = "@drawable/icon", Theme = "@style/MainActivityTheme", MainLauncher = false, ScreenOrientation = ScreenOrientation.Portrait)]
    public class VideoPinDialog : TorsariaParameterDialog
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetupTabs(new VideoCodePagerAdapter(SupportFragmentManager, _deviceId, TYPE_VPIN, _parameterId));
            if (_edit)
            {
                var code = EasySetApp.Current.VideoPinCodeManager.GetCode(_parameterId);
                Title = "   " + "EditCodeType".Translate(string.Format("VPIN {0}", code.Position));
            }
            else
                Title = "   " + "NewCodeType".Translate("VPIN");
        }
    }
}
