/*
 * Presents per-timer settings for a device through getters and setters keyed by timer number.
 * GetData takes the timer count from its first argument and builds one nested SingleTimerSettings
 * for each timer number from 1 to that count. Each entry loads five stored settings whose keys
 * contain its timer number. Lookups find the entry by TimerNo and read or write through the base
 * class's typed property helpers. The Descr getters turn a stored index into the matching option
 * string.
 */
using I18NPortable;
using System.Collections.Generic;

namespace DeviceStorage
{
    public class TimerSettingsModel : SettingsModel
    {
        public int TimersCount { private set; get; }

        private List<SingleTimerSettings> SingleTimerSett { set; get; }

        public string[] OutputOptions { get { return ParamsConstants.GetOutputOptions(TimersCount, true); } }

        public string[] ModeOptions { get { return ParamsConstants.TimerModeOptions; } }

        public string[] OutputModeOptions { get { return ParamsConstants.TimerOuputModes; } }

        #region Indexed Properties

        public int GetTimerMode(int timer)
        {
            // Find returns null for a timer number outside 1..TimersCount, so this lookup and the
            // others like it throw NullReferenceException for such input.
            return SingleTimerSett.Find(x => x.TimerNo.Equals(timer)).TimerMode;
        }

        public string GetTimerModeDescr(int timer)
        {
            var mode = SingleTimerSett.Find(x => x.TimerNo.Equals(timer)).TimerMode;
            // The stored mode is used directly as an index into ModeOptions, so a stored value
            // outside the option range throws.
            return ModeOptions[mode];
        }

        public void SetTimerMode(int timer, int idx)
        {
            SingleTimerSett.Find(x => x.TimerNo.Equals(timer)).TimerMode = idx;
        }

        public int GetTimerOutput(int timer)
        {
            return SingleTimerSett.Find(x => x.TimerNo.Equals(timer)).TimerOutput;
        }

        public string GetTimerOutputDescr(int timer)
        {
            var output = SingleTimerSett.Find(x => x.TimerNo.Equals(timer)).TimerOutput;
            // The stored output indexes OutputOptions, which ParamsConstants.GetOutputOptions
            // builds from TimersCount.
            return OutputOptions[output];
        }

        public void SetTimerOutput(int timer, int idx)
        {
            SingleTimerSett.Find(x => x.TimerNo.Equals(timer)).TimerOutput = idx;
        }

        public int GetTimerOutputMode(int timer)
        {
            return SingleTimerSett.Find(x => x.TimerNo.Equals(timer)).TimerOutputMode;
        }

        public void SetTimerOutputMode(int timer, int idx)
        {
            SingleTimerSett.Find(x => x.TimerNo.Equals(timer)).TimerOutputMode = idx;
        }

        public string GetTimerOutputModeDescr(int timer)
        {
            var outputMode = SingleTimerSett.Find(x => x.TimerNo.Equals(timer)).TimerOutputMode;
            // The stored output mode indexes TimerOuputModes directly.
            return OutputModeOptions[outputMode];
        }

        public string GetHolidays(int timer)
        {
            // Indexes by list position, not by TimerNo. This matches because GetData adds entries
            // for timers 1, 2, and so on in order. The result is null when no holidays setting was
            // found.
            return SingleTimerSett[timer - 1].HolidaysStr;
        }

        public bool GetTimerEnabled(int timer)
        {
            return SingleTimerSett.Find(x => x.TimerNo.Equals(timer)).TimerEnabled;
        }

        public string GetTimerEnabledDescr(int timer)
        {
            // Gives, for example, the translated "Enabled" text, " - ", and the tap hint.
            var enabledStr = GetTimerEnabled(timer) ? "Enabled".Translate() : "Disabled".Translate();
            return enabledStr + " - " + "TapToShowTimers".Translate();
        }

        public void SetTimerEnabled(int timer, bool value)
        {
            SingleTimerSett.Find(x => x.TimerNo.Equals(timer)).TimerEnabled = value;
        }

        #endregion Indexed Properties

        public TimerSettingsModel(SettingsManager man, int deviceId, int outputsCount)
                                                            : base(man, deviceId, outputsCount)
        {
        }

        protected override void GetData(params object[] args)
        {
            // Reads the timer count from the first argument. Entries are built for timers 1
            // through TimersCount inclusive, and a count of 0 leaves the list empty.
            TimersCount = (int)args[0];
            SingleTimerSett = new List<SingleTimerSettings>();
            for (int i = 1; i < TimersCount + 1; i++)
            {
                SingleTimerSett.Add(new SingleTimerSettings(DbManager, deviceId, i));
            }
        }

        #region SingleTimerSettings

        /// <summary>
        /// Holds one timer's stored settings, each kept as a Settings object fetched by key.
        /// Properties read and write through the base helpers, and the enabled flag is written as
        /// "1" or "0".
        /// </summary>
        private class SingleTimerSettings : SettingsModel
        {
            public int TimerNo { set; get; }

            public int TimerOutput
            {
                set
                {
                    SetIntProperty(_timerOutput, value);
                }
                get
                {
                    return GetIntProperty(_timerOutput);
                }
            }

            public int TimerMode
            {
                set
                {
                    SetIntProperty(_timerMode, value);
                }
                get
                {
                    return GetIntProperty(_timerMode);
                }
            }

            public int TimerOutputMode
            {
                set
                {
                    SetIntProperty(_timerOutputMode, value);
                }
                get
                {
                    return GetIntProperty(_timerOutputMode);
                }
            }

            public bool TimerEnabled
            {
                set
                {
                    SetBoolProperty(_timerEnabled, value, "1", "0");
                }
                get
                {
                    return GetBoolProperty(_timerEnabled);
                }
            }

            private
            Settings _timerOutput,
            _timerMode,
            _timerOutputMode,
            _timerEnabled,
            _holidays;

            /// <summary>
            /// The only setting read without a helper; it returns null when the setting object
            /// itself is null.
            /// </summary>
            public string HolidaysStr
            {
                get
                {
                    return _holidays == null ? null : _holidays.Value;
                }
            }
            #region Constructor

            public SingleTimerSettings(SettingsManager man,
                                       int deviceId,
                                       int timerNo)
                : base(man, deviceId, timerNo)
            {

            }

            #endregion Constructor

            protected override void GetData(params object[] args)
            {
                TimerNo = (int)args[0];

                // Each key contains the timer number twice: for timer 2 the output key is
                // "stt2-t2out" and the holidays key is "stt2-h2day".
                _timerOutput = GetProperty(string.Format("stt{0}-t{1}out",
                                                                    TimerNo,
                                                                    TimerNo));
                _timerMode = GetProperty(string.Format("stt{0}-t{1}mod",
                                                                    TimerNo,
                                                                    TimerNo));
                _timerEnabled = GetProperty(string.Format("stt{0}-t{1}en",
                                                                    TimerNo,
                                                                    TimerNo));
                _timerOutputMode = GetProperty(string.Format("stt{0}-t{1}mout",
                                                                    TimerNo,
                                                                    TimerNo));
                _holidays = GetProperty(string.Format("stt{0}-h{1}day",
                                                                    TimerNo,
                                                                    TimerNo));
            }
        }

        #endregion SingleTimerSettings
    }
}
