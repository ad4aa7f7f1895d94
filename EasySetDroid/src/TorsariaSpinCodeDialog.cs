/*
 * Opens the SPIN code editor as a tabbed dialog whose pages are shaped by five intent flags, each
 * false when absent. base.OnCreate runs first to read the device id, code id and edit flag, and
 * the flags go unchanged to the pager adapter. With extendedCodes the codes are labelled PIN
 * instead of SPIN.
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
    [Activity(Label = "   New SPIN code", Icon = "@drawable/icon", Theme = "@style/MainActivityTheme", MainLauncher = false, ScreenOrientation = ScreenOrientation.Portrait)]
    public class TorsariaSpinCodeDialog : TorsariaParameterDialog
    {
        /// <summary>
        /// Keys for the page flags read in OnCreate. They share their key strings with the matching
        /// extras of TorsariaVpinCodeDialog.
        /// </summary>
        public const string EXTRA_HIDE_OUTPUT = "hideOutput";
        public const string EXTRA_SINGLE_OUTPUT = "singleOutput";
        public const string EXTRA_HIDE_CONFIG_OPTIONS = "hideConfigOptions";
        public const string EXTRA_EXTENDED_CODES = "extendedCodes";
        public const string EXTRA_SHOW_HOTEL_ACCESS = "hotelAccess";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var hideOutput = Intent.GetBooleanExtra(EXTRA_HIDE_OUTPUT, false);
            var singleOutput = Intent.GetBooleanExtra(EXTRA_SINGLE_OUTPUT, false);
            var hideConfigOptions = Intent.GetBooleanExtra(EXTRA_HIDE_CONFIG_OPTIONS, false);
            var extendedCodes = Intent.GetBooleanExtra(EXTRA_EXTENDED_CODES, false);
            var showHotelAccess = Intent.GetBooleanExtra(EXTRA_SHOW_HOTEL_ACCESS, false);
            // The label feeds the title. Editing position 3 passes "SPIN 3" (or "PIN 3" with
            // extendedCodes) to the EditCodeType translation, and a new code passes just the
            // label.
            var codeType = extendedCodes ? "PIN" : "SPIN";
            SetupTabs(new TorsariaSPinCodePagerAdapter(SupportFragmentManager, _deviceId, TYPE_SPIN, _parameterId,
                hideOutput, singleOutput,
                hideConfigOptions, extendedCodes, showHotelAccess));
            if (_edit)
            {
                // In edit mode the code is read from TempPinCodeManager to get its position.
                var code = EasySetApp.Current.TempPinCodeManager.GetCode(_parameterId);
                Title = "   " + "EditCodeType".Translate(string.Format("{0} {1}", codeType, code.Position));
            }
            else
                Title = "   " + "NewCodeType".Translate(codeType == null ? "" : codeType);
        }
    }
}
