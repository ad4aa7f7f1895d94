/*
 * Holds one intercom button's settings: whether it is enabled, the delay before a next call and an
 * hourly working window. GetData takes the button number from the base constructor's arguments,
 * fills the hour list and looks up the four rows, whose keys depend on that number. The properties
 * then read and write those rows through the base helpers.
 */
using System.Collections.Generic;
using I18NPortable;

namespace DeviceStorage
{
    public class IntercomButtonViewModel : SettingsModel
    {
        private  List<string> _workingHoursOptions = null;

        private Settings _enableIntercomButton;

        private Settings _delayNextCall;

        private Settings _timeZoneStart;
        private Settings _timeZoneEnd;

        public int Number { get; private set; }

        public IList<string> WorkingHoursOptions { get { return _workingHoursOptions; } }

        public bool EnableIntercomButton
        {
            get { return GetBoolProperty(_enableIntercomButton, false); }
            set { 
                // Button 2 stores "2" when enabled and any other button stores "1". Disabling
                // stores an empty string, which GetBoolProperty reads back as false, while any
                // non-empty value other than "0" reads as true.
                var settingsValue = Number == 2 ? "2" : "1";
                SetBoolProperty(_enableIntercomButton, value, settingsValue, ""); }
        }

        public int DelayNextCall
        {
            get { return GetIntProperty(_delayNextCall, 0); }
            set { SetIntProperty(_delayNextCall, value); }
        }

        public string DelayNextCallStr
        {
            get { return string.Format("{0} sec", DelayNextCall.ToString()); }
        }

        public int TimeZoneStart
        {
            get { return GetIntProperty(_timeZoneStart, 0); }
            set { SetIntProperty(_timeZoneStart, value); }
        }

        public int TimeZoneEnd
        {
            get { return GetIntProperty(_timeZoneEnd, 0); }
            set { SetIntProperty(_timeZoneEnd, value); }
        }

        public bool IsWorkingHoursEnabled
        {
            // Both hours at 0 means there is no window, so WorkingHours shows the translated
            // "Disabled" instead of "From 0:00 to 0:00".
            get { return TimeZoneStart != 0 || TimeZoneEnd != 0; }
        }

        public string WorkingHours
        {
            get { return IsWorkingHoursEnabled ? "From".Translate() + string.Format(" {0}:00 ", TimeZoneStart) + "To".Translate().ToLower() + string.Format(" {0}:00", TimeZoneEnd): "Disabled".Translate(); }
        }

        public IntercomButtonViewModel(SettingsManager manager, int deviceId, int buttonNumber)
            : base(manager, deviceId, buttonNumber)
        {

        }

        protected override void GetData(params object[] args)
        {
            Number = (int) args[0];
            // Only button 2 gets a suffix on the enable key; every other number reads the
            // unsuffixed key.
            var instance = Number == 2 ? "2" : "";

            _workingHoursOptions = new List<string>();

            for (int i = 0; i < 25; i++)
                _workingHoursOptions.Add(i.ToString() + ":00");

            _enableIntercomButton = GetProperty("sig-wmod" + instance); //[0|1|2]
            _delayNextCall = GetProperty(string.Format("ssbcm{0}-rtna", Number));
            _timeZoneStart = GetProperty(string.Format("ssbcm{0}-tzsa", Number));
            _timeZoneEnd = GetProperty(string.Format("ssbcm{0}-tzea", Number));

        }
    }
}
