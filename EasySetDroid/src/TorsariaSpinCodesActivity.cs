/*
 * Lists a device's temporary codes for the CodeListActivity base class. CreateIntent packs the
 * device id and five dialog flags as extras. The overridden properties name the edit dialog, code
 * type, request code and the flags handed to it, and the change check goes to TempPinCodeManager.
 * GetItems rebuilds the view model from that manager on each call and maps its active codes to
 * rows. DownloadCodes fills the same manager from the server, so a later GetItems shows the
 * fetched codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using DeviceStorage;
using ServerConector;

namespace EasySetDroid
{
    [Activity(Label = "Garage doors", Icon = "@drawable/icon", Theme = "@style/MainActivityTheme", MainLauncher = false, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class TorsariaSpinCodesActivity : CodeListActivity
    {
        /// <summary>
        /// These extra names must match the keys CreateIntent writes, since DialogOptions hands
        /// them to the base class.
        /// </summary>
        static readonly string[] Options =
        {
            TorsariaSpinCodeDialog.EXTRA_HIDE_OUTPUT, TorsariaSpinCodeDialog.EXTRA_SINGLE_OUTPUT, TorsariaSpinCodeDialog.EXTRA_HIDE_CONFIG_OPTIONS,
            TorsariaSpinCodeDialog.EXTRA_EXTENDED_CODES, TorsariaSpinCodeDialog.EXTRA_SHOW_HOTEL_ACCESS
        };

        SPincodesViewModel _model;

        public static Intent CreateIntent(Context context, int deviceId, bool hideOutput, bool singleOutput, bool hideConfigOptions, bool extendedCodes, bool hotelAccess)
        {
            var intent = new Intent(context, typeof(TorsariaSpinCodesActivity));
            intent.PutExtra(EXTRA_ID, deviceId);
            intent.PutExtra(TorsariaSpinCodeDialog.EXTRA_HIDE_OUTPUT, hideOutput);
            intent.PutExtra(TorsariaSpinCodeDialog.EXTRA_SINGLE_OUTPUT, singleOutput);
            intent.PutExtra(TorsariaSpinCodeDialog.EXTRA_HIDE_CONFIG_OPTIONS, hideConfigOptions);
            intent.PutExtra(TorsariaSpinCodeDialog.EXTRA_EXTENDED_CODES, extendedCodes);
            intent.PutExtra(TorsariaSpinCodeDialog.EXTRA_SHOW_HOTEL_ACCESS, hotelAccess);
            return intent;
        }

        protected override string TitleKey => "SpinCodes";
        protected override Type DialogType => typeof(TorsariaSpinCodeDialog);
        protected override int CodeType => TorsariaParameterDialog.TYPE_SPIN;
        protected override RequestCodes RequestCode => RequestCodes.TorsariaSpinCode;
        protected override string[] DialogOptions => Options;
        protected override bool IsDataChanged => EasySetApp.Current.TempPinCodeManager.IsDataChanged(_deviceId);

        protected override int? GetFirstEmptyId()
        {
            // Null until GetItems has created _model, or when the model reports no empty code.
            return _model?.GetFirstEmpty()?.Id;
        }

        protected override IList<CodeListAdapter.Item> GetItems()
        {
            _model = new SPincodesViewModel(EasySetApp.Current.TempPinCodeManager, _deviceId, _extendedCodes);
            // Extended codes are labelled "PIN" and others "SPIN", so a code at position 3 shows
            // as "SPIN 3".
            var codeType = _extendedCodes ? "PIN" : "SPIN";
            return _model.ActiveCodes.Select(code => new CodeListAdapter.Item
            {
                Id = code.Id,
                Name = string.Format("{0} {1}", codeType, code.Position),
                User = _model.GetCodeUserStr(code),
                Value = _model.GetCodeValueStr(code),
                Notify = code.Notify
            }).ToList();
        }

        protected override void ResetCode(int codeId)
        {
            // Acts on the _model built by the latest GetItems call.
            _model.ResetCode(_model.GetById(codeId));
        }

        protected override async Task DownloadCodes(Device device)
        {
            // Devices with the extended PIN structure read /rest/dev_pin/ and others read
            // /rest/dev_pin_temp/; both are decoded as TempPincodeJson.
            var table = FWUtils.HasExtendedPinsVpinsStructure(device) ? "/rest/dev_pin/" : "/rest/dev_pin_temp/";
            var codes = await new Rest(EasySetApp.Current.AuthToken).GetTableParameters<TempPincodeJson>(table, _deviceId);
            // GetList gives null on an HTTP failure, so a failed download leaves the stored codes
            // as they were.
            if (codes != null)
                EasySetApp.Current.TempPinCodeManager.UpdatePinCodes(codes, device);
        }
    }
}
