/*
 * A clickable settings row that reuses the item_subvalueview layout with its value label removed.
 * It shows a caption and a right-hand image, by default the disclosure indicator, which
 * SetDisclosureImage can swap and resize.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace EasySetDroid
{
	/// <summary>
	/// A clickable row that shows a caption and a disclosure
	/// indicator, with an optional item divider.
	/// </summary>
	public class DisclosureView : RelativeLayout
	{
		TextView mCaptionTextView;
		ImageView mImageView;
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

		public bool ItemDivider
		{
			set
			{
				// Invisible keeps the divider's space, so the row's height stays the same.
				mItemDivider.Visibility = value ? ViewStates.Visible : ViewStates.Invisible;
			}
		}

		public DisclosureView(Context context, string caption, bool itemDivider) : base(context, null)
		{
			var verticalPadding = context.GetDpUnit(10);
			var horizontalPadding = context.GetDpUnit(15);
			SetPadding(horizontalPadding, verticalPadding, horizontalPadding, 0);
			Clickable = true;
			Background = Context.Resources.GetDrawable(Resource.Drawable.abc_item_background_holo_light);
			LayoutParameters = new AbsListView.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

			SetupChildren();
			Caption = caption;
			ItemDivider = itemDivider;
			mImageView.SetImageResource(Resource.Drawable.icon_disclosure_indicator);
		}

		/// <summary>
		/// XML constructor: it only finds the children, with no padding, background, caption or
		/// default image.
		/// </summary>
		public DisclosureView(Context context, IAttributeSet attrs) : base(context, attrs, 0)
		{
			SetupChildren();
		}

		/// <summary>
		/// Width and height are in dp and are converted to pixels for the new layout parameters.
		/// </summary>
		public void SetDisclosureImage(int resId, int widthDp, int heightDp)
		{
			mImageView.SetImageResource(resId);
			mImageView.LayoutParameters = new LinearLayout.LayoutParams(Context.GetDpUnit(widthDp), Context.GetDpUnit(heightDp));
		}

		void SetupChildren()
		{
			LayoutInflater.From(Context).Inflate(Resource.Layout.item_subvalueview, this, true);

			mCaptionTextView = FindViewById<TextView>(Resource.Id.lblCaption);
			mImageView = FindViewById<ImageView>(Resource.Id.itemImage);
			mItemDivider = FindViewById(Resource.Id.itemDivider);
			// Gone rather than invisible, so the hidden value label takes no room.
			FindViewById(Resource.Id.lblValue).Visibility = ViewStates.Gone;
		}
	}
}
