/*
 * Edits a device's IP alarm-reporting settings: the reporting switch, protocol, APN, two server
 * addresses, port and resend count. Most rows read and write a ZeusAlarmServerModel built from the
 * device ID in the fragment arguments. Each dialog callback stores the new value in the model and
 * then refreshes its row label from the model's string form. The APN row instead writes the device
 * record itself through the device manager. APNs come from the app's ApnManager; when it holds
 * none, FetchApns loads them on a pool thread and returns to the UI thread to refresh the row and,
 * after a tap, open the picker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.OS;
using Android.Views;
using Android.Widget;
using DeviceStorage;
using I18NPortable;
using ServerConector;

namespace EasySetDroid.Fragments.Zeus
{
    public class AlarmServerFragment : Android.Support.V4.App.Fragment
    {
        public const string EXTRA_ID = "deviceId";

        ZeusAlarmServerModel _vm;
        Device device;

        SubValueView protocolView;
        SubValueView apnView;
        SubValueView address1View;
        SubValueView address2View;
        SubValueView portView;
        SubValueView resendsView;

        public static AlarmServerFragment NewInstance(int deviceId)
        {
            var f = new AlarmServerFragment();
            var args = new Bundle();
            args.PutInt(EXTRA_ID, deviceId);

            f.Arguments = args;

            return f;
        }

        // The APNs offered in the device's registered domain
        IList<ApnProvider> Apns
        {
            get
            {
                var apns = EasySetApp.Current.ApnManager.GetApns();
                // A RegisteredDomain of "3" keeps only APNs whose Domains is null or contains 3. A
                // value that does not parse as a byte, such as "abc" or "300", keeps the whole
                // list.
                if (!byte.TryParse(device.RegisteredDomain, out byte domain))
                    return apns;
                return apns.Where(a => a.Domains == null || a.Domains.Contains(domain)).ToList();
            }
        }

        string ApnStr
        {
            get
            {
                // When no APN in the filtered list has the device's Id, or the list is empty, the
                // row shows the translated NotSet text.
                var apn = Apns.FirstOrDefault(a => a.Id == device.Apn);
                return apn != null ? apn.Name : "NotSet".Translate();
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.FragmentOptionsSolo, container, false);
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            device = EasySetApp.Current.DeviceManager.GetDevice(Arguments.GetInt(EXTRA_ID, 0));
            _vm = new ZeusAlarmServerModel(EasySetApp.Current.SettingsManager, device.ID);

            var container = View.FindViewById<LinearLayout>(Resource.Id.container);
            var sectionView = new SectionView(Activity, "AlarmServer".Translate());

            var enabledView = new CheckboxView(Activity, "IPReporting".Translate(), _vm.ReportingEnabled, true);
            sectionView.AddView(enabledView);
            enabledView.CheckedChanged += (bool val) => { _vm.ReportingEnabled = val; };

            sectionView.AddView(protocolView = new SubValueView(Activity, "ReportingProtocol".Translate(), _vm.ReportingProtocolStr, true));
            protocolView.Click += (sender, e) =>
            {
                DialogHelper.SingleChoiceDialog(Activity, "ReportingProtocol".Translate(), _vm.ReportingProtocols, _vm.ReportingProtocol,
                                                (int idx) =>
                                                {
                                                    _vm.ReportingProtocol = idx;
                                                    protocolView.Value = _vm.ReportingProtocolStr;
                                                });
            };

            sectionView.AddView(apnView = new SubValueView(Activity, "Apn".Translate(), ApnStr, true));
            apnView.Click += (sender, e) =>
            {
                // A tap with an empty store fetches first, and the picker opens only if the fetch
                // yields entries.
                if (EasySetApp.Current.ApnManager.GetApns().Count > 0)
                    ShowApnDialog();
                else
                    FetchApns(true);
            };
            // A silent prefetch runs when the screen opens, so the row can show the APN name once
            // the list arrives.
            if (EasySetApp.Current.ApnManager.GetApns().Count == 0)
            {
                FetchApns(false);
            }

            sectionView.AddView(address1View = new SubValueView(Activity, "ServerAddress".Translate(1), _vm.IpAddressPrimaryStr, true));
            address1View.Click += (sender, e) =>
            {
                // Entry is capped at 15 characters, which fits a dotted address such as
                // 255.255.255.255.
                DialogHelper.TextEntryDialog(Activity, "ServerAddress".Translate(1), _vm.IpAddressPrimary, "", (string val) =>
                {
                    _vm.IpAddressPrimary = val;
                    address1View.Value = _vm.IpAddressPrimaryStr;
                }, 15, Android.Text.InputTypes.ClassNumber, true);
            };

            sectionView.AddView(address2View = new SubValueView(Activity, "ServerAddress".Translate(2), _vm.IpAddressSecondaryStr, true));
            address2View.Click += (sender, e) =>
            {
                DialogHelper.TextEntryDialog(Activity, "ServerAddress".Translate(2), _vm.IpAddressSecondary, "", (string val) =>
                {
                    _vm.IpAddressSecondary = val;
                    address2View.Value = _vm.IpAddressSecondaryStr;
                }, 15, Android.Text.InputTypes.ClassNumber, true);
            };

            sectionView.AddView(portView = new SubValueView(Activity, "ServerPort".Translate(), _vm.PortNumberStr, true));
            portView.Click += (sender, e) =>
            {
                // A port of 0 is offered as an empty field rather than as "0".
                DialogHelper.TextEntryDialog(Activity, "ServerPort".Translate(), _vm.PortNumber == 0 ? "" : _vm.PortNumber.ToString(), "", (string val) =>
                {
                    // Only 0 to 65535 is stored; "70000" or a non-number shows a toast and leaves
                    // the model and the label unchanged. The field allows at most 5 characters.
                    if (int.TryParse(val, out int port) && port >= 0 && port <= 65535)
                    {
                        _vm.PortNumber = port;
                        portView.Value = _vm.PortNumberStr;
                    }
                    else
                    {
                        Toast.MakeText(Activity, "PortNotValid".Translate(), ToastLength.Short).Show();
                    }
                }, 5, Android.Text.InputTypes.ClassNumber);
            };

            sectionView.AddView(resendsView = new SubValueView(Activity, "MaxResends".Translate(), _vm.MaxResendsOnFailure.ToString(), false));
            resendsView.Click += (sender, e) =>
            {
                // The picker limits resends to 0 through 9.
                DialogHelper.NumberPickerDialog(Activity, "MaxResends".Translate(), 0, 9, _vm.MaxResendsOnFailure, (int val) =>
                {
                    _vm.MaxResendsOnFailure = val;
                    resendsView.Value = _vm.MaxResendsOnFailure.ToString();
                });
            };

            container.AddView(sectionView);
        }

        void ShowApnDialog()
        {
            // The filtered list is taken once, so the index the dialog returns points into the
            // same list that was shown.
            var apns = Apns;
            // If the device's APN is not in the filtered list, FirstOrDefault yields null and no
            // list entry matches it.
            var selected = apns.IndexOf(apns.FirstOrDefault(a => a.Id == device.Apn));
            DialogHelper.SingleChoiceDialog(Activity, "Apn".Translate(), apns.Select(a => a.Name).ToList(), selected, (int idx) =>
            {
                // The pick is saved on the device record rather than in the model, and it is
                // persisted at once through UpdateDevice.
                device.Apn = apns[idx].Id;
                EasySetApp.Current.DeviceManager.UpdateDevice(device);
                apnView.Value = ApnStr;
            });
        }

        // The APN list comes from the server once and is kept in the local database
        void FetchApns(bool showDialog)
        {
            // A progress dialog appears only for a fetch started by a tap; the silent prefetch
            // passes false.
            var progress = showDialog ? DialogHelper.CreateProgressDialog(Activity, "PleaseWait".Translate()) : null;
            progress?.Show();

            // Activity is captured now because the fragment may be detached by the time the work
            // finishes, which leaves its Activity property null.
            var activity = Activity;
            ThreadPool.QueueUserWorkItem(async state =>
            {
                try
                {
                    // This runs off the UI thread. A null result leaves the stored list as it is.
                    var apns = await new Rest(EasySetApp.Current.AuthToken).GetApns();
                    if (apns != null)
                    {
                        EasySetApp.Current.ApnManager.UpdateApns(apns);
                    }
                }
                catch (Exception)
                {
                    // The stored list stays; an empty one is told below
                }

                // UI work has to go back to the main thread, and the captured activity is used
                // because the fragment's own may be gone.
                activity.RunOnUiThread(() =>
                {
                    // The dialog is dismissed before the detach check, so it does not stay on
                    // screen either way.
                    progress?.Dismiss();
                    // A detached fragment has no views left to update, so the method stops here.
                    if (Activity == null)
                        return;
                    apnView.Value = ApnStr;
                    if (!showDialog)
                        return;
                    // The store is checked again because a failed or empty fetch leaves it empty,
                    // and that case is reported as the server being unreachable.
                    if (EasySetApp.Current.ApnManager.GetApns().Count > 0)
                        ShowApnDialog();
                    else
                        Toast.MakeText(Activity, "ServerNotReachable".Translate(), ToastLength.Short).Show();
                });
            });
        }
    }
}
