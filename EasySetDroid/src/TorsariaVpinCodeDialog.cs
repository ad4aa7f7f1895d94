/*
 * Opens the VPIN code editor as a tabbed dialog. After base.OnCreate reads the device id, code id
 * and edit flag, three intent flags (false when absent) go to the pager adapter, and the title
 * names the mode.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views.InputMethods;
using DeviceStorage;
using I18NPortable;
using ServerConnector;

namespace EasySetDroid
{
    [Activity(Label = "   New VPIN code", Icon = "@drawable/icon", Theme = "@style/MainActivityTheme", MainLauncher = false, ScreenOrientation = ScreenOrientation.Portrait)]
    public class TorsariaVpinCodeDialog : TorsariaParameterDialog
    {
        /// <summary>
        /// Same key strings as the matching extras of TorsariaSpinCodeDialog.
        /// </summary>
        public const string EXTRA_HIDE_OUTPUT = "hideOutput";
        public const string EXTRA_HIDE_CONFIG_OPTIONS = "hideConfigOptions";
        public const string EXTRA_EXTENDED_CODES = "extendedCodes";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var hideOutput = Intent.GetBooleanExtra(EXTRA_HIDE_OUTPUT, false);
            var hideConfigOptions = Intent.GetBooleanExtra(EXTRA_HIDE_CONFIG_OPTIONS, false);
            var extendedCodes = Intent.GetBooleanExtra(EXTRA_EXTENDED_CODES, false);
            SetupTabs(new TorsariaVPinCodePagerAdapter(SupportFragmentManager, _deviceId, TYPE_VPIN, _parameterId, hideOutput, hideConfigOptions, extendedCodes));
            if (_edit)
            {
                // In edit mode the code is read from VideoPinCodeManager; position 7 passes "VPIN
                // 7" as the EditCodeType argument.
                var code = EasySetApp.Current.VideoPinCodeManager.GetCode(_parameterId);
                Title = "   " + "EditCodeType".Translate(string.Format("VPIN {0}", code.Position));
            }
            else
                Title = "   " + "NewCodeType".Translate("VPIN");
        }
    }
}
