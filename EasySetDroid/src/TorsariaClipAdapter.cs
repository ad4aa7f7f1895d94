/*
 * Shows a view model's active clips as swipeable RecyclerView rows. OnCreateViewHolder attaches
 * the tap, long-press, swipe-open and delete-button handlers once per holder. OnBindViewHolder
 * fills in the texts and icons and stores the row position in tags, which those handlers read back
 * to find their clip. Deleting, either from the revealed button or after confirming the long-press
 * dialog, goes through DeleteCode, which calls ResetCode on the view model and notifies the list.
 * ReloadAdapter swaps in a new model and redraws every row.
 */
using System.Linq;
using AndroidSwipeLayout.Adapters;
using Android.Views;
using Android.Widget;
using DeviceStorage;
using AndroidViewAnimations;
using AndroidSwipeLayout;
using Android.Support.V7.Widget;
using I18NPortable;

namespace EasySetDroid
{
    public class TorsariaClipAdapter : RecyclerSwipeAdapter {

        private readonly TorsariaClipsActivity _activity;
        private UserClipsViewModel _data;
        private int _deviceId;

        public TorsariaClipAdapter (TorsariaClipsActivity context, UserClipsViewModel data, int deviceId)
        {
            _data = data;
            _deviceId = deviceId;
            _activity = context;
        }

        /// <summary>
        /// Runs LINQ Count() over ActiveClips each time the list asks for its size.
        /// </summary>
        public override int ItemCount => _data.ActiveClips.Count();

        public override int GetSwipeLayoutResourceId (int p0)
        {
            return Resource.Id.swipeLayout;
        }

        public override 
            void OnBindViewHolder (RecyclerView.ViewHolder viewHolder, int position)
        {
            var holder = (ViewHolder)viewHolder;
            // The handlers are created once per holder, so they read the position from these tags
            // rather than capturing it; rebinding a recycled holder updates the tags.
            holder.ItemView.Tag = position;
            holder.ButtonDelete.Tag = position;

            var model = _data.ActiveClips[position];

            holder.TextName.Text = "CID " + model.Position;
            // Falls back to the translated "NotSet" text whenever the view model reports that no
            // name is set.
            holder.TextUser.Text = _data.IsNameSet(model) ? model.Name : "NotSet".Translate();
            holder.TextPhone.Text = model.PhoneNumber;
            SetImageResource(holder, model.SmsPermission, model.Notify);
            // Closes without animation, so a recycled holder left swiped open does not show an
            // open row for a different clip.
            holder.SwipeLayout.Close (false);

            // Hands the row to the swipe item manager, which keeps the open or closed state per
            // position.
            MItemManager.BindView (holder.ItemView, position);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder (ViewGroup parent, int position)
        {
            var view = LayoutInflater.From (parent.Context).Inflate (Resource.Layout.item_torsaria_clip_recycler, parent, false);
            var holder = new ViewHolder (view);

            holder.SwipeLayout.SurfaceView.Click += (sender, e) =>
            {
                // A tap on a row that is swiped open is ignored, so it does not also open the code
                // dialog.
                if (MItemManager.IsOpen (holder.AdapterPosition))
                    return;
                var pos = (int) holder.ItemView.Tag;
 
                var id = _data.ActiveClips [pos].Id;
                _activity.ShowCodeDialog (id, true);

            };

            holder.SwipeLayout.SurfaceView.LongClick += (sender, e) =>
            {
                   if (MItemManager.IsOpen (holder.AdapterPosition))
                    return;

                    var pos = (int) holder.ItemView.Tag;

                    // DeleteCode runs only if the user confirms the dialog, using the position
                    // read at the moment of the long press.
                    DialogHelper.CancelableDialog(holder.SwipeLayout.Context,"DeleteQuestion".Translate(),"ConfirmCIDDelete".Translate(), () => DeleteCode(holder, pos));
            };


            holder.SwipeLayout.SetShowMode (SwipeLayout.ShowMode.LayDown);
            holder.SwipeLayout.Opened += (sender, args) =>
                {
                    // On each open, plays a 500 ms Tada animation on textViewUndo after a 100 ms
                    // delay.
                    YoYo.With (Techniques.Tada).Duration (500).Delay (100)
                        .PlayOn (args.Layout.FindViewById (Resource.Id.textViewUndo));
                };

            holder.ButtonDelete.Click += (sender, e) =>
            {
                // The position comes from the button's own tag, which OnBindViewHolder sets to
                // match the item tag.
                var pos = (int) (sender as AppCompatButton).Tag;

                DeleteCode (holder, pos);
            };
            return holder;
        }

        public void ReloadAdapter(UserClipsViewModel model){
            _data = model;
            NotifyDataSetChanged ();
        }

        void DeleteCode(ViewHolder holder, int pos){
            // Drops this layout from the manager's shown set before the positions shift.
            MItemManager.RemoveShownLayouts (holder.SwipeLayout);

            var clip = _data.ActiveClips [pos];
            _data.ResetCode (clip);

            NotifyItemRemoved (pos);
            // Rebinds every row from pos onward so the remaining rows get their new positions
            // written into their tags.
            NotifyItemRangeChanged (pos, _data.ActiveClips.Count);
            MItemManager.CloseAllItems ();
        }


        /// <summary>
        /// admin takes precedence for Image2's icon. For admin and sms both true, Image2 shows the
        /// user icon and Image1 is visible. For sms only, Image2 shows the dialer icon and Image1
        /// is hidden. For neither, both are hidden and Image2 keeps its earlier drawable.
        /// </summary>
        void SetImageResource(ViewHolder holder, bool sms, bool admin){
            if (admin) {
                holder.Image2.SetImageResource (Resource.Drawable.ic_action_user);
            } else if (sms) {
                holder.Image2.SetImageResource (Resource.Drawable.ic_dialer_sip_white_24dp);
            }

            holder.Image1.Visibility = admin && sms ? ViewStates.Visible : ViewStates.Invisible;
            holder.Image2.Visibility = admin || sms ? ViewStates.Visible : ViewStates.Invisible;
        }
            
        private class ViewHolder : RecyclerView.ViewHolder
        {
            public View _mainView { get; set; }
            public SwipeLayout SwipeLayout { get; set; }
            public TextView TextName { get; set; }
            public TextView TextUser { get; set; }
            public TextView TextPhone { get; set; }
            public ImageView Image1 { get; set; }
            public ImageView Image2 { get; set; }
            public Button ButtonDelete { get; set; }


            public ViewHolder (View itemView) : base (itemView)
            {
                _mainView = itemView;

               SwipeLayout = itemView.FindViewById<SwipeLayout>(Resource.Id.swipeLayout);
                
                TextName = itemView.FindViewById<TextView>(Resource.Id.textViewName);
                TextUser = itemView.FindViewById<TextView>(Resource.Id.textViewUser);
                TextPhone = itemView.FindViewById<TextView>(Resource.Id.textViewPhone);
                Image1 = itemView.FindViewById<ImageView> (Resource.Id.imageViewSMS);
                Image2 = itemView.FindViewById<ImageView> (Resource.Id.imageView2);
                ButtonDelete = itemView.FindViewById<Button> (Resource.Id.buttonDelete);

                // Translated texts are set once when the holder is built, not on each bind.
                ButtonDelete.Text = "Yes".Translate();
                itemView.FindViewById<TextView>(Resource.Id.textViewDelete).Text = "DeleteQuestion".Translate();
            }
        }
    }
}
