/*
 * Edits the general settings of a Zeus device in three sections: general options, Contact ID
 * location and input IDs, and the alarm receiver. The device ID comes from the fragment arguments.
 * The device's type sets an input count that sizes both the ZeusGeneralModel and the number of
 * input ID rows. Helper methods build rows whose getter and setter delegates go to the model, so
 * each dialog opens on the current value and the row text is refreshed from the model after a
 * change. Alarm phone numbers can be typed or picked from contacts; picked numbers return through
 * OnActivityResult, and both kinds pass through SetPhone.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using DeviceStorage;
using I18NPortable;

namespace EasySetDroid.Fragments.Zeus
{
    public class GeneralFragment : Android.Support.V4.App.Fragment
    {
        public const string EXTRA_ID = "deviceId";
        /// <summary>
        /// Upper bound for every seek-bar dialog built by AddLevelView.
        /// </summary>
        const int MAX_LEVEL = 15;

        ZeusGeneralModel _vm;
        Device device;

        SubValueView phonePrimaryView;
        SubValueView phoneSecondaryView;

        public static GeneralFragment NewInstance(int deviceId)
        {
            var f = new GeneralFragment();
            var args = new Bundle();
            args.PutInt(EXTRA_ID, deviceId);

            f.Arguments = args;

            return f;
        }

        // As many inputs as the Zeus pager gives the Inputs tab
        int InputsCount
        {
            get
            {
                // ZEUS4_MC and ZEUS4_VD give 4 inputs, ZEUS8 gives 8, and every other type falls
                // back to 2.
                if (device.Type == (int)DeviceType.ZEUS4_MC || device.Type == (int)DeviceType.ZEUS4_VD)
                    return 4;
                if (device.Type == (int)DeviceType.ZEUS8)
                    return 8;
                return 2;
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
            // The count is read once, so the model and the input ID loop use the same value.
            var inputsCount = InputsCount;
            _vm = new ZeusGeneralModel(EasySetApp.Current.SettingsManager, device.ID, inputsCount);

            var container = View.FindViewById<LinearLayout>(Resource.Id.container);

            //General
            var sectionView = new SectionView(Activity, "General".Translate());
            AddChoiceView(sectionView, "AlarmReportingMode".Translate(), _vm.AlarmReportingModes, () => _vm.AlarmReportingMode, () => _vm.AlarmReportingModeStr, val => _vm.AlarmReportingMode = val);
            AddChoiceView(sectionView, "CIDFormat".Translate(), _vm.AlarmReportingTextModes, () => _vm.AlarmReportingTextMode, () => _vm.AlarmReportingTextModeStr, val => _vm.AlarmReportingTextMode = val);
            AddChoiceView(sectionView, "GsmPriorityInput".Translate(), _vm.GsmPriorityOptions, () => _vm.GsmPriority, () => _vm.GsmPriorityStr, val => _vm.GsmPriority = val);

            SubValueView lineOpenTimeView;
            // The value is shown through the SecondsShort text, and the picker allows 0 to 600.
            sectionView.AddView(lineOpenTimeView = new SubValueView(Activity, "LineOpenTime".Translate(), "SecondsShort".Translate(_vm.LineOpenTime), true));
            lineOpenTimeView.Click += (sender, e) =>
            {
                DialogHelper.NumberPickerDialog(Activity, "LineOpenTime".Translate(), 0, 600, _vm.LineOpenTime, (int val) =>
                {
                    _vm.LineOpenTime = val;
                    lineOpenTimeView.Value = "SecondsShort".Translate(_vm.LineOpenTime);
                });
            };

            AddLevelView(sectionView, "MicrophoneLevel".Translate(), () => _vm.MicLevel, val => _vm.MicLevel = val);
            AddLevelView(sectionView, "SpeakerLevel".Translate(), () => _vm.SpkLevel, val => _vm.SpkLevel = val);
            AddTextView(sectionView, "OutgoingPrefix".Translate(), Android.Text.InputTypes.ClassPhone, () => _vm.OutgoingPrefix, () => _vm.OutgoingPrefixStr, val => _vm.OutgoingPrefix = val);
            AddTextView(sectionView, "ManualNetwork".Translate(), Android.Text.InputTypes.ClassNumber, () => _vm.ManualNetwork, () => _vm.ManualNetworkStr, val => _vm.ManualNetwork = val);
            AddTextView(sectionView, "LocalAreaCode".Translate(), Android.Text.InputTypes.ClassPhone, () => _vm.Lan, () => _vm.LanStr, val => _vm.Lan = val);

            var dtmfView = new CheckboxView(Activity, "DtmfControl".Translate(), _vm.DtmfControl, false);
            sectionView.AddView(dtmfView);
            dtmfView.CheckedChanged += (bool val) => { _vm.DtmfControl = val; };
            container.AddView(sectionView);

            //Contact ID location and input IDs
            sectionView = new SectionView(Activity, "ContactIDs".Translate());
            SubValueView locationView;
            // The divider flag is true whenever input rows follow. InputsCount is at least 2, so
            // the flag is always set here.
            sectionView.AddView(locationView = new SubValueView(Activity, "LocationId".Translate(), _vm.LocationIDStr, inputsCount > 0));
            locationView.Click += (sender, e) =>
            {
                DialogHelper.TextEntryDialog2(Activity, "LocationId".Translate(), _vm.LocationIDText, _vm.LocationIDValue, "Text".Translate(), "Value".Translate(),
                                              (string text, string value) =>
                                              {
                                                  _vm.LocationIDText = text;
                                                  _vm.LocationIDValue = value;
                                                  locationView.Value = _vm.LocationIDStr;
                                              });
            };
            for (int i = 1; i <= inputsCount; i++)
            {
                // The copy is needed because the for variable is shared by all iterations; without
                // it, every handler would see inputsCount + 1 once the loop ends.
                var input = i;
                // Only the last input row, where input equals inputsCount, is drawn without a
                // divider.
                var inputView = new SubValueView(Activity, "InputId".Translate(input), _vm.GetInputIDStr(input), input < inputsCount);
                sectionView.AddView(inputView);
                inputView.Click += (sender, e) =>
                {
                    DialogHelper.TextEntryDialog2(Activity, "InputId".Translate(input), _vm.GetInputIDText(input), _vm.GetInputIDValue(input), "Text".Translate(), "Value".Translate(),
                                                  (string text, string value) =>
                                                  {
                                                      // Text and value are stored together for this input,
                                                      // and then the row text is read back from the model.
                                                      _vm.SetInputIDValues(input, text, value);
                                                      inputView.Value = _vm.GetInputIDStr(input);
                                                  });
                };
            }
            container.AddView(sectionView);

            //Alarm receiver
            sectionView = new SectionView(Activity, "AlarmReceiver".Translate());
            sectionView.AddView(phonePrimaryView = new SubValueView(Activity, "AlarmPhone".Translate(1), _vm.PhonePrimaryStr, true));
            // The current number is read at tap time, so the dialog opens on whatever is stored
            // now.
            phonePrimaryView.Click += (sender, e) => EditPhone(1, _vm.PhonePrimary, RequestCodes.ZeusAlarmPhone1);
            sectionView.AddView(phoneSecondaryView = new SubValueView(Activity, "AlarmPhone".Translate(2), _vm.PhoneSecondaryStr, true));
            phoneSecondaryView.Click += (sender, e) => EditPhone(2, _vm.PhoneSecondary, RequestCodes.ZeusAlarmPhone2);

            AddLevelView(sectionView, "AlarmMicrophoneLevel".Translate(), () => _vm.MicLevelAlarm, val => _vm.MicLevelAlarm = val);
            AddLevelView(sectionView, "AlarmSpeakerLevel".Translate(), () => _vm.SpkLevelAlarm, val => _vm.SpkLevelAlarm = val);

            SubValueView resendsView;
            sectionView.AddView(resendsView = new SubValueView(Activity, "MaxResends".Translate(), _vm.MaxResendsOnFailure.ToString(), true));
            resendsView.Click += (sender, e) =>
            {
                DialogHelper.NumberPickerDialog(Activity, "MaxResends".Translate(), 0, 9, _vm.MaxResendsOnFailure, (int val) =>
                {
                    _vm.MaxResendsOnFailure = val;
                    resendsView.Value = _vm.MaxResendsOnFailure.ToString();
                });
            };

            SubValueView periodicView;
            // This is the last row of the section, so it has no divider. The picker allows 0 to
            // 1440.
            sectionView.AddView(periodicView = new SubValueView(Activity, "PeriodicConnection".Translate(), _vm.AlarmPeriodicConnectionStr, false));
            periodicView.Click += (sender, e) =>
            {
                DialogHelper.NumberPickerDialog(Activity, "PeriodicConnection".Translate(), 0, 1440, _vm.AlarmPeriodicConnection, (int val) =>
                {
                    _vm.AlarmPeriodicConnection = val;
                    periodicView.Value = _vm.AlarmPeriodicConnectionStr;
                });
            };
            container.AddView(sectionView);
        }

        /// <summary>
        /// Adds a row labelled by getText. A tap opens a single-choice dialog set to getValue() at
        /// that moment; a pick calls setValue and then reads getText again, so the label follows
        /// the model's own formatting.
        /// </summary>
        void AddChoiceView(SectionView sectionView, string caption, string[] options, Func<int> getValue, Func<string> getText, Action<int> setValue)
        {
            var view = new SubValueView(Activity, caption, getText(), true);
            sectionView.AddView(view);
            view.Click += (sender, e) =>
            {
                DialogHelper.SingleChoiceDialog(Activity, caption, options, getValue(), (int idx) =>
                {
                    setValue(idx);
                    view.Value = getText();
                });
            };
        }

        /// <summary>
        /// Shows the raw number as the label and edits it with a seek bar from the current value up
        /// to MAX_LEVEL. After a change, the label is read again through getValue, so it shows the
        /// value the model kept.
        /// </summary>
        void AddLevelView(SectionView sectionView, string caption, Func<int> getValue, Action<int> setValue)
        {
            var view = new SubValueView(Activity, caption, getValue().ToString(), true);
            sectionView.AddView(view);
            view.Click += (sender, e) =>
            {
                DialogHelper.SeekBarDialog(Activity, caption, getValue(), MAX_LEVEL, (int val) =>
                {
                    setValue(val);
                    view.Value = getValue().ToString();
                });
            };
        }

        /// <summary>
        /// getValue supplies the raw text to edit and getText the display form, and the two can
        /// differ. The input type selects the keyboard.
        /// </summary>
        void AddTextView(SectionView sectionView, string caption, Android.Text.InputTypes type, Func<string> getValue, Func<string> getText, Action<string> setValue)
        {
            var view = new SubValueView(Activity, caption, getText(), true);
            sectionView.AddView(view);
            view.Click += (sender, e) =>
            {
                DialogHelper.TextEntryDialog(Activity, caption, getValue(), "", (string val) =>
                {
                    setValue(val);
                    view.Value = getText();
                }, 0, type);
            };
        }

        /// <summary>
        /// Loads contacts asynchronously, moves to the UI thread and shows a phone dialog with
        /// them. The positive button stores the typed number. The neutral button opens the system
        /// contact picker with requestCode, so OnActivityResult can tell which phone field the pick
        /// is for. Any other button does nothing.
        /// </summary>
        void EditPhone(int number, string value, RequestCodes requestCode)
        {
            ContentUtils.GetContactsAsync(Activity, (string[] contacts) =>
            {
                Activity.RunOnUiThread(() =>
                {
                    DialogHelper.PhoneEntryDialog(Activity, "AlarmPhone".Translate(number), value, contacts, (DialogButtonType btn, string phone) =>
                    {
                        if (btn == DialogButtonType.Positive)
                        {
                            SetPhone(requestCode, phone);
                        }
                        else if (btn == DialogButtonType.Neutral)
                        {
                            StartActivityForResult(new Intent(Intent.ActionPick, ContactsContract.Contacts.ContentUri), (int)requestCode);
                        }
                    });
                });
            });
        }

        /// <summary>
        /// Typed and picked numbers are both filtered by RegionHelper before they are stored. Any
        /// request code other than ZeusAlarmPhone1 writes the secondary phone, so callers must pass
        /// one of the two phone codes.
        /// </summary>
        void SetPhone(RequestCodes requestCode, string phone)
        {
            phone = RegionHelper.FilterPhoneNumberString(phone);
            if (requestCode == RequestCodes.ZeusAlarmPhone1)
            {
                _vm.PhonePrimary = phone;
                phonePrimaryView.Value = _vm.PhonePrimaryStr;
            }
            else
            {
                _vm.PhoneSecondary = phone;
                phoneSecondaryView.Value = _vm.PhoneSecondaryStr;
            }
        }

        public override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Only the two phone request codes with an OK result are handled, so a cancelled pick
            // changes nothing.
            if ((requestCode == (int)RequestCodes.ZeusAlarmPhone1 || requestCode == (int)RequestCodes.ZeusAlarmPhone2) && resultCode == Result.Ok)
            {
                var phone = ContentUtils.GetContactFromResolver(Activity, data);
                // An empty lookup result leaves the stored phone as it was.
                if (!string.IsNullOrEmpty(phone))
                {
                    // The request code comes back as an int, so casting it back selects the same
                    // field the pick started from.
                    SetPhone((RequestCodes)requestCode, phone);
                }
            }
        }
    }
}
