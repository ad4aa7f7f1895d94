/*
 * Presents a device's intercom settings as typed properties. GetData looks up each Settings record
 * by key and builds one IntercomButtonViewModel per button, numbered from 1. The properties then
 * read and write those records through the base helpers, passing a fallback for each setting and
 * storing booleans as "1" or "0". The two button toggles forward to the first two button models.
 */
using System.Collections.Generic;
using I18NPortable;

namespace DeviceStorage
{
    public class IntercomSettingsModel : SettingsModel
    {
        private Settings _microphoneLevel;
        private Settings _speakerLevel;
        private Settings _lineOpenTime;
        private Settings _muteRinging;
        private Settings _muteBeepSound;
        private Settings _intercomNumberAsCID;
        private Settings _disabledPeopleAudioFeedBack;

        /// <summary>
        /// Filled in GetData. EnableIntercomButton1 and EnableIntercomButton2 use indexes 0 and 1,
        /// so they need at least two buttons.
        /// </summary>
        public List<IntercomButtonViewModel> Buttons;

        public int MicrophoneLevel
        {
            // The second argument is the fallback passed to GetIntProperty: 15 for the microphone,
            // 10 for the speaker and 60 for the line open time.
            get { return GetIntProperty(_microphoneLevel, 15); }
            set { SetIntProperty(_microphoneLevel, value); }
        }

        public int SpeakerLevel
        {
            get { return GetIntProperty(_speakerLevel, 10); }
            set { SetIntProperty(_speakerLevel, value); }
        }

        public int LineOpenTime
        {
            get { return GetIntProperty(_lineOpenTime, 60); }
            set { SetIntProperty(_lineOpenTime, value); }
        }

        public bool HasSupportForDisabledPeople
        {
            // True only when GetProperty returned a record for the accessibility feedback key.
            get { return _disabledPeopleAudioFeedBack != null; }
        }

        public int DisabledPeopleAudioFeedback
        {
            get { return GetIntProperty(_disabledPeopleAudioFeedBack, 0); }
            set { SetIntProperty(_disabledPeopleAudioFeedBack, value); }
        }

        public bool MuteRinging
        {
            get { return GetBoolProperty(_muteRinging, false); }
            set { SetBoolProperty(_muteRinging, value, "1", "0"); }
        }

        public bool MuteBeepSound
        {
            get { return GetBoolProperty(_muteBeepSound, false); }
            set { SetBoolProperty(_muteBeepSound, value, "1", "0"); }
        }

        public bool IntercomNumberAsCID
        {
            get { return GetBoolProperty(_intercomNumberAsCID, false); }
            set { SetBoolProperty(_intercomNumberAsCID, value, "1", "0"); }
        }

        public bool EnableIntercomButton1
        {
            get { return Buttons[0].EnableIntercomButton; }
            set { Buttons[0].EnableIntercomButton = value; }
        }

        public bool EnableIntercomButton2
        {
            get { return Buttons[1].EnableIntercomButton; }
            set { Buttons[1].EnableIntercomButton = value; }
        }

        public string GetButtonStateText(int button)
        {
            // Button numbers are 1-based; any other number returns an empty string.
            string ret = "";
            switch (button)
            {
                case 1:
                    ret = EnableIntercomButton1 ? "Enabled".Translate() : "Disabled".Translate();
                    break;
                case 2:
                    ret = EnableIntercomButton2 ? "Enabled".Translate() : "Disabled".Translate();
                    break;
            }

            return ret;
        }

        /// <summary>
        /// toggleButtons is passed first and the count second, so GetData finds the count at
        /// args[1] and ignores args[0].
        /// </summary>
        public IntercomSettingsModel(SettingsManager manager, int deviceId, int btnsCount, bool toggleButtons)
            : base(manager, deviceId, toggleButtons, btnsCount)
        {
        }

        protected override void GetData(params object[] args)
        {
            var buttonsCount = (int) args[1];

            _microphoneLevel = GetProperty("sis-mic");
            _speakerLevel = GetProperty("sis-spk");
            _lineOpenTime = GetProperty("sig-lot");
            _muteRinging = GetProperty("sis-mut");
            _muteBeepSound = GetProperty("sis-buz");
            _intercomNumberAsCID = GetProperty("sig-kpcl");
            _disabledPeopleAudioFeedBack = GetProperty("sis-sdis");

            Buttons = new List<IntercomButtonViewModel>();
            for (int i = 0; i < buttonsCount; i++)
            {
                // Buttons use DbManager from the base and 1-based numbers, so index 0 holds button
                // 1.
                Buttons.Add(new IntercomButtonViewModel(DbManager, deviceId, i + 1));
            }
        }
    }
}
