/*
 * Shows and edits the intercom groups of one device. OnCreate reads the device id from the
 * launching intent, then either builds the list adapter straight from the group manager or first
 * fetches the groups from the server on a pool thread and builds it when that finishes. Phone rows
 * call back into OnCallNumber, which opens a phone entry dialog and can hand off to the system
 * contact picker. The picked number comes back through OnActivityResult, which relies on the group
 * kept in _selectedGroup and on the request code to choose the phone slot. The save menu item
 * starts the group sync service for the same device id.
 */
using Android.Support.V7.App;
using Android.OS;
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Content.PM;
using Android.Support.V7.Widget;
using Android.Content;
using Android.Text;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using DeviceStorage;
using ServerConector;
using System;
using I18NPortable;

namespace EasySetDroid
{
    [Activity(Label = "Intercom groups", Theme = "@style/MainActivityTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class IntercomGroupsActivity : BaseActivity
    {
        /// <summary>
        /// Intent extra key for the device id; PostAllChanges passes the id to the sync service
        /// under this same key.
        /// </summary>
        public const string EXTRA_ID = "deviceId";

        /// <summary>
        /// Current list adapter; replaced and disposed by SetAdapter, and used by the phone dialog
        /// and the contact result to write numbers into groups.
        /// </summary>
        private IntercomGroupsAdapter _adapter;
        /// <summary>
        /// Group whose phone row was tapped last; kept in a field because the contact picker result
        /// arrives later in OnActivityResult carrying only the request code.
        /// </summary>
        private IntercomGroup _selectedGroup;
        private ListView _lv;


        /// <summary>
        /// Looked up through the device manager on each access, so it reflects deviceId as it is at
        /// the time of the call.
        /// </summary>
        private Device Device { get { return EasySetApp.Current.DeviceManager.GetDevice(deviceId); } }
        /// <summary>
        /// Builds a new list from the group manager on each access; SetAdapter hands that list to
        /// the adapter, so the adapter holds its own list instance.
        /// </summary>
        private IList<IntercomGroup> Groups { get { return EasySetApp.Current.GroupManager.GetAll(deviceId).ToList(); } }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.IntercomGroups);
            Title = "IntercomGroups".Translate();

            var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            _lv = FindViewById<ListView>(Resource.Id.lvGroups);

            // Defaults to 0 when the extra is absent; it must be set before Device or Groups are
            // read.
            deviceId = Intent.GetIntExtra(EXTRA_ID, 0);

            // When the group manager reports changed data for this device, the stored groups are
            // shown as they are; otherwise they are loaded from the server first.
            if (EasySetApp.Current.GroupManager.IsDataChanged(deviceId))
            {
                SetAdapter();
            }
            else
            {
                FetchGroups();
            }            
        }

        /// <summary>
        /// Disposes any previous adapter, then picks the subclass by device type: SoloAlba devices
        /// get the Alba adapter, every other type gets the LCD layout. Both receive a fresh Groups
        /// list and OnCallNumber as the phone-row callback.
        /// </summary>
        private void SetAdapter()
        {
            if (_adapter != null)
                _adapter.Dispose();

            if (Device.Type == (int)DeviceType.SoloAlba)
                _adapter = new IntercomGroupsAlbaAdapter(this, Groups, OnCallNumber);
            else
                _adapter = new IntercomGroupsLcdAdapter(this, Groups, OnCallNumber);

            _lv.Adapter = _adapter;
        }

        /// <summary>
        /// Runs the REST request on a pool thread behind a progress dialog. A null result leaves
        /// the stored groups untouched, but the dialog is still dismissed and the adapter still
        /// built from what the group manager holds; both steps go through RunOnUiThread because
        /// views may only be touched on the UI thread.
        /// </summary>
        private void FetchGroups()
        {
            var dlg = DialogHelper.CreateProgressDialog(this, "PleaseWait".Translate(), "", true, null);
            dlg.Show();

            ThreadPool.QueueUserWorkItem(async (state) =>
            {
                var data = await new Rest(EasySetApp.Current.AuthToken).GetTableParameters<IntercomGroupJson>("/rest/dev_intercom_lcd/", Device.ID);

                if (data != null)
                    EasySetApp.Current.GroupManager.UpdateGroups(data);

                RunOnUiThread(() => 
                {
                    dlg.Dismiss();
                    SetAdapter();
                });
            });

        }

        /// <summary>
        /// callNumber is one of the GroupCallNumber request codes; it selects which phone slot is
        /// prefilled and written, and it is reused as the request code for the contact picker so
        /// OnActivityResult can route the result to the same slot.
        /// </summary>
        void OnCallNumber(IntercomGroup gr, int callNumber)
        {
            _selectedGroup = gr;

            // Contacts are loaded asynchronously and offered in the entry dialog, which is then
            // shown on the UI thread.
            ContentUtils.GetContactsAsync(this, contacts =>
            {
                var value = "";

                switch (callNumber)
                {
                    case (int)RequestCodes.GroupCallNumber1:
                        value = _selectedGroup.Phone1;
                        break;
                    case (int)RequestCodes.GroupCallNumber2:
                        value = _selectedGroup.Phone2;
                        break;
                    case (int)RequestCodes.GroupCallNumber3:
                        value = _selectedGroup.Phone3;
                        break;
                    // An unknown code leaves the prefill empty.
                    default:
                        break;
                }

                RunOnUiThread(() =>
                    DialogHelper.PhoneEntryDialog(this, "PhoneNumber".Translate(), value, contacts, (button, val) =>
                    {
                        if (button == DialogButtonType.Positive)
                        {
                            // Any code other than number 1 or 2 writes slot 3 here.
                            if (callNumber == (int)RequestCodes.GroupCallNumber1)
                            {
                                _adapter.SetPhoneNumber1(val, _selectedGroup);
                            }
                            else if (callNumber == (int)RequestCodes.GroupCallNumber2)
                            {
                                _adapter.SetPhoneNumber2(val, _selectedGroup);
                            }
                            else
                            {
                                _adapter.SetPhoneNumber3(val, _selectedGroup);
                            }
                        }
                        else if (button == DialogButtonType.Neutral)
                        {
                            // The neutral button hands off to the system contact picker; its
                            // result arrives in OnActivityResult with callNumber as requestCode.
                            StartActivityForResult(new Intent(Intent.ActionPick, Android.Provider.ContactsContract.Contacts.ContentUri), callNumber);
                        }
                    })
                );
            });
        }
      

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // A cancelled pick leaves every group unchanged.
            if (resultCode != Result.Ok)
                return;

            var phone = ContentUtils.GetContactFromResolver(this, data);

            // Request codes outside the three group slots are ignored, and a null or empty phone
            // is never written; the number goes to _selectedGroup, set when the phone row was
            // tapped.
            if (requestCode == (int)RequestCodes.GroupCallNumber1)
            {
                if (!string.IsNullOrEmpty(phone))
                    _adapter.SetPhoneNumber1(phone, _selectedGroup);
            }
            else if(requestCode == (int)RequestCodes.GroupCallNumber2)
            {
                if (!string.IsNullOrEmpty(phone))
                    _adapter.SetPhoneNumber2(phone, _selectedGroup);
            }
            else if (requestCode == (int)RequestCodes.GroupCallNumber3)
            {
                if (!string.IsNullOrEmpty(phone))
                    _adapter.SetPhoneNumber3(phone, _selectedGroup);
            }
           
        }

