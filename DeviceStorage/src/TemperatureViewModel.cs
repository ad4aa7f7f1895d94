/*
 * Presents a device's thermostat and temperature alarm settings. GetData looks up ten Settings
 * records by key, and each property reads or writes one of them through the base helpers.
 * Properties that hold a choice pass the last index of their option array as the upper bound, and
 * their Str partners use that index to fetch display text. The other Str properties append a unit
 * to the number.
 */
using I18NPortable;

namespace DeviceStorage
{
    public class TemperatureViewModel : SettingsModel
    {
        private Settings _thermostatMode;
        private Settings _thermostatOutput;
        private Settings _ambientTemperature;
        private Settings _notificationMode;
        private Settings _minTemperature;
        private Settings _maxTemperature;
        private Settings _minLevelOutput;
        private Settings _maxLevelOutput;
        private Settings _measurementTime;
        private Settings _temperatureLog;

        /// <summary>
        /// Built anew on each read, so every Str lookup and every bound check calls
        /// GetOutputOptions again.
        /// </summary>
        public string[] OutputOptions { get { return ParamsConstants.GetOutputOptions(2, true); } }
        public string[] ThermostatModes { get { return ParamsConstants.ThermostatModes; } }
        public string[] NotificationModes { get { return ParamsConstants.NotificationModes; } }

        /// <summary>
        /// Relies on ThermostatMode being bounded by the array's last index.
        /// </summary>
        public string ThermostatModeStr { get { return ThermostatModes[ThermostatMode]; } }
        public int ThermostatMode
        {
            get { return GetIntProperty(_thermostatMode, 0, ThermostatModes.GetUpperBound(0)); }
            set { SetIntProperty(_thermostatMode, value); }
        }
        public string ThermostatOutputStr { get { return OutputOptions[ThermostatOutput]; } }
        public int ThermostatOutput
        {
            // Bounded by the last index of OutputOptions, so ThermostatOutputStr can index into
            // it.
            get { return GetIntProperty(_thermostatOutput, 0, OutputOptions.GetUpperBound(0)); }
            set { SetIntProperty(_thermostatOutput, value); }
        }
        public string AmbientTemperatureStr { get { return AmbientTemperature + " °C"; } }
        /// <summary>
        /// Unlike the option indexes, no upper bound is passed here.
        /// </summary>
        public int AmbientTemperature
        {
            get { return GetIntProperty(_ambientTemperature, 0); }
            set { SetIntProperty(_ambientTemperature, value); }
        }
        public string NotificationModeStr { get { return NotificationModes[NotificationMode]; } }
        public int NotificationMode
        {
            get { return GetIntProperty(_notificationMode, 0, NotificationModes.GetUpperBound(0)); }
            set { SetIntProperty(_notificationMode, value); }
        }
        public string MinTemperatureStr { get { return MinTemperature + " °C"; } }
        public int MinTemperature
        {
            // The minimum and maximum temperatures are independent settings; nothing here keeps
            // the minimum below the maximum.
            get { return GetIntProperty(_minTemperature, 0); }
            set { SetIntProperty(_minTemperature, value); }
        }
        public string MaxTemperatureStr { get { return MaxTemperature + " °C"; } }
        public int MaxTemperature
        {
            get { return GetIntProperty(_maxTemperature, 0); }
            set { SetIntProperty(_maxTemperature, value); }
        }
        /// <summary>
        /// The low-level and high-level outputs share the OutputOptions list with the thermostat
        /// output.
        /// </summary>
        public string MinLevelOutputStr { get { return OutputOptions[MinLevelOutput]; } }
        public int MinLevelOutput
        {
            get { return GetIntProperty(_minLevelOutput, 0, OutputOptions.GetUpperBound(0)); }
            set { SetIntProperty(_minLevelOutput, value); }
        }
        public string MaxLevelOutputStr { get { return OutputOptions[MaxLevelOutput]; } }
        public int MaxLevelOutput
        {
            get { return GetIntProperty(_maxLevelOutput, 0, OutputOptions.GetUpperBound(0)); }
            set { SetIntProperty(_maxLevelOutput, value); }
        }
        public string MeasurementTimeStr { get { return MeasurementTime + " sec"; } }
        public int MeasurementTime
        {
            // Passes 60 as the fallback, which MeasurementTimeStr shows as "60 sec".
            get { return GetIntProperty(_measurementTime, 60); }
            set { SetIntProperty(_measurementTime, value); }
        }
        public string TemperatureLogStr { get { return TemperatureLog + " hrs"; } }
        public int TemperatureLog
        {
            // Passes 1 as the fallback, which TemperatureLogStr shows as "1 hrs".
            get { return GetIntProperty(_temperatureLog, 1); }
            set { SetIntProperty(_temperatureLog, value); }
        }

        public TemperatureViewModel(SettingsManager manager, int deviceId) : base(manager, deviceId)
        {
        }

        /// <summary>
        /// The fields stay null until this runs, and every property works only on the records
        /// stored here.
        /// </summary>
        protected override void GetData(params object[] args)
        {
            _thermostatMode = GetProperty("tmts-tmod");
            _thermostatOutput = GetProperty("tmts-toa");
            _ambientTemperature = GetProperty("tmts-tamb");
            _notificationMode = GetProperty("tmas-nmod");
            _minTemperature = GetProperty("tmas-tmin");
            _maxTemperature = GetProperty("tmas-tmax");
            _minLevelOutput = GetProperty("tmas-tol");
            _maxLevelOutput = GetProperty("tmas-toh");
            _measurementTime = GetProperty("tmm-ttim");
            _temperatureLog = GetProperty("tmm-tlog");
        }
    }
}
