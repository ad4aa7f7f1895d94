/*
 * Shows a vertical group of views under a colored caption header. The caption constructor inflates
 * the header layout into the view and keeps its text view. Views added later go after the header
 * and are also tracked in a list, so RemoveViewAt indexes count added views, not the header.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace EasySetDroid
{
	public sealed class SectionView : LinearLayout
	{

		/// <summary>
		/// Light grey header background applied by SetSectionColorDefault.
		/// </summary>
		private static Color DEFAULT_BACKGROUND_COLOR = new Color(238, 238, 238);

		private static Color DEFAULT_TEXT_COLOR = new Color(0, 150, 136);

		/// <summary>
		/// Views added through AddView, in insertion order.
		/// </summary>
		private readonly List<View> childViews = new List<View>();

		private TextView mSectionHeader;

		public IList<View> Views => childViews;

		public string Caption
		{
			get
			{
				return mSectionHeader.Text;
			}
			set
			{
				mSectionHeader.Text = value;
			}
		}

		public SectionView(Context context, string caption) : base(context, null)
		{
			Orientation = global::Android.Widget.Orientation.Vertical;

			// With attachToRoot true, the header becomes the first child, ahead of any added view.
			LayoutInflater.From(context).Inflate(Resource.Layout.section, this, true);

			mSectionHeader = (TextView)FindViewById(Resource.Id.section_header);
			mSectionHeader.Text = caption;

			SetSectionColorDefault();
		}

		public SectionView(Context context, IAttributeSet attrs) : base(context, attrs, 0)
		{
		}


		public SectionView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
		}

		private void Initialize()
		{
			mSectionHeader = (TextView)FindViewById(Resource.Id.section_header);
		}

		public void SetSectionColorDefault()
		{
			mSectionHeader.SetTextColor(DEFAULT_TEXT_COLOR);
			mSectionHeader.SetBackgroundColor(DEFAULT_BACKGROUND_COLOR);
		}

		public void SetSectionColor(Color textColor, Color backgroundColor)
		{
			mSectionHeader.SetTextColor(textColor);
			mSectionHeader.SetBackgroundColor(backgroundColor);
		}

		public void AddViews(IList<View> childViews)
		{
			foreach (var child in childViews)
			{
				AddView(child);
			}
		}

		public override void AddView(View child)
		{
			base.AddView(child);
			childViews.Add(child);
		}

		public override void RemoveViewAt(int index)
		{
			// Skips the header at layout child 0, so index 0 removes layout child 1, the first
			// added view.
			base.RemoveViewAt(index + 1);
			childViews.RemoveAt(index);
		}
	}
}
