/*
 * Shows which outputs one module input drives. NewInstance packs the device id, module name, input
 * number and connected-modules string into the fragment's arguments. OnCreateView inflates the
 * list layout. OnActivityCreated then reads those arguments, looks up the input's link parameter
 * and fills the list with one row for the main unit and one per connected module.
 */
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Android.Widget;
using DeviceStorage;
using Fragment = Android.Support.V4.App.Fragment;

namespace EasySetDroid
{
	/// <summary>
	/// Ticks the outputs (main unit and connected modules) a Torsaria module input drives.
	/// </summary>
	public class TorsariaInputOutputLinksFragment : Fragment
	{
		public const string EXTRA_ID = "deviceId";
		public const string EXTRA_MODULE = "module";
		public const string EXTRA_INPUT = "input";
		public const string EXTRA_CONNECTED_EXIOS = "modules";

		public static TorsariaInputOutputLinksFragment NewInstance(int deviceId, string module, int input, string connectedExios)
		{
			var fragment = new TorsariaInputOutputLinksFragment();

			var args = new Bundle();
			args.PutInt(EXTRA_ID, deviceId);
			args.PutString(EXTRA_MODULE, module);
			args.PutInt(EXTRA_INPUT, input);
			args.PutString(EXTRA_CONNECTED_EXIOS, connectedExios);
			fragment.Arguments = args;

			return fragment;
		}

		public override void OnActivityCreated(Bundle savedInstanceState)
		{
			base.OnActivityCreated(savedInstanceState);

			int deviceId = Arguments.GetInt(EXTRA_ID, 0);
			string module = Arguments.GetString(EXTRA_MODULE).ToLower();
			int input = Arguments.GetInt(EXTRA_INPUT, 0);
			string connectedExios = Arguments.GetString(EXTRA_CONNECTED_EXIOS);

			var manager = EasySetApp.Current.SettingsManager;
			// Key example: module "A", lowercased above, with input 3 gives "sexioia_3-oll".
			var links = manager.GetParameter(string.Format("sexioi{0}_{1}-oll", module, input), deviceId);

			var listItems = new List<TorsariaOutputLinksData>();
			listItems.Add(new TorsariaInputOutputLinksData(manager, links, ""));

			// Each character of the string names one connected module and adds a row. An empty
			// string or "NONE" leaves only the main-unit row, whose module name is "".
			if (!string.IsNullOrEmpty(connectedExios) && connectedExios != "NONE")
			{
				foreach (char ch in connectedExios)
				{
					listItems.Add(new TorsariaInputOutputLinksData(manager, links, ch.ToString()));
				}
			}

			View.FindViewById<ListView>(Resource.Id.listView).Adapter = new OutputLinksAdapter(Activity, listItems, false);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return inflater.Inflate(Resource.Layout.layout_torsaria_output_links, container, false);
		}
	}
}
