/*
 * Exposes a device's direct-mode settings: relay output mode, service button mode and a
 * working-hours window, each backed by one stored row that GetData finds by a fixed key. Getters
 * parse the stored strings with defaults, and setters write through the base helpers, which mark
 * rows changed and save them. The string properties turn the numbers into labels from
 * ParamsConstants or into translated text.
 */
using System.Collections.Generic;
using I18NPortable;

namespace DeviceStorage
{
    public class DirectModeModel : SettingsModel
    {
        private Settings _outputMode;
        private Settings _serviceMode;
        private Settings _timeZoneStartDirect;
        private Settings _timeZoneEndDirect;

        private List<string> _workingHoursOptions = null;

        public IList<string> OutputModes
        {
            get
            {
                return ParamsConstants.GetOutputOptions(2); //only 2 types of relay for this mode regardless, count available
            }
        }

        public IList<string> ButtonModes
        {
            get
            {
                return ParamsConstants.ServiceButtonModes;
            }
        }

        public int OutputMode //should be same as value in view model
        {
            // The value is stored 1-based and exposed 0-based: a stored "2" gives 1, and a missing
            // or unparsable value falls back to 1, which gives 0.
            get { return GetIntProperty(_outputMode, 1) - 1; }
            set { SetIntProperty(_outputMode, value + 1); }
        }

        public string OutputModeStr
        {
            get { return OutputModes[OutputMode]; }
        }

        public int ServiceMode
        {
            get { return GetIntProperty(_serviceMode, 0); }
            set { SetIntProperty(_serviceMode, value);}
        }

        public int TimeZoneStartDirect
        {
            get { return GetIntProperty(_timeZoneStartDirect, 0); }
            set { SetIntProperty(_timeZoneStartDirect, value); }
        }

        public int TimeZoneEndDirect
        {
            get { return GetIntProperty(_timeZoneEndDirect, 0); }
            set { SetIntProperty(_timeZoneEndDirect, value); }
        }

        public string WorkingHoursDirect
        {
            // This is built even when both hours are 0, giving "From 0:00 to 0:00" with the
            // translated words.
            get { return "From".Translate() + string.Format(" {0}:00 ", TimeZoneStartDirect) + "To".Translate().ToLower() + string.Format(" {0}:00", TimeZoneEndDirect); }
        }

        public string ServiceButtonStr
        {
            get { return ButtonModes[ServiceMode]; }
        }

        public IList<string> WorkingHoursOptions { get { return _workingHoursOptions; } }
        
        public DirectModeModel(SettingsManager manager, int deviceId) : base(manager, deviceId) {}

        /// <summary>
        /// OutputMode 0 is stored as "1". The setters skip rows whose value already matches, so
        /// only rows that differ get flagged.
        /// </summary>
        public void ResetToDefault()
        {
            OutputMode = 0;
            ServiceMode = 0;
            TimeZoneStartDirect = 0;
            TimeZoneEndDirect = 0;
        }

        protected override void GetData(params object[] args)
        {
            _outputMode = GetProperty("ssbda-tbou");
            _serviceMode = GetProperty("ssbg-tbe");
            _timeZoneStartDirect = GetProperty("ssbda-tbzs");
            _timeZoneEndDirect = GetProperty("ssbda-tbze");

            _workingHoursOptions = new List<string>();

            // Builds 25 entries, "0:00" through "24:00", so entry i is the label for hour i.
            for (int i = 0; i < 25; i++)
                _workingHoursOptions.Add(i.ToString() + ":00");
        }
    }
}
