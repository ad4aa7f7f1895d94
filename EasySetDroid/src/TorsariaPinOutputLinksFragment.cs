/*
 * Builds the Outputs page for the PIN code being edited, as a list of output-link rows. It looks
 * up the device from the fragment arguments and adds a first row with an empty module key. It then
 * adds one row per character of the device's TorsariaModules string, unless that string is empty
 * or "NONE". The code is the static TorsariaPinCodePagerAdapter._code, so that adapter must have
 * created its pages first. Validate checks the same object.
 */
using System;
using System.Collections.Generic;
using Android.Support.V4.App;
using Android.OS;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using DeviceStorage;
using I18NPortable;
using Java.Lang;
using Fragment = Android.Support.V4.App.Fragment;
using String = System.String;
using Android.Widget;
using ServerConnector;

namespace EasySetDroid
{
	public class TorsariaPinOutputLinksFragment : Fragment, IValidationFragment
	{
		/// <summary>
		/// Bundle keys written by NewInstance and read back in OnActivityCreated, so the ids
		/// survive the fragment being recreated from its arguments.
		/// </summary>
		public const string EXTRA_ID = "deviceId";
		public const string EXTRA_PARAM_ID = "paramId";

		Device _device;

		static public TorsariaPinOutputLinksFragment NewInstance(int deviceId, int parameterId)
		{
			TorsariaPinOutputLinksFragment fragment = new TorsariaPinOutputLinksFragment();

			Bundle args = new Bundle();
			args.PutInt(EXTRA_ID, deviceId);
			args.PutInt(EXTRA_PARAM_ID, parameterId);
			fragment.Arguments = args;

			return fragment;
		}

		#region IValidationFragment

		public void DiscardChanges()
		{
		}

		#endregion

		/// <summary>
		/// Runs after OnCreateView, so View is the inflated layout that holds listView.
		/// </summary>
		public override void OnActivityCreated(Bundle savedInstanceState)
		{
			base.OnActivityCreated(savedInstanceState);

			char[] modules = null;

			int deviceId = Arguments.GetInt(EXTRA_ID, 0);
			_device = EasySetApp.Current.DeviceManager.GetDevice(deviceId);
			int id = Arguments.GetInt(EXTRA_PARAM_ID, 0);

			PinCodeManager codeManager = EasySetApp.Current.PinCodeManager;
			// Shared static set by TorsariaPinCodePagerAdapter.CreateFragments; each row built
			// below edits this one code.
			PinCode code = TorsariaPinCodePagerAdapter._code;
			ListView listView = View.FindViewById<ListView>(Resource.Id.listView);

			// For example, TorsariaModules "C" gives two rows, "" and "C"; "NONE" or an empty
			// string gives only the "" row.
			if (!String.IsNullOrEmpty(_device.TorsariaModules) && _device.TorsariaModules != "NONE")
			{
				modules = _device.TorsariaModules.ToCharArray();
			}

			var listItems = new List<TorsariaOutputLinksData>();

			// Row with an empty module key, added whether or not the device lists modules.
			listItems.Add(new TorsariaPinOutputLinksData(codeManager, code, ""));

			if (modules != null)
			{
				foreach (char ch in modules)
				{
					listItems.Add(new TorsariaPinOutputLinksData(codeManager, code, ch.ToString()));
				}
			}

			OutputLinksAdapter adapter = new OutputLinksAdapter(Activity, listItems, false);
			listView.Adapter = adapter;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return inflater.Inflate(Resource.Layout.sPinOutputLinksContent, container, false);
		}

		public bool Validate()
		{
			// An Outputs value of null, empty or "0" is treated as no output selected, which
			// blocks the page.
			if (string.IsNullOrEmpty(TorsariaPinCodePagerAdapter._code.Outputs) ||
				TorsariaPinCodePagerAdapter._code.Outputs == "0")
			{
				Toast.MakeText(Activity, "Please select at least one output", ToastLength.Short).Show();
				return false;
			}

			return true;
		}
	}
}
