/*
 * Presents a device's PIN-code settings: the table mode, the output mode for up to two code
 * groups, a keypad code limit and notifications. GetData looks up each row and sizes OutputModes
 * by whether the second output row exists. The getters fall back to 0 for out-of-range indexes, so
 * the Descr properties can index their label arrays. A property whose row is absent reads its
 * default, and its setter changes nothing because the base helpers ignore a null row.
 */
namespace DeviceStorage
{
    public class PinCodesSettingsViewModel : SettingsModel
    {
        private Settings  _tableMode;

        private Settings _codes1Output;
        private Settings _codes2Output;
        private Settings _limitKeyPadToLastNCodes;
        private Settings _notificationsEnabled;

        public string[] OutputModes { get; private set; }

        /// <summary>
        /// Field initializers run before the base constructor, so this array is already set when
        /// GetData runs and when TableMode reads its bound.
        /// </summary>
        public string[] TableModesDescr = ParamsConstants.TableModes;


        public string TableControlModeDescr
        {
            get
            {
                return this.TableModesDescr[TableMode];
            }
        }

        public int TableMode
        {
            get
            {
                // A stored index past the last label falls back to 0; with three labels, a stored
                // "5" reads as 0.
                return GetIntProperty(_tableMode, 0, TableModesDescr.GetUpperBound(0), null);
            }
            set
            {
                SetIntProperty(_tableMode, value);
            }
        }

        public bool HasCodes1Output { get { return _codes1Output != null; } }

        public int Codes1Output
        {
            get
            {
                // With only one output option the upper bound is 0, so any stored value above 0
                // reads as 0.
                return GetIntProperty(
                    _codes1Output,
                    0, //default mode
                    max: OutputModes.GetUpperBound(0));
            }
            set
            {
                SetIntProperty(_codes1Output, value);
            }
        }

        public int Codes2Output
        {
            get
            {
                return GetIntProperty(
                    _codes2Output,
                    0, //default mode
                    max: OutputModes.GetUpperBound(0));
            }
            set
            {
                SetIntProperty(_codes2Output, value);
            }
        }

        public bool HasKeyLimitsOption { get { return _limitKeyPadToLastNCodes != null; } }

        public int LimitKeyPadToLastNCodes
        {
            get { return GetIntProperty(_limitKeyPadToLastNCodes, 0); }
            set { SetIntProperty(_limitKeyPadToLastNCodes, value); }
        }

        public string Codes1OutputDescr
        {
            get
            {
                return this.OutputModes[ this.Codes1Output];
            }
        }

        public string Codes2OutputDescr
        {
            get
            {
                return this.OutputModes[this.Codes2Output];
            }
        }

        public bool NotificationsEnabled 
        {
            get
            {
                if( this._notificationsEnabled == null){ return false; }
                return GetBoolProperty(_notificationsEnabled, false);
            }
            // Writes "1" or "0" explicitly; when the row is null this does nothing.
            set { SetBoolProperty(_notificationsEnabled, value, defaultTrueVal: "1", defaultFalseVal: "0"); }
        }

        public PinCodesSettingsViewModel(SettingsManager manager, int deviceId) : base(manager, deviceId) {}

        protected override void GetData(params object[] args)
        {
            _tableMode = GetProperty("spcg-pmode");

            _codes1Output = GetProperty("spcg-pout1");
            _codes2Output = GetProperty("spcg-pout2");

            _notificationsEnabled = GetProperty("spcg-notf");
            _limitKeyPadToLastNCodes = GetProperty("spcg-plim");

            this.OutputModes = ParamsConstants.GetOutputOptions(this._codes2Output != null ? 2 : 1, isForWicketSetting: true);
        }

    }
}
