/*
 * Builds the intercom settings screen of one device from the fragment's arguments.
 * OnActivityCreated looks up the device and wraps its settings in an IntercomSettingsModel. It
 * then fills the layout's container with a common settings section, one section per model button,
 * and a link to intercom groups when the device has any. Each row shows a value read from the
 * model; clicking it opens a dialog whose callback writes the new value back and refreshes the row
 * text from the model. Call-number rows can also start the system contact picker: the slot and row
 * being edited wait in two fields until OnActivityResult stores the picked number.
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

namespace EasySetDroid.Fragments.Solo
{
    public class IntercomFragment : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Argument keys written by CreateArguments and read back in OnActivityCreated, so the
        /// arguments must be set before the fragment reaches that callback.
        /// </summary>
        public const string EXTRA_ID = "deviceId";
        public const string EXTRA_TOGGLE_BUTTONS = "toggleButtons";
        public const string EXTRA_KEYPAD = "keypad";
        /// <summary>
        /// Call slots per button, numbered 1 to 5 in CreateButtonSection; the name row of slot 5 is
        /// the last row of a button section and gets a false trailing flag.
        /// </summary>
        const int CALL_NUMBERS_COUNT = 5;

        IntercomSettingsModel _vm;
        Device device;

        SubValueView micLevelView;
        SubValueView speakerLevelView;
        SubValueView lineOpenTimeView;

        /// <summary>
        /// Slot and row waiting for a contact-picker result. They are set only when the Neutral
        /// button of the phone dialog starts the picker, and read in OnActivityResult.
        /// </summary>
        CallNumberModel _pickedNumber;
        SubValueView _pickedNumberView;

        public static IntercomFragment NewInstance(int deviceId, bool toggleButtons)
        {
            var f = new IntercomFragment();
            // Keypad is false here, so the number-as-CID row is never added for fragments made
            // through this factory.
            f.Arguments = CreateArguments(deviceId, toggleButtons, false);

            return f;
        }

        /// <summary>
        /// Protected static, so a derived fragment can build the same three arguments with its own
        /// toggle and keypad values.
        /// </summary>
        protected static Bundle CreateArguments(int deviceId, bool toggleButtons, bool keypad)
        {
            var args = new Bundle();
            args.PutInt(EXTRA_ID, deviceId);
            args.PutBoolean(EXTRA_TOGGLE_BUTTONS, toggleButtons);
            args.PutBoolean(EXTRA_KEYPAD, keypad);

            return args;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The shared options layout must contain a LinearLayout with id container, which
            // OnActivityCreated fills.
            return inflater.Inflate(Resource.Layout.FragmentOptionsSolo, container, false);
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // A missing id argument falls back to device ID 0. The result is dereferenced right
            // away, so the argument must name a device the manager knows.
            device = EasySetApp.Current.DeviceManager.GetDevice(Arguments.GetInt(EXTRA_ID, 0));
            var toggleButtons = Arguments.GetBoolean(EXTRA_TOGGLE_BUTTONS);
            var keypad = Arguments.GetBoolean(EXTRA_KEYPAD);
            // The model's Buttons list drives the per-button sections; the toggle flag is passed
            // both here and to CreateButtonSection.
            _vm = new IntercomSettingsModel(EasySetApp.Current.SettingsManager, device.ID, device.ButtonsCount, toggleButtons);

            var container = View.FindViewById<LinearLayout>(Resource.Id.container);

            //Common settings
            var sectionView = new SectionView(Activity, "Settings".Translate());
            sectionView.AddView(micLevelView = new SubValueView(Activity, "MicrophoneLevel".Translate(), _vm.MicrophoneLevel.ToString(), true));
            micLevelView.Click += (sender, e) =>
            {
                // The seek bar runs up to 15 and starts at the current level. The row is refreshed
                // from the model property rather than from val, so it shows whatever the model
                // stored.
                DialogHelper.SeekBarDialog(Activity, "MicrophoneLevel".Translate(), _vm.MicrophoneLevel, 15, (int val) =>
                {
                    _vm.MicrophoneLevel = val;
                    micLevelView.Value = _vm.MicrophoneLevel.ToString();
                });
            };

            sectionView.AddView(speakerLevelView = new SubValueView(Activity, "SpeakerLevel".Translate(), _vm.SpeakerLevel.ToString(), true));
            speakerLevelView.Click += (sender, e) =>
            {
                DialogHelper.SeekBarDialog(Activity, "SpeakerLevel".Translate(), _vm.SpeakerLevel, 15, (int val) =>
                {
                    _vm.SpeakerLevel = val;
                    speakerLevelView.Value = _vm.SpeakerLevel.ToString();
                });
            };

            // SecondsShort is a format string that takes the stored number, so a LineOpenTime of
            // 30 is shown in the translated short-seconds form of 30.
            sectionView.AddView(lineOpenTimeView = new SubValueView(Activity, "LineOpenTime".Translate(), "SecondsShort".Translate(_vm.LineOpenTime), true));
            lineOpenTimeView.Click += (sender, e) =>
            {
                // Line open time is picked between 0 and 600.
                DialogHelper.NumberPickerDialog(Activity, "LineOpenTime".Translate(), 0, 600, _vm.LineOpenTime, (int val) =>
                {
                    _vm.LineOpenTime = val;
                    lineOpenTimeView.Value = "SecondsShort".Translate(_vm.LineOpenTime);
                });
            };

            var muteRingingView = new CheckboxView(Activity, "MuteRinging".Translate(), _vm.MuteRinging, true);
            sectionView.AddView(muteRingingView);
            muteRingingView.CheckedChanged += (bool val) => { _vm.MuteRinging = val; };

            // The trailing flag is true exactly when another row follows in this section. keypad
            // || HasSupportForDisabledPeople are the conditions for the next two rows, and the CID
            // row's own flag is the condition for the audio-feedback row.
            var muteBeepView = new CheckboxView(Activity, "MuteBeepSound".Translate(), _vm.MuteBeepSound, keypad || _vm.HasSupportForDisabledPeople);
            sectionView.AddView(muteBeepView);
            muteBeepView.CheckedChanged += (bool val) => { _vm.MuteBeepSound = val; };

            if (keypad)
            {
                var numberAsCidView = new CheckboxView(Activity, "IntercomNumberAsCID".Translate(), _vm.IntercomNumberAsCID, _vm.HasSupportForDisabledPeople);
                sectionView.AddView(numberAsCidView);
                numberAsCidView.CheckedChanged += (bool val) => { _vm.IntercomNumberAsCID = val; };
            }

            if (_vm.HasSupportForDisabledPeople)
            {
                // The model keeps this option as an int: any nonzero value shows as checked, and
                // toggling writes back 1 or 0.
                var audioFeedbackView = new CheckboxView(Activity, "DisabledPeopleAudioFeedback".Translate(), _vm.DisabledPeopleAudioFeedback != 0, false);
                sectionView.AddView(audioFeedbackView);
                audioFeedbackView.CheckedChanged += (bool val) => { _vm.DisabledPeopleAudioFeedback = val ? 1 : 0; };
            }
            container.AddView(sectionView);

            //Buttons
            foreach (var button in _vm.Buttons)
            {
                // Each button gets its own section, built with the same toggle flag that was
                // passed to the model.
                container.AddView(CreateButtonSection(button, toggleButtons));
            }

            //Intercom groups
            if (device.GroupsCount > 0)
            {
                // The sectionView variable is reused: the settings section was already added to
                // the container, so this starts a new section.
                sectionView = new SectionView(Activity, "IntercomGroups".Translate());
                var groupsView = new DisclosureView(Activity, "IntercomGroups".Translate(), false);
                groupsView.SetDisclosureImage(Resource.Drawable.icon_disclosure_indicator, 22, 22);
                groupsView.Click += (sender, e) =>
                {
                    var intent = new Intent(Activity, typeof(IntercomGroupsActivity));
                    // The device ID is passed under the groups activity's own key, not under
                    // EXTRA_ID.
                    intent.PutExtra(IntercomGroupsActivity.EXTRA_ID, device.ID);
                    StartActivity(intent);
                };
                sectionView.AddView(groupsView);
                container.AddView(sectionView);
            }
        }

        SectionView CreateButtonSection(IntercomButtonViewModel button, bool toggleButtons)
        {
            // The section title is a format string filled with the button's number.
            var sectionView = new SectionView(Activity, "IntercomButton".Translate(button.Number));

            if (toggleButtons)
            {
                // The enable row is added only for devices created with toggleButtons true.
                var enableView = new CheckboxView(Activity, "EnableButton".Translate(), button.EnableIntercomButton, true);
                sectionView.AddView(enableView);
                enableView.CheckedChanged += (bool val) => { button.EnableIntercomButton = val; };
            }

            SubValueView delayView;
            sectionView.AddView(delayView = new SubValueView(Activity, "DelayNextCall".Translate(), button.DelayNextCallStr, true));
            delayView.Click += (sender, e) =>
            {
                // The delay is picked between 0 and 99. The row shows DelayNextCallStr, the
                // model's formatted text, not the raw number.
                DialogHelper.NumberPickerDialog(Activity, "DelayNextCall".Translate(), 0, 99, button.DelayNextCall, (int val) =>
                {
                    button.DelayNextCall = val;
                    delayView.Value = button.DelayNextCallStr;
                });
            };

            SubValueView hoursView;
            sectionView.AddView(hoursView = new SubValueView(Activity, "WorkingHours".Translate(), button.WorkingHours, true));
            hoursView.Click += (sender, e) =>
            {
                // The range dialog starts from the current start and end pair and offers
                // WorkingHoursOptions as choices. Its callback writes both ends before refreshing
                // the formatted WorkingHours text.
                DialogHelper.RangePickerDialog(Activity, "WorkingHours".Translate(), "From".Translate(), "To".Translate(),
                                               new[] { button.TimeZoneStart, button.TimeZoneEnd }, button.WorkingHoursOptions,
                                               (int from, int to) =>
                                               {
                                                   button.TimeZoneStart = from;
                                                   button.TimeZoneEnd = to;
                                                   hoursView.Value = button.WorkingHours;
                                               }, false);
            };

            for (int slot = 1; slot <= CALL_NUMBERS_COUNT; slot++)
            {
                // Each slot gets its own CallNumberModel keyed by device, button number and slot,
                // and each pair of rows captures that model and its views.
                var callNumber = new CallNumberModel(EasySetApp.Current.SettingsManager, device.ID, button.Number, slot);

                var numberView = new SubValueView(Activity, "CallNumber".Translate(slot), callNumber.CallNumberDescr, true);
                sectionView.AddView(numberView);
                numberView.Click += (sender, e) =>
                {
                    // The contact list loads asynchronously. The phone dialog is posted through
                    // RunOnUiThread because it must be created on the UI thread.
                    ContentUtils.GetContactsAsync(Activity, (string[] contacts) =>
                    {
                        Activity.RunOnUiThread(() =>
                        {
                            DialogHelper.PhoneEntryDialog(Activity, "CallNumber".Translate(callNumber.SlotNumber), callNumber.CallNumber, contacts, (DialogButtonType btn, string value) =>
                            {
                                // Positive stores the typed number, and Neutral hands off to the
                                // contact picker. Any other button leaves the slot unchanged.
                                if (btn == DialogButtonType.Positive)
                                {
                                    callNumber.CallNumber = value;
                                    numberView.Value = callNumber.CallNumberDescr;
                                }
                                else if (btn == DialogButtonType.Neutral)
                                {
                                    // The slot and row are remembered before the picker starts,
                                    // because its result arrives later in OnActivityResult.
                                    _pickedNumber = callNumber;
                                    _pickedNumberView = numberView;
                                    StartActivityForResult(new Intent(Intent.ActionPick, ContactsContract.Contacts.ContentUri), (int)RequestCodes.ButtonCallNumber);
                                }
                            });
                        });
                    });
                };

                // The name row's flag is false only for slot 5, the last row of the button
                // section.
                var nameView = new SubValueView(Activity, "CallNumberName".Translate(slot), callNumber.UserNameDescr, slot < CALL_NUMBERS_COUNT);
                sectionView.AddView(nameView);
                nameView.Click += (sender, e) =>
                {
                    DialogHelper.TextEntryDialog(Activity, "CallNumberName".Translate(callNumber.SlotNumber), callNumber.UserName, "UserName".Translate(), (string val) =>
                    {
                        callNumber.UserName = val;
                        nameView.Value = callNumber.UserNameDescr;
                    });
                };
            }

            return sectionView;
        }

        public override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // The result is applied only for this request code, an Ok result and a remembered
            // slot. The two fields are not saved with instance state, so after the fragment is
            // recreated they are null and the result is ignored.
            if (requestCode == (int)RequestCodes.ButtonCallNumber && resultCode == Result.Ok && _pickedNumber != null)
            {
                var number = ContentUtils.GetContactFromResolver(Activity, data);
                // A null or empty number from the resolver leaves the slot and its row as they
                // were.
                if (!string.IsNullOrEmpty(number))
                {
                    _pickedNumber.CallNumber = number;
                    _pickedNumberView.Value = _pickedNumber.CallNumberDescr;
                }
            }
        }
    }
}
