/*
 * Shows one list row per Torsaria module of a device so the user can pick output links, then
 * checks that at least one output was chosen. NewInstance packs the device id, parameter id and
 * single-output flag into the fragment arguments. OnCreateView inflates the layout first, and
 * OnActivityCreated then reads the arguments, loads the device, builds the rows and binds them to
 * an OutputLinksAdapter. Each row and Validate use the same static pin code object held by
 * TorsariaSPinCodePagerAdapter.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using DeviceStorage;
using Java.Lang;
using LocalizationService;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ServerConnector;
using System;
using System.Collections.Generic;

namespace EasySetDroid
{
    public class TorsariaSpinOutputLinksFragment : Android.Support.V4.App.Fragment, IValidationFragment
    {
        public const string EXTRA_ID = "deviceId";
        public const string EXTRA_PARAM_ID = "paramId";
        public const string EXTRA_SINGLE_OUTPUT = "singleOutput";

        private DeviceStorage.Device _device;

        /// <summary>
        /// The values go into a Bundle rather than fields, so a fragment recreated by the framework
        /// still has them for OnActivityCreated to read.
        /// </summary>
        public static TorsariaSpinOutputLinksFragment NewInstance(int deviceId, int parameterId, bool isSingleOutput)
        {
            var fragment = new TorsariaSpinOutputLinksFragment();

            var arguments = new Bundle();
            arguments.PutInt(TorsariaSpinOutputLinksFragment.EXTRA_ID, deviceId);
            arguments.PutInt(TorsariaSpinOutputLinksFragment.EXTRA_PARAM_ID, parameterId);
            arguments.PutBoolean(TorsariaSpinOutputLinksFragment.EXTRA_SINGLE_OUTPUT, isSingleOutput);
            fragment.Arguments = arguments;

            return fragment;
        }

        public void DiscardChanges()
        {
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            char[] selectedTorsariaModules = null;

            // A missing key yields 0, which is then passed to GetDevice.
            var deviceId = this.Arguments.GetInt(EXTRA_ID, 0);
            _device = EasySetApp.Current.DeviceManager.GetDevice(deviceId);

            var paramId = this.Arguments.GetInt(EXTRA_PARAM_ID, 0);
            var isSingleOutput = this.Arguments.GetBoolean(EXTRA_SINGLE_OUTPUT, false);

            var manager = EasySetApp.Current.TempPinCodeManager;
            // Every row gets this same static instance, and Validate later reads its Outputs.
            var tempPinCode = TorsariaSPinCodePagerAdapter._code;

            var listView = this.View.FindViewById<ListView>(Resource.Id.listView);

            // An empty value or "NONE" means no modules. Otherwise each character is one module
            // id, so "AB" gives modules "A" and "B".
            if (!string.IsNullOrEmpty(_device.TorsariaModules) && _device.TorsariaModules != "NONE")
                selectedTorsariaModules = _device.TorsariaModules.ToCharArray();

            var torsariaOutputLinksData = new List<TorsariaOutputLinksData>();
            // This row with an empty module string is always added, so the list has one more row
            // than there are modules. For example, "AB" yields three rows.
            torsariaOutputLinksData.Add(new TorsariaSpinOutputLinksData(manager, tempPinCode, ""));

            if (selectedTorsariaModules != null)
            {
                foreach (var module in selectedTorsariaModules)
                    torsariaOutputLinksData.Add(new TorsariaSpinOutputLinksData(manager, tempPinCode, module.ToString()));
            }

            var adapter = new OutputLinksAdapter(this.Activity, torsariaOutputLinksData, isSingleOutput);
            listView.Adapter = adapter;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.layout_torsaria_output_links, container, false);
        }

        public bool Validate()
        {
            // These two device types pass without any output check.
            if (_device.Type == (int)DeviceType.EasyManager || _device.Type == (int)DeviceType.ComNetDongle)
                return true;

            // An empty Outputs or "0" counts as no selection. Any other string passes.
            if (!string.IsNullOrEmpty(TorsariaSPinCodePagerAdapter._code.Outputs) && TorsariaSPinCodePagerAdapter._code.Outputs != "0")
                return true;

            Toast.MakeText(Activity, "Please select at least one output", ToastLength.Short).Show();

            return false;
        }
    }
}
