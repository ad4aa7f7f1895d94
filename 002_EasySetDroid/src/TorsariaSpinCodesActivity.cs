using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using DeviceStorage;
using I18NPortable;
using ServerConector;
using com.refractored.fab;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace EasySetDroid
{
    [Activity(Label = "Garage doors", Icon = "@drawable/icon", Theme = "@style/MainActivityTheme", MainLauncher = false, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class TorsariaSpinCodesActivity : AppCompatActivity
    {
        public const string EXTRA_ID = "deviceId";

        static readonly string[] DialogOptions =
        {
            TorsariaSpinCodeDialog.EXTRA_HIDE_OUTPUT, TorsariaSpinCodeDialog.EXTRA_SINGLE_OUTPUT, TorsariaSpinCodeDialog.EXTRA_HIDE_CONFIG_OPTIONS,
            TorsariaSpinCodeDialog.EXTRA_EXTENDED_CODES, TorsariaSpinCodeDialog.EXTRA_SHOW_HOTEL_ACCESS
        };

        int _deviceId;
        bool _extendedCodes;
        RecyclerView _recyclerView;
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

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.TorsariaPinCodesPage);
            _deviceId = Intent.GetIntExtra(EXTRA_ID, 0);
            _extendedCodes = Intent.GetBooleanExtra(TorsariaSpinCodeDialog.EXTRA_EXTENDED_CODES, false);
            Title = "SpinCodes".Translate();

            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayShowTitleEnabled(true);

            _recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerView);
            _recyclerView.SetLayoutManager(new LinearLayoutManager(_recyclerView.Context));

            if (!EasySetApp.Current.TempPinCodeManager.IsDataChanged(_deviceId))
                FetchCodes();
            else
                SetAdapter();

            FindViewById<FloatingActionButton>(Resource.Id.fab_add_X).Click += delegate
            {
                var code = _model?.GetFirstEmpty();
                if (code != null)
                {
                    ShowCodeDialog(code.Id, false);
                    return;
                }
                Toast.MakeText(this, "CodesFull".Translate(), ToastLength.Short).Show();
            };
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (requestCode == (int)RequestCodes.TorsariaSpinCode && resultCode == Result.Ok)
            {
                SetAdapter();
            }
        }

        public void ShowCodeDialog(int codeId, bool edit)
        {
            var intent = new Intent(this, typeof(TorsariaSpinCodeDialog));
            intent.PutExtra(TorsariaParameterDialog.EXTRA_ID, _deviceId);
            intent.PutExtra(TorsariaParameterDialog.EXTRA_CODE_ID, codeId);
            intent.PutExtra(TorsariaParameterDialog.EXTRA_EDIT, edit);
            intent.PutExtra(TorsariaParameterDialog.EXTRA_TYPE, TorsariaParameterDialog.TYPE_SPIN);
            foreach (var option in DialogOptions)
            {
                intent.PutExtra(option, Intent.GetBooleanExtra(option, false));
            }
            StartActivityForResult(intent, (int)RequestCodes.TorsariaSpinCode);
        }

        void SetAdapter()
        {
            _model = new SPincodesViewModel(EasySetApp.Current.TempPinCodeManager, _deviceId, _extendedCodes);
            var codeType = _extendedCodes ? "PIN" : "SPIN";
            var items = _model.ActiveCodes.Select(code => new CodeListAdapter.Item
            {
                Id = code.Id,
                Name = string.Format("{0} {1}", codeType, code.Position),
                User = _model.GetCodeUserStr(code),
                Value = _model.GetCodeValueStr(code),
                Notify = code.Notify
            }).ToList();
            _recyclerView.SetAdapter(new CodeListAdapter(items, id => ShowCodeDialog(id, true), id =>
            {
                _model.ResetCode(_model.GetById(id));
                SetAdapter();
            }));
        }

        void FetchCodes()
        {
            var dlg = DialogHelper.CreateProgressDialog(this, "PleaseWait".Translate());
            dlg.Show();
            ThreadPool.QueueUserWorkItem(async t =>
            {
                var device = EasySetApp.Current.DeviceManager.GetDevice(_deviceId);
                var table = FWUtils.HasExtendedPinsVpinsStructure(device) ? "/rest/dev_pin/" : "/rest/dev_pin_temp/";
                var codes = await new Rest(EasySetApp.Current.AuthToken).GetTableParameters<TempPincodeJson>(table, _deviceId);
                if (codes != null)
                    EasySetApp.Current.TempPinCodeManager.UpdatePinCodes(codes, device);

                RunOnUiThread(() =>
                {
                    dlg.Dismiss();
                    SetAdapter();
                });
            });
        }
    }
}
