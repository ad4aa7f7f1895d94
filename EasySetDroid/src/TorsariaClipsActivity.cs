/*
 * Lists one device's user clips in a RecyclerView. When the local clips table has no changes for
 * the device, the table is first downloaded from the server in the background. Otherwise the local
 * data is shown as is. The add button opens the clip editor for the first empty slot, and
 * ShowCodeDialog opens it for a given clip. When the editor returns Ok, the adapter is reloaded
 * with a fresh view model.
 */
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
    public class TorsariaClipsActivity : AppCompatActivity
    {
        /// <summary>
        /// The same key also passes the device id on to the clip dialog.
        /// </summary>
        public const string EXTRA_ID = "deviceId";

        int _deviceId;
        RecyclerView _recyclerView;
        TorsariaClipAdapter _adapter;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.TorsariaPinCodesPage);
            // A missing extra gives device id 0.
            _deviceId = Intent.GetIntExtra(EXTRA_ID, 0);
            Title = "UserClips".Translate();
            SetupToolbar();
            _recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerView);
            _recyclerView.SetLayoutManager(new LinearLayoutManager(_recyclerView.Context));

            // Data is downloaded only when there are no local changes for this device, so pending
            // edits are shown instead of the server copy.
            if (!EasySetApp.Current.ClipsManager.IsDataChanged(_deviceId))
                FetchClips();
            else
                SetAdapter();

            FindViewById<FloatingActionButton>(Resource.Id.fab_add_X).Click += delegate
            {
                // A null result means there is no empty slot left, and the user gets a "codes
                // full" toast.
                var clip = EasySetApp.Current.ClipsManager.GetFirstEmpty(_deviceId);
                if (clip != null)
                {
                    ShowCodeDialog(clip.Id, false);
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
            // Only an Ok result from the clip editor triggers a reload.
            if (requestCode == (int)RequestCodes.TorsariaClip && resultCode == Result.Ok)
            {
                _adapter.ReloadAdapter(new UserClipsViewModel(EasySetApp.Current.ClipsManager, _deviceId));
            }
        }

        /// <summary>
        /// Opens the clip dialog in edit or add mode for the given clip id. Its result returns to
        /// OnActivityResult under the TorsariaClip request code.
        /// </summary>
        public void ShowCodeDialog(int clipId, bool edit)
        {
            var intent = new Intent(this, typeof(TorsariaClipDialog));
            intent.PutExtra(EXTRA_ID, _deviceId);
            intent.PutExtra(TorsariaParameterDialog.EXTRA_CODE_ID, clipId);
            intent.PutExtra(TorsariaParameterDialog.EXTRA_EDIT, edit);
            intent.PutExtra(TorsariaParameterDialog.EXTRA_TYPE, TorsariaParameterDialog.TYPE_CLIP);
            StartActivityForResult(intent, (int)RequestCodes.TorsariaClip);
        }

        void SetupToolbar()
        {
            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayShowTitleEnabled(true);
        }

        void SetAdapter()
        {
            // Any previous adapter is disposed before it is replaced.
            _adapter?.Dispose();
            _adapter = new TorsariaClipAdapter(this, new UserClipsViewModel(EasySetApp.Current.ClipsManager, _deviceId), _deviceId);
            _recyclerView.SetAdapter(_adapter);
        }

        void FetchClips()
        {
            var dlg = DialogHelper.CreateProgressDialog(this, "PleaseWait".Translate());
            dlg.Show();
            // The download runs off the UI thread, while the progress dialog stays shown.
            ThreadPool.QueueUserWorkItem(async t =>
            {
                var clips = await new Rest(EasySetApp.Current.AuthToken).GetTableParameters<UsersJson>("/rest/dev_users/", _deviceId);
                // A null response leaves the local table untouched, but the list is still built
                // from it.
                if (clips != null)
                    EasySetApp.Current.ClipsManager.UpdateClips(clips);

                // The dialog and the views must be touched on the UI thread.
                RunOnUiThread(() =>
                {
                    dlg.Dismiss();
                    SetAdapter();
                });
            });
        }
    }
}
