/*
 * Base for code-list screens: each subclass names its title, edit screen, code type, request code
 * and forwarded options, and reads, resets and downloads its own codes. OnCreate takes the device
 * id from the intent, then either downloads the codes behind a progress dialog or builds the list
 * from local data. Adding or editing starts the subclass's edit screen for a result. An Ok result
 * with this screen's request code rebuilds the list from GetItems, and so does a confirmed delete
 * after ResetCode.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using DeviceStorage;
using I18NPortable;
using com.refractored.fab;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace EasySetDroid
{
    /// <summary>
    /// A device's list of codes: the codes are downloaded unless there are unsynced changes,
    /// the button adds a code in the first empty slot, tapping a row edits it and a long press deletes it.
    /// </summary>
    public abstract class CodeListActivity : AppCompatActivity
    {
        public const string EXTRA_ID = "deviceId";

        /// <summary>
        /// Device id from the intent, 0 when the extra is missing.
        /// </summary>
        protected int _deviceId;
        /// <summary>
        /// Read from the SPIN dialog's extended-codes extra, false when absent, and left for
        /// subclasses to use.
        /// </summary>
        protected bool _extendedCodes;
        RecyclerView _recyclerView;

        protected abstract string TitleKey { get; }
        protected abstract Type DialogType { get; }
        protected abstract int CodeType { get; }
        protected abstract RequestCodes RequestCode { get; }
        protected abstract string[] DialogOptions { get; }
        protected abstract bool IsDataChanged { get; }
        protected abstract int? GetFirstEmptyId();
        protected abstract IList<CodeListAdapter.Item> GetItems();
        protected abstract void ResetCode(int codeId);
        protected abstract Task DownloadCodes(Device device);

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Every code list shares this layout, which supplies the toolbar, the recycler and the
            // add button looked up below.
            SetContentView(Resource.Layout.TorsariaPinCodesPage);
            _deviceId = Intent.GetIntExtra(EXTRA_ID, 0);
            _extendedCodes = Intent.GetBooleanExtra(TorsariaSpinCodeDialog.EXTRA_EXTENDED_CODES, false);
            Title = TitleKey.Translate();

            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayShowTitleEnabled(true);

            _recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerView);
            _recyclerView.SetLayoutManager(new LinearLayoutManager(_recyclerView.Context));

            // With unsynced local changes, the list is built from local data and nothing is
            // downloaded.
            if (!IsDataChanged)
                FetchCodes();
            else
                SetAdapter();

            FindViewById<FloatingActionButton>(Resource.Id.fab_add_X).Click += delegate
            {
                var codeId = GetFirstEmptyId();
                // Null means no slot is free, so a short toast says the list is full.
                if (codeId != null)
                {
                    ShowCodeDialog(codeId.Value, false);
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
            // Results from other requests or from cancelled dialogs leave the list as it is.
            if (requestCode == (int)RequestCode && resultCode == Result.Ok)
            {
                SetAdapter();
            }
        }

        public void ShowCodeDialog(int codeId, bool edit)
        {
            var intent = new Intent(this, DialogType);
            intent.PutExtra(TorsariaParameterDialog.EXTRA_ID, _deviceId);
            intent.PutExtra(TorsariaParameterDialog.EXTRA_CODE_ID, codeId);
            intent.PutExtra(TorsariaParameterDialog.EXTRA_EDIT, edit);
            intent.PutExtra(TorsariaParameterDialog.EXTRA_TYPE, CodeType);
            // Each option flag this screen was started with is passed on to the edit screen, false
            // when absent.
            foreach (var option in DialogOptions)
            {
                intent.PutExtra(option, Intent.GetBooleanExtra(option, false));
            }
            StartActivityForResult(intent, (int)RequestCode);
        }

        void SetAdapter()
        {
            // A new adapter is built from GetItems each time, so the rows show current local data.
            _recyclerView.SetAdapter(new CodeListAdapter(GetItems(), id => ShowCodeDialog(id, true), id =>
            {
                // Delete clears the code, then rebuilds the list so the rows reflect it.
                ResetCode(id);
                SetAdapter();
            }));
        }

        void FetchCodes()
        {
            var dlg = DialogHelper.CreateProgressDialog(this, "PleaseWait".Translate());
            dlg.Show();
            // The download runs on a pool thread; the dialog and the adapter are touched only back
            // on the UI thread.
            ThreadPool.QueueUserWorkItem(async t =>
            {
                await DownloadCodes(EasySetApp.Current.DeviceManager.GetDevice(_deviceId));

                RunOnUiThread(() =>
                {
                    dlg.Dismiss();
                    SetAdapter();
                });
            });
        }
    }
}
