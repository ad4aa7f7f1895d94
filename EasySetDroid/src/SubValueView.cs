using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;

namespace EasySetDroid
{
	/// <summary>
	/// A simple clickable layout that shows a caption and a value
	/// with an optional item divider.
	/// </summary>
	public class SubValueView : RelativeLayout
	{
		TextView mCaptionTextView;
		TextView mValueTextView;
        ImageView mImageView;
		View mItemDivider;

		// Text for name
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

		// Text for value
		public string Value {
			get
			{
				return mValueTextView.Text;
			}
			set
			{
				mValueTextView.Text = value;
			}
		}

		// Whether to show item divider
		public bool ItemDivider {
			set
			{
				// Invisible still reserves the divider's space, so toggling it does not change the
				// row height.
				mItemDivider.Visibility = value ? ViewStates.Visible : ViewStates.Invisible;
			}
		}

		/// <summary>
		/// Converts the dp paddings to pixels, adding 0.5 so the int cast rounds to the nearest
		/// pixel. For example, density 2.0 gives 20 px top and 30 px left and right. Bottom padding
		/// is always 0.
		/// </summary>
		void SetupLayout(int id)
		{
			var density = Resources.DisplayMetrics.Density;

			var verticalPadding = (int)(10 * density + 0.5f);
			var horizontalPadding = (int)(15 * density + 0.5f);
            this.SetPadding(horizontalPadding, verticalPadding, horizontalPadding, 0);
			
			Clickable = true;
			Background = Context.Resources.GetDrawable(Resource.Drawable.abc_item_background_holo_light);
			Id = id;
		
			// These are AbsListView layout params, so they match a list parent. The row fills the
			// width, and its height follows the content.
			this.LayoutParameters = new AbsListView.LayoutParams (ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
		}

		/// <summary>
		/// Creates new instance of SubValueView that is fully set up (from code).
		/// </summary>
		/// <param name="context">Android Context</param>
		/// <param name="caption">Data caption</param>
		/// <param name="value">Data value</param>
		/// <param name="itemDivider">Whether to show item divider.</param>
		/// <param name="id">View ID</param>
		public SubValueView (Context context, string caption, string value = "", bool itemDivider = true, int id = 0) : base (context, null)
		{
			SetupLayout (id);
			SetupChildren ();

			// SetData must run after SetupChildren, because the Caption, Value and ItemDivider
			// setters dereference the child views found there.
			SetData (caption, value, itemDivider);
		}

        /// <summary>
        /// The XML constructors only inflate the children. The padding, background, clickability
        /// and id from SetupLayout are not applied here.
        /// </summary>
        public SubValueView (Context context, IAttributeSet attrs) :
            base (context, attrs, 0)
        {
            SetupChildren ();
        }

        public SubValueView (Context context, IAttributeSet attrs, int defStyle) :
            base (context, attrs, defStyle)
        {
            SetupChildren ();
        }

        public void SetData(string caption, string value, bool itemDivider)
        {
            Caption = caption;
            Value = value;
            ItemDivider = itemDivider;
        }

        /// <summary>
        /// This does not touch the view's own Enabled state. It only changes clickability and the
        /// two labels' enabled look.
        /// </summary>
        public void SetEnabled(bool enabled)
        {
            Clickable = enabled;
            mCaptionTextView.Enabled = enabled;
            mValueTextView.Enabled = enabled;
        }
        
        void SetupChildren ()
        {
            var inflater = LayoutInflater.From (Context);
            inflater.Inflate (Resource.Layout.item_subvalueview, this, true);

            mCaptionTextView = FindViewById<TextView> (Resource.Id.lblCaption);
            mValueTextView = FindViewById<TextView> (Resource.Id.lblValue);
            mItemDivider = FindViewById (Resource.Id.itemDivider);
            mImageView = FindViewById<ImageView>(Resource.Id.itemImage);
            // The image child is hidden on every inflate, and no member of this class shows it
            // again.
            mImageView.Visibility = ViewStates.Invisible;
        }
    }
}
