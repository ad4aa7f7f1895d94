/*
 * A settings row with a caption and a switch, built from the item_checkboxview layout. Rows built
 * in code toggle the switch on a click anywhere on the row, and every switch change is passed on
 * as CheckedChanged.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace EasySetDroid
{
	/// <summary>
	/// A row that shows a caption and a switch
	/// with an optional item divider.
	/// </summary>
	public class CheckboxView : RelativeLayout
	{
		TextView mCaptionTextView;
		CompoundButton mSwitch;
		View mItemDivider;

		public event Action<bool> CheckedChanged;

		public string Caption
		{
			get
			{
				return mCaptionTextView.Text;
			}
			set
			{
				mCaptionTextView.Text = value;
			}
		}

		public bool Checked
		{
			get
			{
				return mSwitch.Checked;
			}
			set
			{
				mSwitch.Checked = value;
			}
		}

		/// <summary>
		/// Invisible rather than gone, so the divider's space stays and the row keeps its height.
		/// </summary>
		public bool ItemDivider
		{
			set
			{
				mItemDivider.Visibility = value ? ViewStates.Visible : ViewStates.Invisible;
			}
		}

		public CheckboxView(Context context, string caption, bool isChecked, bool itemDivider = true, int id = 0) : base(context, null)
		{
			var verticalPadding = context.GetDpUnit(10);
			var horizontalPadding = context.GetDpUnit(15);
			SetPadding(horizontalPadding, verticalPadding, horizontalPadding, 0);
			Clickable = true;
			Background = Context.Resources.GetDrawable(Resource.Drawable.abc_item_background_holo_light);
			Id = id;
			LayoutParameters = new AbsListView.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

			SetupChildren();
			Caption = caption;
			// Set before the handler below is attached, so the starting value raises no
			// CheckedChanged.
			mSwitch.Checked = isChecked;
			ItemDivider = itemDivider;
			mSwitch.CheckedChange += (s, e) => CheckedChanged?.Invoke(e.IsChecked);
			Click += (s, e) => mSwitch.Toggle();
		}

		/// <summary>
		/// Used when inflated from XML: it sets up only the children and CheckedChanged, without
		/// the padding, background or click-to-toggle of the other constructor.
		/// </summary>
		public CheckboxView(Context context, IAttributeSet attrs) : base(context, attrs, 0)
		{
			SetupChildren();
			mSwitch.CheckedChange += (s, e) => CheckedChanged?.Invoke(e.IsChecked);
		}

		public void SetEnabled(bool enabled)
		{
			// Turning Clickable off stops a tap on the row from toggling the switch.
			Clickable = enabled;
			mCaptionTextView.Enabled = enabled;
			mSwitch.Enabled = enabled;
		}

		void SetupChildren()
		{
			// Attached to this layout, so the FindViewById calls below find the children.
			LayoutInflater.From(Context).Inflate(Resource.Layout.item_checkboxview, this, true);

			mCaptionTextView = FindViewById<TextView>(Resource.Id.lblCaption);
			mSwitch = FindViewById<CompoundButton>(Resource.Id.switchValue);
			mItemDivider = FindViewById(Resource.Id.itemDivider);
		}
	}
}
