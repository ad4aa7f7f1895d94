/*
 * Shows one card per output control from a DirectControlModel in a RecyclerView and turns taps
 * into either a rename dialog or an on/off command. Each bind writes the row's list position into
 * the item view's Tag, and every click handler reads it back from there, so handlers attached once
 * at creation act on whatever row the recycled view currently shows. The on and off buttons raise
 * OutputTrigger with command 1 or 0. Tapping the card body opens an OutputDialog, and its OK
 * result is saved through the model and redrawn. The model numbers controls from 1, while the list
 * and the event use 0-based positions.
 */
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using DeviceStorage;
using System;
using Android.Support.V4.App;

namespace EasySetDroid
{
    public class DirectControlsAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Source of the rows. GetControl and SetButtonsText take position + 1, so list row 0 is
        /// control 1.
        /// </summary>
        private DirectControlModel _data;
        private readonly FragmentActivity _activity;

        public override int ItemCount { get => _data.Controls.Count; }
        public event EventHandler<OutputTriggerEventArgs> OutputTrigger;

        public DirectControlsAdapter(FragmentActivity activity, DirectControlManager man, string deviceName, string module, int outputsCount)
        {
            _activity = activity;
            _data = new DirectControlModel(man, deviceName, module, outputsCount);
        }

        public override long GetItemId(int position) => position;

        public SingleControlModel GetItem(int position) => _data.Controls[position];

        void OnOutputTrigger(int position, int command)
        {
            // The delegate is copied before the null check, so a subscriber removed between the
            // check and the call cannot cause a null invocation.
            var handler = OutputTrigger;
            _data.GetControl(position + 1).GetCommandString(command, false);
            if (handler != null)
                handler(this, new OutputTriggerEventArgs(position, command));
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var h = holder as ViewHolder;
            // Refreshed on every bind because holders are reused; without it the click handlers
            // would act on the row this view first showed.
            h.ItemView.Tag = position;
            var control = _data.Controls[position];
            h.TvOutput.Text = control.DisplayName;
            h.TvState.Text = control.LastCommandStr;
            h.ButtonOn.Text = control.ButtonONText;
            h.ButtonOff.Text = control.ButtonOFFText;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.direct_control_card, parent, false);
            var holder = new ViewHolder(itemView);

            itemView.Click += (s, e) =>
            {
                var pos = (int)(s as View).Tag;
                var transaction = _activity.SupportFragmentManager.BeginTransaction();
                // Any earlier dialog under the same tag is removed in the same transaction, so
                // only one rename dialog is open at a time, and AddToBackStack lets Back undo the
                // transaction.
                var fragmentDialog = _activity.SupportFragmentManager.FindFragmentByTag("dialog");
                if (fragmentDialog != null)
                    transaction.Remove(fragmentDialog);

                transaction.AddToBackStack(null);
                var control = _data.Controls[pos];
                var dialog = OutputDialog.NewInstance(control.ButtonONText, control.ButtonOFFText, pos + 1);
                dialog.Dismissed += (sender, args) =>
                {
                    _data.SetButtonsText(pos + 1, args.ButtonONText, args.ButtonOFFText);
                    // Rebinds all rows so the card shows the new button labels.
                    NotifyDataSetChanged();
                };
                dialog.Show(transaction, "dialog");
            };
            holder.ButtonOn.Click += (sender, e) =>
            {
                var pos = (int)holder.ItemView.Tag;
                OnOutputTrigger(pos, 1);
            };
            holder.ButtonOff.Click += (sender, e) =>
            {
                var pos = (int)holder.ItemView.Tag;
                OnOutputTrigger(pos, 0);
            };
            return holder;
        }

        class ViewHolder : RecyclerView.ViewHolder
        {
            public TextView TvOutput { get; set; }
            public TextView TvState { get; set; }
            public Button ButtonOn { get; set; }
            public Button ButtonOff { get; set; }

            public ViewHolder(View itemView) : base(itemView)
            {
                TvOutput = ItemView.FindViewById<TextView>(Resource.Id.tv_output);
                TvState = ItemView.FindViewById<TextView>(Resource.Id.tv_state);
                ButtonOn = ItemView.FindViewById<Button>(Resource.Id.btn_on);
                ButtonOff = ItemView.FindViewById<Button>(Resource.Id.btn_off);
            }
        }
    }

    public class OutputTriggerEventArgs : EventArgs
    {
        public int Command { get; set; }
        public int Position { get; set; }

        public OutputTriggerEventArgs(int position, int command)
        {
            Command = command;
            Position = position;
        }
    }
}
