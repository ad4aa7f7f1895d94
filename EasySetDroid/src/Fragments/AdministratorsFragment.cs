/*
 * Settings page for a device's administrators. It builds a common settings section and one section
 * per administrator from an AdministratorsModel; each row opens a picker or dialog whose callback
 * writes the model and refreshes that row's text. Rows and flags depend on the device type: Zeus
 * types get a control option and alarm flags, while others get test, credit, call and log flags
 * plus optional notification and temperature flags. Picking a phone number from contacts goes
 * through the activity result, with the admin and the row remembered in fields until the result
 * comes back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using DeviceStorage;
using I18NPortable;

namespace EasySetDroid.Fragments
{
    public class AdministratorsFragment : Android.Support.V4.App.Fragment
    {
        public const string EXTRA_ID = "deviceId";

        /// <summary>
        /// Holds the edited values; every row callback writes into it.
        /// </summary>
        AdministratorsModel _vm;
        Device device;

        /// <summary>
        /// Kept as fields so their click handlers can refresh the shown value after a change.
        /// </summary>
        SubValueView accessView;
        SubValueView autoCallView;
        SubValueView autoTestView;
        SubValueView autoTestTimeView;

        /// <summary>
        /// Set when the user opens the contacts picker and read in OnActivityResult; a second pick
        /// before a result replaces them.
        /// </summary>
        SingleAdminModel _pickedAdmin;
        SubValueView _pickedPhoneView;

        public static AdministratorsFragment NewInstance(int deviceId)
        {
            var f = new AdministratorsFragment();
            var args = new Bundle();
            args.PutInt(EXTRA_ID, deviceId);

            f.Arguments = args;

            return f;
        }

        /// <summary>
        /// The five Zeus types, lite variants included.
        /// </summary>
        bool IsZeus
        {
            get
            {
                return device.Type == (int)DeviceType.ZEUS4_MC ||
                       device.Type == (int)DeviceType.ZEUS4_MC_LITE ||
                       device.Type == (int)DeviceType.ZEUS4_VD ||
                       device.Type == (int)DeviceType.ZEUS4_VD_LITE ||
                       device.Type == (int)DeviceType.ZEUS8;
            }
        }

        // Inputs an administrator can be notified about, as many as the device's Inputs tab shows (the admin record keeps four)
        int InputsCount
        {
            get
            {
                // Lite Zeus types are not listed, so ZEUS4_MC_LITE, which IsZeus counts as Zeus,
                // gets two inputs.
                if (device.Type == (int)DeviceType.ZEUS4_MC || device.Type == (int)DeviceType.ZEUS4_VD || device.Type == (int)DeviceType.ZEUS8)
                    return 4;
                if (device.Type == (int)DeviceType.GSW1 || device.Type == (int)DeviceType.WIGI || device.Type == (int)DeviceType.WLOCK)
                    return 1;
                return 2;
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Not attached here; Android adds the returned view to the container itself.
            return inflater.Inflate(Resource.Layout.FragmentOptionsSolo, container, false);
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            // Runs after OnCreateView, so View already holds the inflated layout searched below.
            base.OnActivityCreated(savedInstanceState);

            // Device id from the arguments, 0 when missing.
            device = EasySetApp.Current.DeviceManager.GetDevice(Arguments.GetInt(EXTRA_ID, 0));
            // The model gets the managers, the device id and the number of administrator rows
            // stored for the device.
            var adminsCount = EasySetApp.Current.AdminManager.GetAll(device.ID).Count();
            _vm = new AdministratorsModel(EasySetApp.Current.SettingsManager, EasySetApp.Current.AdminManager, adminsCount, device.ID);

            var container = View.FindViewById<LinearLayout>(Resource.Id.container);

            //Common settings
            var sectionView = new SectionView(Activity, "Settings".Translate());
            sectionView.AddView(accessView = new SubValueView(Activity, "ControlAccess".Translate(), _vm.GetSelectedDescription(), true));
            accessView.Click += (sender, e) =>
            {
                // Opens at the current option index; the picked index is written to the model and
                // the row shows its description.
                DialogHelper.SingleChoiceDialog(Activity, "ControlAccess".Translate(), _vm.AccessOptions, _vm.AccessOption,
                                                (int idx) =>
                                                {
                                                    _vm.AccessOption = idx;
                                                    accessView.Value = _vm.GetSelectedDescription();
                                                });
            };

            sectionView.AddView(autoCallView = new SubValueView(Activity, "AutoCall".Translate(), _vm.AutoCallStr, true));
            autoCallView.Click += (sender, e) =>
            {
                // Auto call is picked from 0 to 99.
                DialogHelper.NumberPickerDialog(Activity, "AutoCall".Translate(), 0, 99, _vm.AutoCall, (int val) =>
                {
                    _vm.AutoCall = val;
                    autoCallView.Value = _vm.AutoCallStr;
                });
            };

            sectionView.AddView(autoTestView = new SubValueView(Activity, "AutoTest".Translate(), _vm.AutoTestStr, true));
            autoTestView.Click += (sender, e) =>
            {
                // Auto test is picked from 0 to 240.
                DialogHelper.NumberPickerDialog(Activity, "AutoTest".Translate(), 0, 240, _vm.AutoTest, (int val) =>
                {
                    _vm.AutoTest = val;
                    autoTestView.Value = _vm.AutoTestStr;
                });
            };

            // No divider under the last row of the section.
            sectionView.AddView(autoTestTimeView = new SubValueView(Activity, "AutoTestTime".Translate(), _vm.AutoTestTimeStr, false));
            autoTestTimeView.Click += (sender, e) =>
            {
                // Picks by index into the model's time options.
                DialogHelper.StringPickerDialog(Activity, "AutoTestTime".Translate(), _vm.AutoTestTime, _vm.AutoTestTimeOptions, (int idx) =>
                {
                    _vm.AutoTestTime = idx;
                    autoTestTimeView.Value = _vm.AutoTestTimeStr;
                }, false);
            };
            container.AddView(sectionView);

            //Administrators
            for (int i = 0; i < _vm.SingleAdmins.Count; i++)
            {
                container.AddView(CreateAdminSection(i));
            }
        }

        SectionView CreateAdminSection(int index)
        {
            var admin = _vm.SingleAdmins[index];
            // Titles count from 1: index 0 is translated with 1.
            var sectionView = new SectionView(Activity, "Administrator".Translate(index + 1));

            var phoneView = new SubValueView(Activity, "PhoneNumber".Translate(), admin.PhoneNumberDescr, true);
            sectionView.AddView(phoneView);
            phoneView.Click += (sender, e) =>
            {
                // Contacts come back in a callback, so the dialog is opened back on the UI thread.
                ContentUtils.GetContactsAsync(Activity, (string[] contacts) =>
                {
                    Activity.RunOnUiThread(() =>
                    {
                        DialogHelper.PhoneEntryDialog(Activity, "PhoneNumber".Translate(), admin.PhoneNumber, contacts, (DialogButtonType btn, string value) =>
                        {
                            // OK stores the typed number and the neutral button opens the system
                            // contact picker; any other button changes nothing.
                            if (btn == DialogButtonType.Positive)
                            {
                                admin.PhoneNumber = value;
                                phoneView.Value = admin.PhoneNumberDescr;
                            }
                            else if (btn == DialogButtonType.Neutral)
                            {
                                // Remembered for OnActivityResult, which gets only the picked
                                // contact.
                                _pickedAdmin = admin;
                                _pickedPhoneView = phoneView;
                                // Started from the fragment, so the result arrives in this
                                // fragment's OnActivityResult.
                                StartActivityForResult(new Intent(Intent.ActionPick, ContactsContract.Contacts.ContentUri), (int)RequestCodes.AdminPhoneNumber);
                            }
                        });
                    });
                });
            };

            var nameView = new SubValueView(Activity, "UserName".Translate(), admin.UserNameDescr, true);
            sectionView.AddView(nameView);
            nameView.Click += (sender, e) =>
            {
                DialogHelper.TextEntryDialog(Activity, "UserName".Translate(), admin.UserName, "", (string val) =>
                {
                    admin.UserName = val;
                    nameView.Value = admin.UserNameDescr;
                });
            };

            //Notification flags
            var flags = new List<CheckboxView>();
            // Only Zeus devices get the admin control row, set from the Zeus control options.
            if (IsZeus)
            {
                var controlView = new SubValueView(Activity, "AdminControl".Translate(), admin.GetSelectedDescription(), true);
                sectionView.AddView(controlView);
                controlView.Click += (sender, e) =>
                {
                    DialogHelper.SingleChoiceDialog(Activity, "AdminControl".Translate(), ParamsConstants.ZeusControlOptions, admin.Control,
                                                    (int idx) =>
                                                    {
                                                        admin.Control = idx;
                                                        controlView.Value = admin.GetSelectedDescription();
                                                    });
                };
            }

            // Input flags come first in every section, followed by the type-specific flags.
            AddInputFlags(flags, admin);
            if (IsZeus)
            {
                flags.Add(CreateFlag("SystemTamper", admin.TamperSwitch, val => admin.TamperSwitch = val));
                flags.Add(CreateFlag("InputArmDisarm", admin.SystemOnOff, val => admin.SystemOnOff = val));
                flags.Add(CreateFlag("PowerDown", admin.PowerDown, val => admin.PowerDown = val));
                flags.Add(CreateFlag("LowBattery", admin.LowBattery, val => admin.LowBattery = val));
            }
            else
            {
                flags.Add(CreateFlag("PeriodicTest", admin.PeriodicTest, val => admin.PeriodicTest = val));
                flags.Add(CreateFlag("LowCreditAlert", admin.LowCreditAlert, val => admin.LowCreditAlert = val));
                flags.Add(CreateFlag("UnauthorizedCallOrSMS", admin.NotAuthorizedCall, val => admin.NotAuthorizedCall = val));
                flags.Add(CreateFlag("LogFull", admin.LogStatus, val => admin.LogStatus = val));
                // The notification flag appears only when the model enables notifications, and the
                // temperature flag only for devices that support it.
                if (_vm.NotifsEnabled)
                {
                    flags.Add(CreateFlag("AdminNotification", admin.Notifications, val => admin.Notifications = val));
                }
                if (device.SupportsTemperature)
                {
                    flags.Add(CreateFlag("TemperatureManagement", admin.Temperature, val => admin.Temperature = val));
                }
            }

            foreach (var flag in flags)
            {
                sectionView.AddView(flag);
            }
            // flags always holds at least the first input flag, so there is a last row; its
            // divider is hidden where the section ends.
            flags.Last().ItemDivider = false;

            return sectionView;
        }

        void AddInputFlags(List<CheckboxView> flags, SingleAdminModel admin)
        {
            // Each check adds the next input: ZEUS8 gives four rows for inputs 1 to 4, GSW1 gives
            // only input 1, and the default count of two gives inputs 1 and 2.
            var count = InputsCount;
            flags.Add(CreateFlag("InputNumber", admin.LinkInput1, val => admin.LinkInput1 = val, 1));
            if (count > 1)
                flags.Add(CreateFlag("InputNumber", admin.LinkInput2, val => admin.LinkInput2 = val, 2));
            if (count > 2)
                flags.Add(CreateFlag("InputNumber", admin.LinkInput3, val => admin.LinkInput3 = val, 3));
            if (count > 3)
                flags.Add(CreateFlag("InputNumber", admin.LinkInput4, val => admin.LinkInput4 = val, 4));
        }

        /// <summary>
        /// args fill the translated caption, such as the input number; each switch change is
        /// written straight to the admin model through setValue.
        /// </summary>
        CheckboxView CreateFlag(string key, bool value, Action<bool> setValue, params object[] args)
        {
            var view = new CheckboxView(Activity, key.Translate(args), value, true);
            // The starting value is set inside CheckboxView before this handler is attached, so
            // creating the row writes nothing.
            view.CheckedChanged += (bool val) => { setValue(val); };

            return view;
        }

        public override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Acts only on this request's Ok result with a pending pick; a cancelled picker leaves
            // the number unchanged.
            if (requestCode == (int)RequestCodes.AdminPhoneNumber && resultCode == Result.Ok && _pickedAdmin != null)
            {
                var number = ContentUtils.GetContactFromResolver(Activity, data);
                // An empty or missing number leaves the admin's number as it was.
                if (!string.IsNullOrEmpty(number))
                {
                    _pickedAdmin.PhoneNumber = number;
                    _pickedPhoneView.Value = _pickedAdmin.PhoneNumberDescr;
                }
            }
        }
    }
}
