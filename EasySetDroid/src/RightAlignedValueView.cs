/*
 * Row view that inflates a shared item layout into itself, keeps its caption, value and divider
 * children, and exposes them as properties. The image child of that layout is always hidden. The
 * code constructor styles the row as a clickable list item, while the XML constructor only
 * inflates the children.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace EasySetDroid
{
	/// <summary>
	/// A clickable row that shows a caption and a value
	/// that can be aligned to the right, with an optional item divider.
	/// </summary>
	public class RightAlignedValueView : RelativeLayout
	{
		TextView mCaptionTextView;
		TextView mValueTextView;
		View mItemDivider;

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

		public string Value
		{
			get
			{
				return mValueTextView.Text;
			}
			set
			{
				mValueTextView.Text = value;
			}
		}

		public bool GravityRight
		{
			set
			{
				// Write-only. False aligns the value to the left. In both cases the value is
				// centred vertically.
				mValueTextView.Gravity = value ? GravityFlags.Right | GravityFlags.CenterVertical : GravityFlags.Left | GravityFlags.CenterVertical;
			}
		}

		public bool ItemDivider
		{
			set
			{
				// Invisible rather than Gone, so the row keeps the divider's space when it is
				// hidden.
				mItemDivider.Visibility = value ? ViewStates.Visible : ViewStates.Invisible;
			}
		}

		public RightAlignedValueView(Context context, string caption, string value, bool itemDivider = true) : base(context, null)
		{
			var verticalPadding = context.GetDpUnit(10);
			var horizontalPadding = context.GetDpUnit(15);
			// The padding is 15dp left and right and 10dp at the top, with none at the bottom.
			SetPadding(horizontalPadding, verticalPadding, horizontalPadding, 0);
			Clickable = true;
			Background = Context.Resources.GetDrawable(Resource.Drawable.abc_item_background_holo_light);
			LayoutParameters = new AbsListView.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

			// Must run before the three setters below, which read the child fields it assigns.
			SetupChildren();
			Caption = caption;
			Value = value;
			ItemDivider = itemDivider;
		}

		public RightAlignedValueView(Context context, IAttributeSet attrs) : base(context, attrs, 0)
		{
			SetupChildren();
		}

		void SetupChildren()
		{
			LayoutInflater.From(Context).Inflate(Resource.Layout.item_subvalueview, this, true);

			mCaptionTextView = FindViewById<TextView>(Resource.Id.lblCaption);
			mValueTextView = FindViewById<TextView>(Resource.Id.lblValue);
			mItemDivider = FindViewById(Resource.Id.itemDivider);
			FindViewById(Resource.Id.itemImage).Visibility = ViewStates.Gone;
		}
	}
}
