/*
 * Shows the caller-ID clips of one device, lets the user change each clip's phone number, and
 * starts a sync of the changes. The device id comes from the intent extra. The list is either
 * reloaded from the server or built straight from the shared clips manager. Picking a number is a
 * chain of calls. A row click stores the clip in selectedClip and loads the contacts off the UI
 * thread. It then opens a phone dialog. That dialog either sets the value directly or opens the
 * system contact picker, whose result arrives in OnActivityResult and is applied to the same
 * stored clip. Saving hands the device id to SyncUserClipsService.
 */
using System;
using System.Threading;
using Android;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using DeviceStorage;
using I18NPortable;
using Java.Lang;
using EasySetDroid.Services;
using ServerConector;
using Exception = System.Exception;
using Uri = Android.Net.Uri;

namespace EasySetDroid
{
    [Activity(Label = "User clips", Theme = "@style/MainActivityTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class UserClipsActivity : BaseActivity
    {
        UserClipsAdapter adapter;

        /// <summary>
        /// Set on row click and read later by the dialog and picker callbacks, so it must outlive
        /// the activity round trip to the picker.
        /// </summary>
        Userclip selectedClip;
        UserClipsViewModel vm;

        ListView lv;

        public const string EXTRA_ID = "deviceId";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.user_clips);

            Title = "UserClips".Translate();

            // Missing extra gives device id 0.
            deviceId = Intent.GetIntExtra(EXTRA_ID, 0); 
            var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            lv = FindViewById<ListView>(Resource.Id.lv);
            // When the manager reports no changed data for this device, clips are fetched from the
            // server and the adapter is built after the fetch; otherwise the adapter is built at
            // once from the manager's current data.
            if(! EasySetApp.Current.ClipsManager.IsDataChanged(deviceId)) { 
                FetchUserClips();
                return;
            }

            SetAdapter();
        }

        /// <summary>
        /// Builds a fresh view model and adapter each time, disposing the old adapter first,
        /// because the adapter computes its section index only in its constructor.
        /// </summary>
        void SetAdapter() { 
        
            vm = new UserClipsViewModel(EasySetApp.Current.ClipsManager, deviceId);
            adapter?.Dispose();
            adapter = new UserClipsAdapter(this, vm, OnUserClipClick);
            lv.Adapter = adapter;
            
        }
        
        private void FetchUserClips()
        {
 
            var dlg = DialogHelper.CreateProgressDialog(this, "PleaseWait".Translate(), "", true, null);
            dlg.Show();
            ThreadPool.QueueUserWorkItem(async t =>
                                         {
                                             var rest = new Rest(EasySetApp.Current.AuthToken);
                                             // Runs on a pool thread; a null result leaves the
                                             // manager's clips unchanged.
                                             var clips = await rest.GetTableParameters<UsersJson>("/rest/dev_users/", deviceId);
                                             if (clips != null)
                                                 EasySetApp.Current.ClipsManager.UpdateClips(clips);

                                             // The adapter is rebuilt even when the fetch returned
                                             // null, showing whatever the manager already holds.
                                             RunOnUiThread(() =>
                                                          {   dlg.Dismiss();
                                                              SetAdapter();
                                                         });
                                         }
            );

 
        }
 
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Only picker results started from OnDialogCallBack carry this request code; a
            // cancelled pick is ignored.
            if (requestCode == (int)RequestCodes.UserClip && resultCode == Result.Ok)
            {
                var phone = ContentUtils.GetContactFromResolver(this, data);
                // An empty result means the contact had no phone, so the clip keeps its old value.
                if (! string.IsNullOrEmpty(phone))
                    adapter.SetUserClipValue(selectedClip, phone);
            }

        }

        private void OnUserClipClick(Userclip clip)
        {
            selectedClip = clip;
            // The contact list is gathered off the UI thread, then the dialog is shown back on it
            // with the clip's current number prefilled.
            ContentUtils.GetContactsAsync(this, contacts =>
                                                {
                                                    RunOnUiThread(() =>
                                                                  {
                                                                      DialogHelper.PhoneEntryDialog(this, "EnterPhoneNumber".Translate(), selectedClip.PhoneNumber, contacts, OnDialogCallBack);
                                                                  });
                                                });
        }

        /// <summary>
        /// Neutral opens the system contact picker and defers the value to OnActivityResult;
        /// Positive applies the typed number; any other button changes nothing.
        /// </summary>
        private void OnDialogCallBack(DialogButtonType button, string phoneNumber)
        {
            if (button == DialogButtonType.Neutral)
            {
                StartActivityForResult(new Intent(Intent.ActionPick, ContactsContract.Contacts.ContentUri), (int)RequestCodes.UserClip);
                return;
            }
            if (button == DialogButtonType.Positive)
                adapter.SetUserClipValue(selectedClip, phoneNumber);

        }

        void ResetParameters() { 
         
            var dlg = DialogHelper.CreateProgressDialog(this, "PleaseWait".Translate(), "", true, null);
            dlg.Show();
            // The reset runs on a pool thread, and the list refresh is posted back to the UI
            // thread after it.
            ThreadPool.QueueUserWorkItem( t => {


                adapter.ResetAllParameters();
                RunOnUiThread(() => {
                    dlg.Dismiss();
                    adapter.NotifyDataSetChanged();
                } );

            });

        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home :
                    Finish();                  
                    return true;

                // Save sends every change for this device through the sync service.
                case Resource.Id.save:
                    PostAllChanges();
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }




        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.send01_menu, menu);
            return true;
        }

        private void PostAllChanges()
        {

            // Progress monitoring is started before the service so its progress can be tracked.
            StartMonitorProgress();

            ThreadPool.QueueUserWorkItem(state =>
                                         {
                                             var intent = new Intent(this.ApplicationContext, typeof(SyncUserClipsService));
                                             intent.PutExtra(EXTRA_ID, deviceId);
                                             StartService(intent);
                                         }
            );
        }
     
    }
}
