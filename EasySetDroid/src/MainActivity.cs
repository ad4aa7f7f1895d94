/*
 * Shows one device's settings as scrollable tabs and syncs them with a server and with the device.
 * On creation the device comes from the id passed in the intent. If it has no pending local
 * changes, settings, administrators and active tabs are downloaded first; otherwise the tabs are
 * built from local data at once. Uploading to the device goes through PostChangedData, which
 * starts SyncService and watches its progress broadcasts. Editing the active tabs happens in an
 * ActiveTabsDialog, whose result is posted to the server. Network work runs on the thread pool,
 * and UI updates go back through RunOnUiThread.
 */
using System.Threading;
using System.Linq;
using System.Collections.Generic;

using Android.App;
using Android.Content.PM;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using Android.OS;
using Android.Widget;
using Android.Views;

using Android.Content;
using Android.Support.V7.App;

using ServerConector;
using EasySetDroid.Services;
using EasySetDroid.Utils;

using I18NPortable;
using DeviceStorage;
using Java.Lang;
using System;
using Android.Preferences;

namespace EasySetDroid
{
    [Activity(Label = "Garage doors", Icon = "@drawable/icon", Theme = "@style/MainActivityTheme", MainLauncher = false, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : BaseActivity
    {
        public const string EXTRA_CONFIG_INDEX = "deviceId";

        TabLayout tabLayout;
        ViewPager viewPager;
        ConfigPagerAdapter pagerAdapter;

        public Device Device { get; private set; }

        public List<IDeviceTab> DeviceTabs => pagerAdapter.DeviceTabs;

        public string ActiveTabsString => pagerAdapter.GetActiveTabsString();

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Set our view from the "main" layout resource
            SetContentView(Resource.Layout.Main);

            // A missing extra falls back to 0, which is then used as the device id.
            deviceId = Intent.GetIntExtra(EXTRA_CONFIG_INDEX, 0);

            Device = EasySetApp.Current.DeviceManager.GetDevice(deviceId);

            Title = Device.Name;

            // The download runs only when no local changes are pending, so pending edits are shown
            // as they stand and are not replaced by server values.
            if (!IsDataChanged())
            {
                FetchAllSettingsData();
            }
            else
            {
                SetupToolbar();
            }
        }

        private bool IsDataChanged()
        {
            return EasySetApp.Current.IsDataChanged(deviceId);
        }

        private void LoadingFinished()
        {
            // Hides rather than dismisses, so the same dialog object stays usable.
            progressDialog.Hide();
            SetupToolbar();
        }

        public override void OnLowMemory()
        {
            base.OnLowMemory();
            GC.Collect();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            DisposeTabs();
        }

        private void DisposeTabs()
        {
            pagerAdapter?.Dispose();
            viewPager?.Dispose();
        }

        private void RefreshTabs()
        {
            // The adapter and pager are disposed and then looked up and built again from the
            // current Device, so changed active tabs show up.
            DisposeTabs();
            SetupToolbar();
        }

        private void SetupToolbar()
        {
            var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayShowTitleEnabled(true);

            viewPager = FindViewById<ViewPager>(Resource.Id.viewpager);
            tabLayout = FindViewById<TabLayout>(Resource.Id.sliding_tabs);

            // Either view may be absent from the layout; each setup step runs only when its view
            // exists.
            if (viewPager != null)
            {
                SetupViewPager();
            }

            if (tabLayout != null)
            {
                SetupTabs();
            }
        }

        private void FetchAllSettingsData()
        {
            // Without a network the tabs are built from locally stored data and no download
            // starts.
            if (!NetworkUtils.IsNetworkAvailable(this))
            {
                Toast.MakeText(this, "NoNetworkConnection".Translate(), ToastLength.Short).Show();
                SetupToolbar();
                return;
            }
            ShowProgressDialog(string.Empty, false);

            ThreadPool.QueueUserWorkItem(new WaitCallback(async state =>
            {
                // Set when any settings response has a code other than 200; in that case no
                // settings and no administrators are stored.
                bool serverError = false;
                var rest = new Rest(EasySetApp.Current.AuthToken);
                // The three requests run one after another on a pool thread; each result may be
                // null, and a null result is simply skipped.
                var settings = await rest.GetAllSettings(Device.ID, ServerUrl.GetURLSettingsSegments(Device.Type == (int)DeviceType.GSW2_TORSARIA));

                var admins = await rest.GetTableParameters<AdminJson>("/rest/dev_admin/", Device.ID);
                var activeTabs = await rest.GetActiveTabs(Device.ID);

                if (settings != null)
                {
                    // One failed part is enough to discard the whole settings set, so settings are
                    // stored all together or not at all.
                    if (settings.Any(s => s.ResponseCode != 200))
                    {
                        serverError = true;
                    }
                    else
                    {
                        EasySetApp.Current.UpdateAllSettings(settings);
                    }
                }
                if (serverError)
                {
                    // UI work must return to the main thread; the error dialog closes the activity
                    // when confirmed.
                    RunOnUiThread(() =>
                    {
                        progressDialog.Dismiss();
                        DialogHelper.AlertDialog(this, "Download error", "Server is busy", false, () =>
                        {
                            Finish();
                        });
                    });
                }
                else if (admins != null)
                {
                    EasySetApp.Current.AdminManager.UpdateAdministrators(admins);
                }

                if (activeTabs != null)
                {
                    // Trims every leading and trailing double quote, for example a response of
                    // "abc" in quotes becomes abc, before storing it.
                    activeTabs = activeTabs.Trim('"');
                    EasySetApp.Current.DeviceManager.UpdateActiveTabs(Device.ID, activeTabs);
                    // Reloaded so that SetupToolbar below builds tabs from the updated active-tab
                    // list.
                    Device = EasySetApp.Current.DeviceManager.GetDevice(Device.ID);
                }

                RunOnUiThread(() =>
                {
                    progressDialog.Dismiss();
                    // After a server error the activity is closing through the alert, so no tabs
                    // are built.
                    if (serverError)
                        return;
                    SetupToolbar();

                    ISharedPreferences preference = PreferenceManager.GetDefaultSharedPreferences(this);
                    // A per-device flag in the default shared preferences, keyed by the device id
                    // as text, makes the tab picker open automatically only the first time each
                    // device is loaded.
                    bool activeTabsShown = preference.GetBoolean(Device.ID.ToString(), false);

                    if (!activeTabsShown)
                    {
                        ShowActiveTabsDialog();
                        ISharedPreferencesEditor editor = preference.Edit();
                        editor.PutBoolean(Device.ID.ToString(), true);
                        // Commit writes synchronously, so the flag is stored before this step
                        // ends.
                        editor.Commit();
                    }
                });
            }));
        }

        private void PostChangedData()
        {
            // The receiver is registered before the service is started, so early progress
            // broadcasts are not missed.
            StartMonitorProgress();
            ThreadPool.QueueUserWorkItem(new WaitCallback(state =>
            {
                var intent = new Intent(ApplicationContext, typeof(SyncService));
                intent.PutExtra(EXTRA_CONFIG_INDEX, Device.ID);
                // Goes through the overridden StartService, so the service is also bound and the
                // abort button can reach it.
                this.StartService(intent);
            }));
        }

        private void SetupViewPager()
        {
            pagerAdapter = ConfigPagerAdapter.CreateAdapter(this.SupportFragmentManager, Device);
            viewPager.Adapter = pagerAdapter;
            // Keeps up to nine pages on each side of the current one alive, so tab fragments are
            // not rebuilt while the user swipes.
            viewPager.OffscreenPageLimit = 9;
        }

        private void SetupTabs()
        {
            tabLayout.TabMode = TabLayout.ModeScrollable;
            tabLayout.SetupWithViewPager(viewPager);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.BT_menu, menu);
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    {
                        // With pending changes the user chooses between syncing to the device and
                        // leaving without it.
                        if (IsDataChanged())
                        {
                            DialogHelper.CancelableDialog(this, "SyncWithDevice".Translate(), "ParametersHasChanged".Translate(), () => { PostChangedData(); }, () => Finish());
                        }
                        else
                        {
                            Finish();
                        }
                        return true;
                    }
                case Resource.Id.menu_sync:
                    {
                        PostChangedData();
                        return true;
                    }
                case Resource.Id.menu_edit:
                    {
                        ShowActiveTabsDialog();
                    }
                    // Falls through to the base handler after opening the dialog.
                    break;
            }

            return base.OnOptionsItemSelected(item);
        }

