/*
 * Opens the PIN code editor as a tabbed dialog. After base.OnCreate has read the device id, code
 * id and edit flag, it passes them to the pager adapter together with the code range from the
 * intent. The title is set from the edit flag.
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
    [Activity(Label = "   New PIN code", Icon = "@drawable/icon", Theme = "@style/MainActivityTheme", MainLauncher = false, ScreenOrientation = ScreenOrientation.Portrait)]
    public class TorsariaPinCodeDialog : TorsariaParameterDialog
    {
        /// <summary>
        /// Key for an int array range. TorsariaPinCodesActivity sends {1, PinCodesCount}, for
        /// example {1, 50}, and a missing extra yields null.
        /// </summary>
        public const string EXTRA_CODE_RANGE = "range";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            
            base.OnCreate(savedInstanceState);
            
            var codeRange = Intent.GetIntArrayExtra(EXTRA_CODE_RANGE);
            SetupTabs(new TorsariaPinCodePagerAdapter(SupportFragmentManager, _deviceId, TYPE_PIN, _parameterId, codeRange));
            if (_edit)
            {
                var code = EasySetApp.Current.PinCodeManager.GetCode(_parameterId);
                Title = "   " + "EditCodeType".Translate("PIN");
            }
            else
                Title = "   " + "NewCodeType".Translate("PIN");
        }
    }
}
