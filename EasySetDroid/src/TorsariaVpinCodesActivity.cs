/*
 * Lists a device's video codes (VPIN) for the CodeListActivity base class, backed by
 * VideoPinCodeManager. CreateIntent packs the device id and three dialog flags. GetItems rebuilds
 * VideoPinCodesModel on each call and maps its active codes to rows labelled "VPIN" plus the
 * position. DownloadCodes refreshes the manager from the server.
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
    public class TorsariaVpinCodesActivity : CodeListActivity
    {
        /// <summary>
        /// Must match the extra keys CreateIntent writes; this screen passes no single-output or
        /// hotel-access flag.
        /// </summary>
        static readonly string[] Options =
        {
            TorsariaVpinCodeDialog.EXTRA_HIDE_OUTPUT, TorsariaVpinCodeDialog.EXTRA_HIDE_CONFIG_OPTIONS, TorsariaVpinCodeDialog.EXTRA_EXTENDED_CODES
        };

        VideoPinCodesModel _model;

        public static Intent CreateIntent(Context context, int deviceId, bool hideOutput, bool hideConfigOptions, bool extendedCodes)
        {
            var intent = new Intent(context, typeof(TorsariaVpinCodesActivity));
            intent.PutExtra(EXTRA_ID, deviceId);
            intent.PutExtra(TorsariaVpinCodeDialog.EXTRA_HIDE_OUTPUT, hideOutput);
            intent.PutExtra(TorsariaVpinCodeDialog.EXTRA_HIDE_CONFIG_OPTIONS, hideConfigOptions);
            intent.PutExtra(TorsariaVpinCodeDialog.EXTRA_EXTENDED_CODES, extendedCodes);
            return intent;
        }

        protected override string TitleKey => "VideoCodes";
        protected override Type DialogType => typeof(TorsariaVpinCodeDialog);
        protected override int CodeType => TorsariaParameterDialog.TYPE_VPIN;
        protected override RequestCodes RequestCode => RequestCodes.VideoCode;
        protected override string[] DialogOptions => Options;
        protected override bool IsDataChanged => EasySetApp.Current.VideoPinCodeManager.IsDataChanged(_deviceId);

        protected override int? GetFirstEmptyId()
        {
            // Null until GetItems has run, or when no code slot is empty.
            return _model?.GetFirstEmpty()?.Id;
        }

        protected override IList<CodeListAdapter.Item> GetItems()
        {
            // A new model is built on every call, so ResetCode below acts on the model behind the
            // latest list.
            _model = new VideoPinCodesModel(EasySetApp.Current.VideoPinCodeManager, _deviceId, _extendedCodes);
            return _model.ActiveCodes.Select(code => new CodeListAdapter.Item
            {
                Id = code.Id,
                Name = string.Format("VPIN {0}", code.Position),
                User = _model.GetCodeUserStr(code),
                Value = _model.GetCodeValueStr(code),
                Notify = code.Notify
            }).ToList();
        }

        protected override void ResetCode(int codeId)
        {
            _model.ResetCode(_model.GetById(codeId));
        }

        protected override async Task DownloadCodes(Device device)
        {
            var codes = await new Rest(EasySetApp.Current.AuthToken).GetVideoCodes(_deviceId);
            // A null result, which GetList gives on an HTTP failure, skips the update and keeps
            // the stored codes.
            if (codes != null)
                EasySetApp.Current.VideoPinCodeManager.UpdatePinCodes(codes, device);
        }
    }
}
