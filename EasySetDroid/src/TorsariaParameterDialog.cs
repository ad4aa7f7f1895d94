/*
 * Base activity for the tabbed dialogs that add or edit a code. OnCreate inflates the shared
 * layout, reads the device id, code id and edit flag from the intent, and sets up a toolbar with a
 * close icon. Each subclass calls it first and then passes its own pager adapter to SetupTabs.
 * SetupTabs must run before any menu action, because both toolbar actions use _pagerAdapter. Close
 * discards the pages' changes and returns Canceled; Save returns Ok only after the validating
 * pages pass.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using I18NPortable;
using Object = Java.Lang.Object;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace EasySetDroid
{
    public abstract class TorsariaParameterDialog : AppCompatActivity
    {
        protected TorsariaParamPagerAdapter _pagerAdapter;

        public const string EXTRA_ID = "deviceId";

        public const string EXTRA_CODE_ID = "codeId";

        public const string EXTRA_TYPE = "type";

        public const string EXTRA_EDIT = "edit";

        public const int TYPE_PIN = 1;
        public const int TYPE_SPIN = 2;
        public const int TYPE_CLIP = 3;
        public const int TYPE_VPIN = 4;

        protected int _deviceId;
        /// <summary>
        /// Id of the code being edited or added, read from EXTRA_CODE_ID; it is 0 when the extra is
        /// missing.
        /// </summary>
        protected int _parameterId;
        protected bool _edit;

        ProgressDialog _dlg;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.TorsariaPinCodeContent);
            _deviceId = Intent.GetIntExtra(EXTRA_ID, 0);
            _parameterId = Intent.GetIntExtra(EXTRA_CODE_ID, 0);
            _edit = Intent.GetBooleanExtra(EXTRA_EDIT, false);
            SetupToolbar();
        }

        /// <summary>
        /// Pages are checked in order, and the first failure stops the loop. Pages that do not
        /// implement IValidationFragment are skipped, and if none implement it the result stays
        /// false.
        /// </summary>
        protected virtual bool Validate()
        {
            var result = false;
            for (int i = 0; i < _pagerAdapter.Count; i++)
            {
                var fragment = _pagerAdapter.GetItem(i) as IValidationFragment;
                if (fragment != null)
                {
                    result = fragment.Validate();

                    if (!result)
                        break;
                }
            }
            return result;
        }

        public void ShowProgressDialog()
        {
            _dlg = DialogHelper.CreateProgressDialog(this, "Please wait");
            _dlg.Show();
        }

        public void HideProgressDialog()
        {
            // Does nothing when no dialog is shown, and clears _dlg so a second call has no
            // effect.
            if (_dlg != null)
            {
                _dlg.Dismiss();
                _dlg = null;
            }
        }

        void SetupToolbar()
        {
            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayShowTitleEnabled(true);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_close_icon);
        }

        protected void SetupTabs(TorsariaParamPagerAdapter adapter)
        {
            var viewPager = FindViewById<ViewPager>(Resource.Id.viewpager);
            var tabLayout = FindViewById<TabLayout>(Resource.Id.pintab);
            _pagerAdapter = adapter;
            viewPager.Adapter = _pagerAdapter;
            // Keeps up to two pages on each side of the current one alive, so fields on other tabs
            // keep their state while the user switches tabs.
            viewPager.OffscreenPageLimit = 2;
            tabLayout.TabMode = TabLayout.ModeFixed;
            tabLayout.SetupWithViewPager(viewPager);
            // A single-page adapter hides the tab strip.
            tabLayout.Visibility = _pagerAdapter.Count == 1 ? ViewStates.Gone : ViewStates.Visible;
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.save_menu, menu);
            menu.FindItem(Resource.Id.action_save).SetTitle("Save".Translate());
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {

                // The Home button shows the close icon set in SetupToolbar.
                case Android.Resource.Id.Home:
                    _pagerAdapter.DiscardChanges();
                    SetResult(Result.Canceled);
                    Finish();
                    return true;
                case Resource.Id.action_save:
                    // A failed validation keeps the dialog open. This method writes no data
                    // itself; it only reports Ok to the caller's OnActivityResult.
                    if (!Validate())
                        return true;
                    SetResult(Result.Ok);
                    Finish();
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }


    }
}
