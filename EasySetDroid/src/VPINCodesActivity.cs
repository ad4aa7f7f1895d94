using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using DeviceStorage;
using FloatingActionButton = com.refractored.fab.FloatingActionButton;
using Android.Support.V7.Widget;
using Android.Support.V7.App;
using Android.Graphics;
using Android.Text;
using I18NPortable;

namespace EasySetDroid
{
    /// <summary>
    /// Lists a device's video PIN codes. New codes and edits go through VideoPinDialog, and deletes
    /// go through VPINCodesAdapter.
    /// </summary>
    [Activity(Label = "Garage doors", Icon = "@drawable/icon", MainLauncher = false, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@style/MainActivityTheme")]
    public class VPINCodesActivity : AppCompatActivity
    {
        public const string EXTRA_ID = "deviceId";
        public const string EXTRA_HIDE_OUTPUTS = "hideOutputs";

        private int _deviceId;
        private RecyclerView _recyclerView;
        private VPINCodesAdapter _adapter;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.VPINCodesActivity);

            _deviceId = Intent.GetIntExtra(EXTRA_ID, 0);

            Title = "VideoCodes".Translate();

            SetupToolbar();

            SetupRecyclerView();

            // Pending local changes are shown as they are, and the server is only queried when
            // nothing is pending.
            if (EasySetApp.Current.VideoPinCodeManager.IsDataChanged(_deviceId))
            {
                SetAdapter();
            }
            else
            {
                FetchCodes();
            }

            FindViewById<FloatingActionButton>(Resource.Id.fab_add).Click += delegate
            {
                // A fresh model is built on each click so the first free slot reflects current
                // data. Null means every slot is used.
                var newCode = new DeviceStorage.VideoPinCodesModel(EasySetApp.Current.VideoPinCodeManager, _deviceId, false).GetFirstEmpty();
                if (newCode != null)
                {
                    // Passing false opens the dialog for a new code rather than an edit.
                    ShowCodeDialog(newCode.Id, false);
                }
                else
                {
                    Toast.MakeText(this, "CodesFull".Translate(), ToastLength.Short).Show();
                }
            };
        }

        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    {
                        Finish();
                        return true;
                    }
                default:
                    break;
            }
            return base.OnOptionsItemSelected(item);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // A cancelled dialog leaves the list as it was.
            if (resultCode == Result.Canceled)
                return;
            if (requestCode == (int)RequestCodes.VideoCode)
            {
                // The adapter instance is kept and only its model is swapped.
                _adapter.ReloadAdapter(new DeviceStorage.VideoPinCodesModel(EasySetApp.Current.VideoPinCodeManager, _deviceId, false));
            }
        }

        /// <summary>
        /// The adapter calls this with edit true, and the add button calls it with false. The
        /// dialog reports back under RequestCodes.VideoCode.
        /// </summary>
        public void ShowCodeDialog(int codeId, bool edit)
        {
            var intent = new Intent(this, typeof(VideoPinDialog));
            intent.PutExtra(EXTRA_ID, _deviceId);
            intent.PutExtra(TorsariaParameterDialog.EXTRA_CODE_ID, codeId);
            intent.PutExtra(TorsariaParameterDialog.EXTRA_EDIT, edit);
            intent.PutExtra(TorsariaParameterDialog.EXTRA_TYPE, (int)ConfigSettingsCodeKind.VIDEO);
            StartActivityForResult(intent, (int)RequestCodes.VideoCode);
        }

        private void SetupToolbar()
        {
            var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayShowTitleEnabled(true);
        }

        private void SetupRecyclerView()
        {
            _recyclerView = FindViewById<RecyclerView>(Resource.Id.recycler_view);
            _recyclerView.SetLayoutManager(new LinearLayoutManager(_recyclerView.Context));
        }

        private void SetAdapter()
        {
            // The old adapter is disposed before a new one is built from a fresh model.
            if (_adapter != null)
            {
                _adapter.Dispose();
            }

            var model = new DeviceStorage.VideoPinCodesModel(EasySetApp.Current.VideoPinCodeManager, _deviceId, false);
            _adapter = new VPINCodesAdapter(this, model);
            _recyclerView.SetAdapter(_adapter);
        }

        private void FetchCodes()
        {
            ProgressDialog dlg = DialogHelper.CreateProgressDialog(this, "PleaseWait".Translate());
            dlg.Show();
            System.Threading.ThreadPool.QueueUserWorkItem(async t =>
            {
                // On a null response the stored codes stay as they were, and the list is still
                // built from local data.
                var pincodes = await new ServerConector.Rest(EasySetApp.Current.AuthToken).GetVideoCodes(_deviceId);
                var device = EasySetApp.Current.DeviceManager.GetDevice(_deviceId);
                if (pincodes != null)
                    EasySetApp.Current.VideoPinCodeManager.UpdatePinCodes(pincodes, device);

                // The dialog and RecyclerView may only be touched on the UI thread.
                RunOnUiThread(() =>
                {
                    dlg.Dismiss();
                    SetAdapter();
                });
            });
        }
    }
}