        private void ShowActiveTabsDialog()
        {
            Android.Support.V4.App.FragmentTransaction transaction = SupportFragmentManager.BeginTransaction();
            // Any dialog already shown under the "dialog" tag is removed, so only one tab picker
            // is open at a time.
            Android.Support.V4.App.Fragment tabsDialog = SupportFragmentManager.FindFragmentByTag("dialog");
            if (tabsDialog != null)
                transaction.Remove(tabsDialog);

            transaction.AddToBackStack(null);

            ActiveTabsDialog fragmentDialog = ActiveTabsDialog.NewInstance(Device.ID);
            // Not cancelable, so the dialog closes only through its own controls and DialogClosed
            // fires.
            fragmentDialog.Cancelable = false;
            fragmentDialog.DialogClosed += OnDialogClosed;
            fragmentDialog.Show(transaction, "dialog");
        }

        private void OnDialogClosed(object sender, ActiveTabsDialogEventArgs e)
        {
            // The device is reloaded on every close because the dialog may have stored new active
            // tabs.
            Device = EasySetApp.Current.DeviceManager.GetDevice(Device.ID);
            if (e.DataChanged)
            {
                RefreshTabs();
                // The payload is read after RefreshTabs, so it reflects the new adapter.
                var payload = pagerAdapter.GetActiveTabsString();

                ShowProgressDialog(string.Empty, false);
                ThreadPool.QueueUserWorkItem(new WaitCallback(state =>
                {
                    var rest = new Rest(EasySetApp.Current.AuthToken);
                    // Blocking on Result is done on the pool thread, not the UI thread; a non-null
                    // return is the server's error text.
                    var errorBody = rest.PostActiveTabs(payload, Device.ID).Result;
                    if (errorBody != null)
                    {
                        System.Diagnostics.Debug.WriteLine(errorBody);
                        RunOnUiThread(() => Toast.MakeText(this, "SyncFailed".Translate(errorBody), ToastLength.Long).Show());
                    }
                    // The progress dialog is dismissed whether or not the post failed.
                    RunOnUiThread(() => progressDialog.Dismiss());
                }));
            }
        }
    }
}
