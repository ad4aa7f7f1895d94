/*
 * Holds a device's event log settings. GetData looks up eight Settings records by key. The
 * properties read those records with a fallback for each setting, store booleans as "1" or "0",
 * and turn the log mode and the retrieval interval into display text. The Cfg properties hand out
 * the raw records so callers can tell whether the device has a setting at all, and ResetToDefault
 * uses the same null checks.
 */
using I18NPortable;

namespace DeviceStorage
{
    
    public class LogViewModel : SettingsModel
    {
        private Settings _autoLogClear;
        private Settings _logMode;
        private Settings _automaticLogRetrieval;
        private Settings _inputLog;
        private Settings _callerIDLog;
        private Settings _systemLog;
        private Settings _pinLog;
        private Settings _outputsLog;


        /// <summary>
        /// The same array is used to bound the log mode index and to display it.
        /// </summary>
        public string[] LogModeOptions { get { return ParamsConstants.LogModes; } }

        public bool AutoLogClear
        {
            get { return GetBoolProperty(_autoLogClear, false); }
            set { SetBoolProperty(_autoLogClear, value, "1", "0"); }
        }

        public int LogMode
        {
            // Bounded by the last index of LogModeOptions, which keeps LogModeStr's lookup inside
            // the array.
            get { return GetIntProperty(_logMode, 0, LogModeOptions.GetUpperBound(0)); }
            set { SetIntProperty(_logMode, value); }
        }

        public string LogModeStr { get { return LogModeOptions[LogMode]; } }

        /// <summary>
        /// Returns the record itself, which is null when GetProperty returned nothing for its key.
        /// </summary>
        public Settings AutoLogRetrievalCfg { get { return _automaticLogRetrieval; } }

        public int AutomaticLogRetrieval
        {
            get { return GetIntProperty(_automaticLogRetrieval, 0); }
            set { SetIntProperty(_automaticLogRetrieval, value); }
        }

        public string AutomaticLogRetrievalStr
        {
            get
            {
                // 0 means disabled; any other value is shown in hours, so 6 gives "6 h".
                if (AutomaticLogRetrieval != 0)
                    return AutomaticLogRetrieval + " h";

                return "Disabled".Translate();
            }
        }

        public Settings InputLogCfg { get { return _inputLog; } }

        public bool InputLog
        {
            // The event flags pass true as their fallback, unlike AutoLogClear, which passes
            // false.
            get { return GetBoolProperty(_inputLog, true); }
            set { SetBoolProperty(_inputLog, value, "1", "0"); }
        }

        public Settings CallerIDLogCfg { get { return _callerIDLog; } }

        public bool CallerIDLog
        {
            get { return GetBoolProperty(_callerIDLog, true); }
            set { SetBoolProperty(_callerIDLog, value, "1", "0"); }
        }

        public Settings SystemLogCfg { get { return _systemLog; } }

        public bool SystemLog
        {
            get { return GetBoolProperty(_systemLog, true); }
            set { SetBoolProperty(_systemLog, value, "1", "0"); }
        }

        public Settings PinLogCfg { get { return _pinLog; } }

        public bool PinLog
        {
            get { return GetBoolProperty(_pinLog, true); }
            set { SetBoolProperty(_pinLog, value, "1", "0"); }
        }

        public Settings OutputsLogCfg { get { return _outputsLog; } }

        public bool OutputsLog
        {
            get { return GetBoolProperty(_outputsLog, true); }
            set { SetBoolProperty(_outputsLog, value, "1", "0"); }
        }

        public LogViewModel(SettingsManager manager, int deviceId): base(manager, deviceId)
        {
        }

        public void ResetToDefault()
        {
            // LogMode and AutoLogClear are always reset. The other settings are written only when
            // their record exists, so absent ones are left alone. AutoLogClear resets to true even
            // though its getter's fallback is false.
            LogMode = 0;
            AutoLogClear = true;

            if (_automaticLogRetrieval != null)
                AutomaticLogRetrieval = 0;

            if (_inputLog != null)
                InputLog = true;

            if (_callerIDLog != null)
                CallerIDLog = true;

            if (_systemLog != null)
                SystemLog = true;

            if (_pinLog != null)
                PinLog = true;

            if (_outputsLog != null)
                OutputsLog = true;
        }

        protected override void GetData(params object[] args)
        {
            _logMode = GetProperty("sl-logi");
            _autoLogClear = GetProperty("sl-alc");
            _inputLog = GetProperty("sl-evin");
            _outputsLog = GetProperty("sl-evout");
            _callerIDLog = GetProperty("sl-evcn");
            _systemLog = GetProperty("sl-evs");
            _pinLog = GetProperty("sl-evpin");
            _automaticLogRetrieval = GetProperty("sl-lto");
        }
    }
}
