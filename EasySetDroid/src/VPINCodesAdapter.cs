/*
 * Feeds a RecyclerView with the active video codes of a VideoPinCodesModel, one swipeable row
 * each. Row handlers are attached once per view holder, and each bind stores the row's current
 * position in view tags for those handlers to read. A tap opens the activity's code dialog. A
 * confirmed long press or the swipe's delete button resets the code and refreshes the rows after
 * it. ReloadAdapter swaps in a new model and redraws every row.
 */
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using AndroidSwipeLayout;
using AndroidSwipeLayout.Adapters;
using AndroidViewAnimations;
using DeviceStorage;
using I18NPortable;

namespace EasySetDroid
{
    public class VPINCodesAdapter : RecyclerSwipeAdapter
    {
        class ViewHolder : RecyclerView.ViewHolder
        {
            public SwipeLayout SwipeLayout { get; set; }
            public TextView TextName { get; set; }
            public TextView TextUser { get; set; }
            public TextView TextValue { get; set; }
            public ImageView ImageNotif { get; set; }
            public Button ButtonDelete { get; set; }
            public ViewHolder(View itemView) : base(itemView)
            {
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

        readonly VPINCodesActivity _activity;
        VideoPinCodesModel _data;

        public VPINCodesAdapter(VPINCodesActivity context, VideoPinCodesModel data)
        {
            _activity = context;
            _data = data;
        }

        public override int ItemCount => _data.ActiveCodes.Count;

        public override int GetSwipeLayoutResourceId(int p0)
        {
            return Resource.Id.swipe_layout;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            var holder = (ViewHolder)viewHolder;
            // Handlers set in OnCreateViewHolder outlive rebinding, so they read the position from
            // these tags rather than capturing it.
            holder.ItemView.Tag = position;
            holder.ButtonDelete.Tag = position;
            var code = _data.ActiveCodes[position];

            holder.TextName.Text = $"VPIN {code.Position}";
            holder.TextUser.Text = _data.IsNameSet(code) ? code.Name : "NotSet".Translate();
            holder.TextValue.Text = code.Pin;
            holder.ImageNotif.Visibility = code.Notify ? ViewStates.Visible : ViewStates.Invisible;
            // A recycled view may still show the swipe left open on its previous row.
            holder.SwipeLayout.Close(false);
            MItemManager.BindView(holder.ItemView, position);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int position)
        {
            var layout = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.TorsariaPinCodeItem, parent, false);
            // The shared item layout's imageView2 block is hidden in this list.
            layout.FindViewById<RelativeLayout>(Resource.Id.imageView2).Visibility = ViewStates.Invisible;
            var holder = new ViewHolder(layout);

            holder.SwipeLayout.SurfaceView.Click += delegate
            {
                // While this row's swipe is open, a tap does nothing.
                if (MItemManager.IsOpen(holder.AdapterPosition))
                    return;
                var pos = (int)holder.ItemView.Tag;
                _activity.ShowCodeDialog(_data.ActiveCodes[pos].Id, true);
            };
            holder.SwipeLayout.SurfaceView.LongClick += delegate
            {
                if (MItemManager.IsOpen(holder.AdapterPosition))
                    return;
                var pos = (int)holder.ItemView.Tag;
                DialogHelper.CancelableDialog(holder.SwipeLayout.Context, "Delete".Translate(),
                    "ConfirmCodeDelete".Translate(), () => DeleteCode(holder, pos));
            };
            holder.SwipeLayout.SetShowMode(SwipeLayout.ShowMode.LayDown);
            holder.SwipeLayout.Opened += (sender, e) =>
            {
                // Opening the swipe plays a 500 ms tada animation on the frame after a 100 ms
                // delay.
                YoYo.With(Techniques.Tada).Duration(500).Delay(100).PlayOn(e.Layout.FindViewById(Resource.Id.swipe_layout_frame));
            };
            holder.ButtonDelete.Click += (sender, e) =>
            {
                // The button's Tag was set at bind time to the row's position.
                DeleteCode(holder, (int)(sender as View).Tag);
            };
            return holder;
        }

        public void ReloadAdapter(VideoPinCodesModel model)
        {
            _data = model;
            NotifyDataSetChanged();
        }

        void DeleteCode(ViewHolder holder, int pos)
        {
            // Removes this row's swipe layout from the item manager before the list changes.
            MItemManager.RemoveShownLayouts(holder.SwipeLayout);
            _data.ResetCode(_data.ActiveCodes[pos]);
            // Rows from pos onward are rebound so their tags carry the shifted positions; for
            // example, deleting row 2 rebinds row 2 and every row after it.
            NotifyItemRemoved(pos);
            NotifyItemRangeChanged(pos, _data.ActiveCodes.Count);
            MItemManager.CloseAllItems();
        }
    }
}
