/*
 * Shows which outputs the video code being edited drives. There is one row for the main unit and
 * one per connected module named in the device's TorsariaModules string. The code itself is read
 * from the static TorsariaVPinCodePagerAdapter._code. Both the list rows and Validate use that
 * same code.
 */
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Android.Widget;
using DeviceStorage;
using I18NPortable;
using Fragment = Android.Support.V4.App.Fragment;

namespace EasySetDroid
{
	public class TorsariaVpinOutputLinksFragment : Fragment, IValidationFragment
	{
		public const string EXTRA_ID = "deviceId";
		public const string EXTRA_PARAM_ID = "paramId";

		Device _device;

		static public TorsariaVpinOutputLinksFragment NewInstance(int deviceId, int parameterId)
		{
			TorsariaVpinOutputLinksFragment fragment = new TorsariaVpinOutputLinksFragment();

			Bundle args = new Bundle();
			args.PutInt(EXTRA_ID, deviceId);
			args.PutInt(EXTRA_PARAM_ID, parameterId);
			fragment.Arguments = args;

			return fragment;
		}

		public void DiscardChanges()
		{
		}

		public override void OnActivityCreated(Bundle savedInstanceState)
		{
			base.OnActivityCreated(savedInstanceState);

			_device = EasySetApp.Current.DeviceManager.GetDevice(Arguments.GetInt(EXTRA_ID, 0));

			VideoPinCodeManager codeManager = EasySetApp.Current.VideoPinCodeManager;
			VideoPinCode code = TorsariaVPinCodePagerAdapter._code;

			var listItems = new List<TorsariaOutputLinksData>();
			listItems.Add(new TorsariaVPinOutputLinksData(codeManager, code, ""));

			// An empty string or "NONE" leaves only the main-unit row, whose module name is "".
			if (!string.IsNullOrEmpty(_device.TorsariaModules) && _device.TorsariaModules != "NONE")
			{
				foreach (char ch in _device.TorsariaModules)
				{
					listItems.Add(new TorsariaVPinOutputLinksData(codeManager, code, ch.ToString()));
				}
			}

			View.FindViewById<ListView>(Resource.Id.listView).Adapter = new OutputLinksAdapter(Activity, listItems, false);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return inflater.Inflate(Resource.Layout.sPinOutputLinksContent, container, false);
		}

		public bool Validate()
		{
			// Saving is refused, with a toast, while the shared code's Outputs is empty or "0".
			if (string.IsNullOrEmpty(TorsariaVPinCodePagerAdapter._code.Outputs) ||
				TorsariaVPinCodePagerAdapter._code.Outputs == "0")
			{
				Toast.MakeText(Activity, "SelectOutput".Translate(), ToastLength.Short).Show();
				return false;
			}

			return true;
		}
	}
}
