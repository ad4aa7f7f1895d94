/*
 * Shows a device's PIN codes in a swipeable list and opens the PIN dialog to add or edit one. When
 * the local data is not marked changed, OnCreate fetches PIN and SPIN codes from the server on a
 * pool thread and stores them in PinCodeManager; otherwise it uses the local data. Both paths end
 * in SetAdapter, which fixes the code range from the device and builds the adapter over a view
 * model. The adapter reads rows from the view model's ActiveCodes, calls back into the activity to
 * open the dialog, and resets codes on delete. A confirmed dialog result rebuilds the view model
 * so edits show.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidSwipeLayout;
using AndroidSwipeLayout.Adapters;
using AndroidSwipeLayout.Implements;
using AndroidViewAnimations;
using DeviceStorage;
using I18NPortable;
using Java.Lang;
using Newtonsoft.Json;
using ServerConector;
using Exception = System.Exception;
using Object = Java.Lang.Object;
using Result = Android.App.Result;
using Toolbar = Android.Support.V7.Widget.Toolbar;
using Android.Support.V7.Widget;
using Android.Support.V7.App;
using com.refractored.fab;
using ServerConnector;

namespace EasySetDroid
{
    [Activity(Label = "Garage doors", Icon = "@drawable/icon", Theme = "@style/MainActivityTheme", MainLauncher = false, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class TorsariaPinCodesActivity : AppCompatActivity
    {

        public const string EXTRA_ID = "deviceId";

        int _deviceId;

        /// <summary>
        /// Code range {first, last}, set in SetAdapter; it stays null until SetAdapter has run.
        /// </summary>
        int[] _range;

        Device _device;

        RecyclerView _recyclerView;

        TorsariaPinCodeAdapter _adapter;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.TorsariaPinCodesPage);
            _deviceId = Intent.GetIntExtra(EXTRA_ID, 0);
            _device = EasySetApp.Current.DeviceManager.GetDevice(_deviceId);
            Title = "PinAccessCodes".Translate();
            SetupToolbar();
            SetupRecyclerView();

            // When the manager reports changed data for this device, the local codes are shown as
            // they are; otherwise they are loaded from the server first.
            if (!EasySetApp.Current.PinCodeManager.IsDataChanged(_deviceId))
                FetchCodes();
            else
                SetAdapter();

            FindViewById<FloatingActionButton>(Resource.Id.fab_add_X).Click += delegate
            {
                // The add button opens the dialog in new mode for the first empty code in the
                // range. When none is empty it only shows a toast.
                var code = new PincodesViewModel(EasySetApp.Current.PinCodeManager, _deviceId, _range).GetFirstEmpty();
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
            // A cancelled dialog changes nothing, so the list is left as it is.
            if (resultCode == Result.Canceled)
            {
                return;
            }

            if (requestCode == (int)RequestCodes.TorsariaPinCode)
            {
                // A new view model is built so the list reads the manager's current codes.
                _adapter.ReloadAdapter(new PincodesViewModel(EasySetApp.Current.PinCodeManager, _deviceId, _range));
            }
        }

        public void ShowCodeDialog(int codeId, bool edit)
        {
            var intent = new Intent(this, typeof(TorsariaPinCodeDialog));
            intent.PutExtra(EXTRA_ID, _deviceId);
            intent.PutExtra(TorsariaParameterDialog.EXTRA_CODE_ID, codeId);
            intent.PutExtra(TorsariaParameterDialog.EXTRA_EDIT, edit);
            intent.PutExtra(TorsariaParameterDialog.EXTRA_TYPE, TorsariaParameterDialog.TYPE_PIN);
            // The range is passed on so the dialog's pages work within the same code positions as
            // this list.
            intent.PutExtra(TorsariaPinCodeDialog.EXTRA_CODE_RANGE, _range);

            StartActivityForResult(intent, (int)RequestCodes.TorsariaPinCode);
        }

        void SetupToolbar()
        {
            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayShowTitleEnabled(true);
        }

        void SetupRecyclerView()
        {
            _recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerView);
            _recyclerView.SetLayoutManager(new LinearLayoutManager(_recyclerView.Context));
        }

        void SetAdapter()
        {
            // Each call replaces the adapter, and the old one is disposed first.
            if (_adapter != null)
                _adapter.Dispose();
            // For example, PinCodesCount 50 gives the range {1, 50}. The view model and the add
            // button both use this range.
            _range = new [] { 1, _device.PinCodesCount };
            var data = new PincodesViewModel(EasySetApp.Current.PinCodeManager, _deviceId, _range);
            _adapter = new TorsariaPinCodeAdapter(this, data, _deviceId);
            _recyclerView.SetAdapter(_adapter);
        }



        void FetchCodes()
        {
            var dlg = DialogHelper.CreateProgressDialog(this, "PleaseWait".Translate());
            dlg.Show();
            // Both requests run off the UI thread. Type 2 asks for SPIN codes, which are stored
            // with type 2; plain PINs are stored with type 1.
            ThreadPool.QueueUserWorkItem(async t =>
            {
                var rest = new Rest(EasySetApp.Current.AuthToken);
                var pinCodes = await rest.GetPincodes(_deviceId);
                var spinCodes = await rest.GetPincodes(_deviceId, type: 2);
 
                // A null result leaves that type's stored codes untouched, and the list is still
                // built from whatever the manager holds.
                if (pinCodes != null)
                    EasySetApp.Current.PinCodeManager.UpdatePinCodes(pinCodes, 1);
                if (spinCodes != null)
                    EasySetApp.Current.PinCodeManager.UpdatePinCodes(spinCodes, 2);

                // Dismissing the dialog and building the adapter touch views, so both go back to
                // the UI thread.
                RunOnUiThread(() =>
                {
                    dlg.Dismiss();
                    SetAdapter();
                });
            });
        }
    }


    /// <summary>
    /// Binds ActiveCodes rows to swipe rows. Tapping a row opens the edit dialog, a long press asks
    /// before deleting, and swiping a row open shows a confirm button that deletes at once.
    /// </summary>
    public class TorsariaPinCodeAdapter : RecyclerSwipeAdapter
    {
        class ViewHolder : RecyclerView.ViewHolder
        {
            public View _mainView { get; set; }
            public SwipeLayout SwipeLayout { get; set; }
            public TextView TextName { get; set; }
            public TextView TextUser { get; set; }
            public TextView TextValue { get; set; }
            public ImageView ImageNotif { get; set; }
            public Button ButtonDelete { get; set; }
            public ViewHolder(View itemView) : base(itemView)
            {
                _mainView = itemView;
                SwipeLayout = itemView.FindViewById<SwipeLayout>(Resource.Id.swipe_layout);
                TextName = itemView.FindViewById<TextView>(Resource.Id.textViewName);
                TextUser = itemView.FindViewById<TextView>(Resource.Id.textViewUser);
                TextValue = itemView.FindViewById<TextView>(Resource.Id.textViewValue);
                ImageNotif = itemView.FindViewById<ImageView>(Resource.Id.img_notif);
                ButtonDelete = itemView.FindViewById<Button>(Resource.Id.buttonDeleteX);
                itemView.FindViewById<TextView>(Resource.Id.tv_swipe_delete_label).Text = "DeleteQuestion".Translate();
                ButtonDelete.Text = "Yes".Translate();
            }
        }

        readonly TorsariaPinCodesActivity _activity;


        PincodesViewModel _data;
        int _deviceId;

        public TorsariaPinCodeAdapter(TorsariaPinCodesActivity context, PincodesViewModel data, int deviceId)
        {
            _data = data;
            _deviceId = deviceId;
            _activity = context;
        }

        /// <summary>
        /// The row count follows the view model's ActiveCodes, which ReloadAdapter replaces.
        /// </summary>
        public override int ItemCount => _data.ActiveCodes.Count;

        public override int GetSwipeLayoutResourceId(int p0)
        {
            return Resource.Id.swipe_layout;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            var holder = (ViewHolder)viewHolder;

            // The current position is stored in the tags because the click handlers are attached
            // once per holder in OnCreateViewHolder. They must read the row the holder shows now.
            holder.ItemView.Tag = position;
            holder.ButtonDelete.Tag = position;
            var code = _data.ActiveCodes[position];

            holder.TextName.Text = $"PIN {code.Position}";
            holder.TextUser.Text = _data.IsNameSet(code) ? code.Name : "NotSet".Translate();
            holder.TextValue.Text = code.Pin.ToString();
            holder.ImageNotif.Visibility = code.Notify ? ViewStates.Visible : ViewStates.Invisible;
            // A recycled row may have been left swiped open, so it is closed without animation
            // before the item manager rebinds it.
            holder.SwipeLayout.Close(false);
            MItemManager.BindView(holder.ItemView, position);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int position)
        {
            var layout = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.TorsariaPinCodeItem, parent, false);
            SetupLayout(layout);
            var holder = new ViewHolder(layout);

            holder.SwipeLayout.SurfaceView.Click += delegate
            {
                // Taps and long presses are ignored while the row is swiped open.
                if (MItemManager.IsOpen(holder.AdapterPosition))
                    return;

                var position = (int)holder.ItemView.Tag;

                var id = _data.ActiveCodes[position].Id;
                _activity.ShowCodeDialog(id, true);
            };
            holder.SwipeLayout.SurfaceView.LongClick += delegate
            {
                if (MItemManager.IsOpen(holder.AdapterPosition))
                    return;
                var pos = (int)holder.ItemView.Tag;
                DialogHelper.CancelableDialog(holder.SwipeLayout.Context, "Delete".Translate(),
                    "ConfirmCodeDelete".Translate(), () =>
                    {
                        DeleteCode(holder, pos);
                    });
            };
            holder.SwipeLayout.SetShowMode(SwipeLayout.ShowMode.LayDown);
            holder.SwipeLayout.Opened += (sender, e) =>
            {
                YoYo.With(Techniques.Tada).Duration(500).Delay(100).PlayOn(e.Layout.FindViewById(Resource.Id.swipe_layout_frame));
            };
            holder.ButtonDelete.Click += (sender, e) =>
            {
                // The position comes from the delete button's own tag, set in OnBindViewHolder.
                var position = (int)(sender as Android.Support.V7.Widget.AppCompatButton).Tag;
                DeleteCode(holder, position);
            };

            

            return holder;
        }

        public void ReloadAdapter(PincodesViewModel model)
        {
            _data = model;
            NotifyDataSetChanged();
        }



        /// <summary>
        /// The swipe layout is dropped from the item manager before the code is reset. After
        /// ResetCode, the row at pos is removed and rows from pos on are rebound, so their tags
        /// match their new positions; for example, deleting row 2 rebinds rows 2 onward.
        /// </summary>
        void DeleteCode(ViewHolder holder, int pos)
        {
            MItemManager.RemoveShownLayouts(holder.SwipeLayout);
            var code = _data.ActiveCodes[pos];

            _data.ResetCode(code);
            NotifyItemRemoved(pos);
            NotifyItemRangeChanged(pos, _data.ActiveCodes.Count);
            MItemManager.CloseAllItems();
        }

        void SetupLayout(View layout)
        {
            // Hides the row's link button in PIN code rows.
            RelativeLayout linkBtn = layout.FindViewById<RelativeLayout>(Resource.Id.imageView2);
            linkBtn.Visibility = ViewStates.Invisible;
        }
    }

    /// <summary>
    /// Plain holder of one code row's display text and notification flag.
    /// </summary>
    public class ExampleModel
    {
        public string CodeName { get; set; }
        public string UserName { get; set; }
        public string CodeValue { get; set; }
        
        public bool NotifEnabled { get; set; }
    }
}
