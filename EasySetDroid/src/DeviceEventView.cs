/*
 * Builds one list row for a device event, showing its number, value and timestamp with an optional
 * divider. Every constructor inflates the devicemeasurement_item layout into the view itself and
 * caches its child views. Only the code-built constructor also sets padding, background, id and
 * list layout parameters, then fills the row through SetData.
 */
using Android.Content;
using Android.Widget;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Content.Res;

namespace EasySetDroid
{
	public class DeviceEventView : RelativeLayout
	{
		TextView mEventNumberView;
		TextView mValueTextView;
		TextView mTimeStampView;
		View     mItemDivider;

		public string EventNumber {
			get { return mEventNumberView.Text; }
			set { mEventNumberView.Text = value; }
		}

		public string TimeStamp {
			get { return mTimeStampView.Text; }
			set { mTimeStampView.Text = value; }
		}

		public string Value {
			get { return mValueTextView.Text; }
			set { mValueTextView.Text = value; }
		}

		/// <summary>
		/// Write-only. False uses Invisible rather than Gone, so the divider keeps its space and
		/// the row height stays the same.
		/// </summary>
		public bool ItemDivider {
			set { mItemDivider.Visibility = value ? ViewStates.Visible : ViewStates.Invisible; }
		}

		void SetupLayout (int id)
		{
			var density = Resources.DisplayMetrics.Density;

			// Converts dp to pixels and rounds. At density 2.0, top is (int)10.5 = 10 px and each
			// side is (int)30.5 = 30 px.
			int paddingPixelTop		= (int)(5 * density + 0.5f);
			int paddingPixelLeftRight 	= (int)(15 * density + 0.5f);

			SetPadding(paddingPixelLeftRight, paddingPixelTop, paddingPixelLeftRight, 0); 

			Clickable = false;
			Background = Context.Resources.GetDrawable(Resource.Color.backgroundColor);

			Id = id;

			// Uses AbsListView parameters because the row sits in a list: full width, and height
			// wrapped to its content.
			LayoutParameters = new AbsListView.LayoutParams(ViewGroup.LayoutParams.MatchParent,ViewGroup.LayoutParams.WrapContent);
		}

		public DeviceEventView (Context context, string number, string value, string timeStamp, bool itemDivider, int id) :base (context, null)
		{
			// SetupChildren must run before SetData, because the properties write through child
			// fields that are still null until then.
			SetupLayout (id);
			SetupChildren();
			SetData(number, value, timeStamp, itemDivider);
		}

		// This constructor is used when the class is built from xml
		public DeviceEventView (Context context, IAttributeSet attrs) : base (context, attrs, 0)
		{
			SetupChildren ();
		}

		// Another constructor to handle the default style
		public DeviceEventView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
		{
			SetupChildren ();
		}

		// Update the text on each of the Views
		public void SetData (string eventNumber, string value, string timeStamp, bool itemDivider)
		{
			EventNumber = eventNumber;
			Value = value;
			TimeStamp = timeStamp;
			ItemDivider = itemDivider;
		}

		// Gives the DeviceEventView its initial appearance
		private void SetupChildren ()
		{
			// attachToRoot is true, so the inflated views become children of this view and
			// FindViewById can find them.
			LayoutInflater.From(Context).Inflate(Resource.Layout.devicemeasurement_item,this, true);

			mEventNumberView 	= (TextView) FindViewById(Resource.Id.das_event_number_text_view);
			mValueTextView  = (TextView) FindViewById(Resource.Id.das_event_value_text_view);
			mTimeStampView   = (TextView) FindViewById(Resource.Id.das_event_timestamp_text_view);
			mItemDivider		= FindViewById(Resource.Id.item_divider);
		}

	}
}
