/*
 * Binds code items to rows of the TorsariaPinCodeItem layout with two of its views hidden. A tap
 * calls the edit callback and a long press opens a delete confirmation for the delete callback,
 * each given the row's code id.
 */
using System;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using I18NPortable;

namespace EasySetDroid
{
    /// <summary>
    /// Rows of a codes list: tapping a row edits its code, a long press deletes it.
    /// </summary>
    public class CodeListAdapter : RecyclerView.Adapter
    {
        public class Item
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public string User { get; set; }
            public string Value { get; set; }
            public bool Notify { get; set; }
        }

        /// <summary>
        /// Looks up the row's views once when the row is made, so binding only sets text and
        /// visibility.
        /// </summary>
        class ViewHolder : RecyclerView.ViewHolder
        {
            public TextView TextName { get; set; }
            public TextView TextUser { get; set; }
            public TextView TextValue { get; set; }
            public ImageView ImageNotif { get; set; }
            public ViewHolder(View itemView) : base(itemView)
            {
                TextName = itemView.FindViewById<TextView>(Resource.Id.textViewName);
                TextUser = itemView.FindViewById<TextView>(Resource.Id.textViewUser);
                TextValue = itemView.FindViewById<TextView>(Resource.Id.textViewValue);
                ImageNotif = itemView.FindViewById<ImageView>(Resource.Id.img_notif);
            }
        }

        /// <summary>
        /// Kept as passed; the count and rows follow that list whenever they are read.
        /// </summary>
        readonly IList<Item> _items;
        readonly Action<int> _edit;
        readonly Action<int> _delete;

        public CodeListAdapter(IList<Item> items, Action<int> edit, Action<int> delete)
        {
            _items = items;
            _edit = edit;
            _delete = delete;
        }

        public override int ItemCount => _items.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            var holder = (ViewHolder)viewHolder;
            var item = _items[position];

            holder.TextName.Text = item.Name;
            holder.TextUser.Text = item.User;
            holder.TextValue.Text = item.Value;
            // Invisible keeps the icon's space, so rows with and without the notify icon line up.
            holder.ImageNotif.Visibility = item.Notify ? ViewStates.Visible : ViewStates.Invisible;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var layout = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.TorsariaPinCodeItem, parent, false);
            layout.FindViewById(Resource.Id.swipe_layout_frame).Visibility = ViewStates.Gone;
            layout.FindViewById(Resource.Id.imageView2).Visibility = ViewStates.Invisible;
            var holder = new ViewHolder(layout);

            // Handlers are attached once per row view and read AdapterPosition at tap time, so a
            // recycled row acts on the item it now shows.
            layout.Click += delegate
            {
                _edit(_items[holder.AdapterPosition].Id);
            };
            layout.LongClick += delegate
            {
                // The id is read before the confirmation dialog opens, so the delete acts on the
                // row that was pressed.
                var id = _items[holder.AdapterPosition].Id;
                DialogHelper.CancelableDialog(parent.Context, "Delete".Translate(), "ConfirmCodeDelete".Translate(), () => _delete(id));
            };
            return holder;
        }
    }
}