        /// <summary>
        /// Resets every group through the adapter on a pool thread, then dismisses the dialog and
        /// refreshes the list on the UI thread once that work is done.
        /// </summary>
        void ResetParameters()
        {
            var dlg = DialogHelper.CreateProgressDialog(this, "PleaseWait".Translate(), "", true, null);
            dlg.Show();

            ThreadPool.QueueUserWorkItem(t=> 
            {
                _adapter.ResetAllParameters();

                RunOnUiThread(() =>
                {
                    dlg.Dismiss();
                    _adapter.NotifyDataSetChanged();
                });
            });
        }

     
        #region Menu

        /// <summary>
        /// Home closes the activity and save starts the sync; both return true to mark the item as
        /// handled, while other items go to the base class.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    Finish();
                    break;
                case Resource.Id.action_save:
                    PostAllChanges();
                    break;
                default:
                    return base.OnOptionsItemSelected(item);
            }

            return true;
        }


        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.SaveOnlyMenu, menu);

            return true;
        }
        #endregion


        private void PostAllChanges()
        {
            // The sync service is started from a pool thread with deviceId under EXTRA_ID, so it
            // works on the groups of this device.
            StartMonitorProgress();

            ThreadPool.QueueUserWorkItem(state =>
            {
                var intent = new Intent(ApplicationContext, typeof(Services.SyncGroupsService));
                intent.PutExtra(IntercomGroupsActivity.EXTRA_ID, deviceId);

                StartService(intent);
            });
        }
    }
}
