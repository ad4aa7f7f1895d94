/*
 * Adapts stored device settings for display and editing. The four Torsaria*SettingsData classes
 * each wrap one clip or pin record, its output links and a view model: getters read the record,
 * and setters go through the view model instead of assigning to the record. The SettingsModel
 * subclasses bind Settings entries by key in GetData and expose typed properties, plus "…Str"
 * strings that show a translated "NotSet" when a value is empty or zero. TimerHolidayModel keeps
 * its day/month list in memory and writes it back only when SaveData is called.
 */
using I18NPortable;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace DeviceStorage
{
    /// <summary>
    /// Getters read the Userclip directly, but no setter assigns to it; each setter goes through
    /// UserClipsViewModel, so any validation or persistence done there applies to every edit.
    /// </summary>
    public class TorsariaClipSettingsData
    {
        /// <summary>
        /// Held by reference, and LinksData returns this same list, so adding or removing links
        /// through LinksData changes what OutputLinks produces.
        /// </summary>
        readonly List<TorsariaOutputLinksData> _linksData;
        readonly Userclip _clip;
        readonly UserClipsViewModel _model;
        public List<TorsariaOutputLinksData> LinksData { get { return _linksData; } }

        public TorsariaClipSettingsData(Userclip clip, List<TorsariaOutputLinksData> linksData, UserClipsViewModel clipsData)
        {
            _clip = clip;
            _linksData = linksData;
            _model = clipsData;
        }

        public int Position { get { return _clip.Position; } }

        public string OutputLinks
        {
            get
            {
                // Appends each link's selected-outputs string with no separator and trims
                // whitespace only at the two ends; an empty link list yields "".
                var builder = new StringBuilder();
                foreach (var link in _linksData)
                {
                    builder.Append(link.GetSelectedOutputsString());
                }
                return builder.ToString().Trim();
            }
        }

        public string PhoneNumber
        {
            // Null or empty shows the translated "NotSet" text; the setter forwards the given
            // value as is.
            get { return !String.IsNullOrEmpty(_clip.PhoneNumber) ? _clip.PhoneNumber : "NotSet".Translate(); }
            set
            {
                // The phone number is passed to SetClipValue together with the clip it belongs to.
                _model.SetClipValue(_clip, value);
            }
        }

        public string Username
        {
            get { return _clip.Name; }
            set
            {
                _model.SetClipUsername(_clip, value);
            }
        }

        public bool SmsPermission
        {
            get { return _clip.SmsPermission; }
            set
            {
                _model.SetSmsPermissionValue(_clip, value);
            }
        }

        public bool AdminNotification
        {
            get { return _clip.Notify; }
            set
            {
                _model.SetNotifValue(_clip, value);
            }
        }
    }
    /// <summary>
    /// Same structure as the clip wrapper, but for a PinCode record, with the PIN itself held as a
    /// number.
    /// </summary>
    public class TorsariaPinSettingsData
    {
        readonly List<TorsariaOutputLinksData> _linksData;
        readonly PinCode _pin;
        readonly PincodesViewModel _model;
        public List<TorsariaOutputLinksData> LinksData { get { return _linksData; } }

        public TorsariaPinSettingsData(PinCode code, List<TorsariaOutputLinksData> linksData, PincodesViewModel pinsData)
        {
            _pin = code;
            _linksData = linksData;
            _model = pinsData;
        }

        public int Position { get { return _pin.Position; } }

        public string OutputLinks
        {
            get
            {
                var builder = new StringBuilder();
                foreach (var link in _linksData)
                {
                    builder.Append(link.GetSelectedOutputsString());
                }
                return builder.ToString().Trim();
            }
        }

        public string Pin
        {
            // The PIN is numeric, so leading zeros are not kept: a PIN entered as "0042" reads
            // back as "42".
            get { return _pin.Pin.ToString(); }
            set
            {
                // TryParse leaves 0 on failure, so empty, non-numeric or out-of-range text such as
                // "12a4" is passed on as 0 rather than throwing.
                long number = 0;
                long.TryParse(value, out number);
                _model.SetCodeValue(_pin, number);
            }
        }

        public string Username
        {
            get { return _pin.Name; }
            set
            {
                _model.SetNameValue(_pin, value);
            }
        }

        public bool AdminNotification
        {
            get { return _pin.Notify; }
            set
            {
                _model.SetNotificationValue(_pin, value);
            }
        }
    }

    /// <summary>
    /// Temporary-PIN wrapper; it adds the Antipass, Latch, HotelAccess and RulesWeekend flags, each
    /// of which reads the record and writes through SPincodesViewModel.
    /// </summary>
    public class TorsariaSPinSettingsData
    {
        readonly List<TorsariaOutputLinksData> _linksData;
        readonly TemporaryPinCode _pin;
        readonly SPincodesViewModel _model;
        public List<TorsariaOutputLinksData> LinksData { get { return _linksData; } }

        public TorsariaSPinSettingsData(TemporaryPinCode code, List<TorsariaOutputLinksData> linksData, SPincodesViewModel pinsData)
        {
            _pin = code;
            _linksData = linksData;
            _model = pinsData;
        }

        public int Position { get { return _pin.Position; } }

        public string OutputLinks
        {
            get
            {
                var builder = new StringBuilder();
                foreach (var link in _linksData)
                {
                    builder.Append(link.GetSelectedOutputsString());
                }
                return builder.ToString().Trim();
            }
        }

        public string Pin
        {
            get { return _pin.Pin.ToString(); }
            set
            {
                // As in the PinCode wrapper, text that fails to parse is passed to SetCodeValue as
                // 0.
                long number = 0;
                long.TryParse(value, out number);
                _model.SetCodeValue(_pin, number);
            }
        }

        public string Username
        {
            get { return _pin.Name; }
            set
            {
                _model.SetNameValue(_pin, value);
            }
        }

        public bool AdminNotification
        {
            get { return _pin.Notify; }
            set
            {
                _model.SetNotifValue(_pin, value);
            }
        }

        public bool Antipass
        {
            get { return _pin.Antipass; }
            set
            {
                _model.SetAntipassEnabled(_pin, value);
            }
        }

        public bool Latch
        {
            get { return _pin.Latch; }
            set
            {
                _model.SetLatchEnabled(_pin, value);
            }
        }

        /// <summary>
        /// Backed by the record's MasterCode flag and set through SetMasterCode.
        /// </summary>
        public bool HotelAccess
        {
            get { return _pin.MasterCode; }
            set
            {
                _model.SetMasterCode(_pin, value);
            }
        }

        public bool RulesWeekend
        {
            get { return _pin.RulesWeekend; }
            set
            {
                _model.SetWeekendRule(_pin, value);
            }
        }
    }

    /// <summary>
    /// Video-PIN wrapper; unlike the two other PIN wrappers, its Pin setter passes the text on
    /// without parsing it.
    /// </summary>
    public class TorsariaVideoPinSettingsData
    {
        readonly List<TorsariaOutputLinksData> _linksData;
        readonly VideoPinCode _pin;
        readonly VideoPinCodesModel _model;
        public List<TorsariaOutputLinksData> LinksData { get { return _linksData; } }

        public TorsariaVideoPinSettingsData(VideoPinCode code, List<TorsariaOutputLinksData> linksData, VideoPinCodesModel pinsData)
        {
            _pin = code;
            _linksData = linksData;
            _model = pinsData;
        }

        public int Position { get { return _pin.Position; } }

        public string OutputLinks
        {
            get
            {
                var builder = new StringBuilder();
                foreach (var link in _linksData)
                {
                    builder.Append(link.GetSelectedOutputsString());
                }
                return builder.ToString().Trim();
            }
        }

        public string Pin
        {
            get { return _pin.Pin.ToString(); }
            set
            {
                // The raw string reaches VideoPinCodesModel.SetCodeValue, so any conversion or
                // validation happens there.
                _model.SetCodeValue(_pin, value);
            }
        }

        public string Username
        {
            get { return _pin.Name; }
            set
            {
                _model.SetNameValue(_pin, value);
            }
        }

        public bool AdminNotification
        {
            get { return _pin.Notify; }
            set
            {
                _model.SetNotifValue(_pin, value);
            }
        }

        public bool RulesWeekend
        {
            get { return _pin.RulesWeekend; }
            set
            {
                _model.SetWeekendRule(_pin, value);
            }
        }

        public bool Antipass
        {
            get { return _pin.Antipass; }
            set
            {
                _model.SetAntipassEnabled(_pin, value);
            }
        }

        public bool Latch
        {
            get { return _pin.Latch; }
            set
            {
                _model.SetLatchEnabled(_pin, value);
            }
        }
    }

    /// <summary>
    /// Device-wide settings model. Each property reads and writes one Settings entry bound in
    /// GetData. Per-input ID label/value pairs are kept in one nested InputIDData per input,
    /// addressed with 1-based input numbers.
    /// </summary>
    public class ZeusGeneralModel : SettingsModel
    {
        /// <summary>
        /// Per-input model that holds only the label and value entries for one input number.
        /// </summary>
        class InputIDData : SettingsModel
        {
            private Settings _inputIDText;
            public string InputIDText
            {
                get { return _inputIDText.Value; }
                set
                {
                    SetStringProperty(_inputIDText, value);
                }
            }
            private Settings _inputIDValue;
            public string InputIDValue
            {
                get { return _inputIDValue.Value; }
                set
                {
                    SetStringProperty(_inputIDValue, value);
                }
            }

            public string InputIDStr
            {
                get
                {
                    // Three outcomes: no label gives "NotSet"; a label with an empty value gives
                    // e.g. "Door, NotSet"; label "Door" with value "5" gives "Door, 5".
                    string value = "NotSet".Translate();
                    if (String.IsNullOrEmpty(InputIDText))
                    {
                        return value;
                    }
                    if (!String.IsNullOrEmpty(InputIDValue))
                    {
                        value = InputIDValue;
                    }
                    return String.Format("{0}, {1}", InputIDText, value);
                }
            }

            public InputIDData(SettingsManager man, int deviceId, int input)
                : base(man, deviceId, input)
            {

            }

            protected override void GetData(params object[] args)
            {
                // The input number arrives as the first argument, matching the third constructor
                // argument; input 3 binds "sgai-label3" and "sgai-value3", while index 0 of the
                // same keys is used by the parent for the location ID.
                var i = (int)args[0];
                _inputIDText = GetProperty(string.Format("sgai-label{0}", i));
                _inputIDValue = GetProperty(string.Format("sgai-value{0}", i));
            }
        }

        /// <summary>
        /// Element i holds input i + 1, which is why every accessor below subtracts 1.
        /// </summary>
        private List<InputIDData> _inputsData;

        private Settings _alarmReportingMode;
        public string[] AlarmReportingModes { get { return ParamsConstants.AlarmReportingModes; } }
        public int AlarmReportingMode
        {
            // The max passed is the last index of AlarmReportingModes, the array that
            // AlarmReportingModeStr indexes with this value.
            get { return GetIntProperty(_alarmReportingMode, 0, max: AlarmReportingModes.GetUpperBound(0)); }
            set
            {
                SetIntProperty(_alarmReportingMode, value);
            }
        }
        public string AlarmReportingModeStr { get { return AlarmReportingModes[AlarmReportingMode]; } }

        /// <summary>
        /// Set only in GetData, from the input count, so the list of choices depends on how many
        /// inputs the device has.
        /// </summary>
        public string[] GsmPriorityOptions { get; private set; }
        private Settings _gsmPriority;
        public int GsmPriority
        {
            // Capped at the last index of GsmPriorityOptions, which GsmPriorityStr then indexes.
            get { return GetIntProperty(_gsmPriority, 0, max: GsmPriorityOptions.GetUpperBound(0)); }
            set
            {
                SetIntProperty(_gsmPriority, value);
            }
        }
        public string GsmPriorityStr { get { return GsmPriorityOptions[GsmPriority]; } }

        private Settings _alarmReportingTextMode;
        public string[] AlarmReportingTextModes { get { return ParamsConstants.AlarmReportingTextModes; } }
        public int AlarmReportingTextMode
        {
            get { return GetIntProperty(_alarmReportingTextMode, 0, max: AlarmReportingTextModes.GetUpperBound(0)); }
            set
            {
                SetIntProperty(_alarmReportingTextMode, value);
            }
        }
        public string AlarmReportingTextModeStr { get { return AlarmReportingTextModes[AlarmReportingTextMode]; } }

        private Settings _lineOpenTime;
        public int LineOpenTime
        {
            // 90 is the fallback given to GetIntProperty for this entry.
            get { return GetIntProperty(_lineOpenTime, 90); }
            set
            {
                SetIntProperty(_lineOpenTime, value);
            }
        }

        private Settings _micLevel;
        public int MicLevel
        {
            // The microphone and speaker levels, in normal and alarm variants, all pass 15 as
            // their fallback.
            get { return GetIntProperty(_micLevel, 15); }
            set
            {
                SetIntProperty(_micLevel, value);
            }
        }          

        private Settings _micLevelAlarm;
        public int MicLevelAlarm
        {
            get { return GetIntProperty(_micLevelAlarm, 15); }
            set
            {
                SetIntProperty(_micLevelAlarm, value);
            }
        }

        private Settings _spkLevel;
        public int SpkLevel
        {
            get { return GetIntProperty(_spkLevel, 15); }
            set
            {
                SetIntProperty(_spkLevel, value);
            }
        }

        private Settings _spkLevelAlarm;
        public int SpkLevelAlarm
        {
            get { return GetIntProperty(_spkLevelAlarm, 15); }
            set
            {
                SetIntProperty(_spkLevelAlarm, value);
            }
        }

        private Settings _maxResendsOnFailure;
        public int MaxResendsOnFailure
        {
            // No fallback is passed, so GetIntProperty's own default applies.
            get { return GetIntProperty(_maxResendsOnFailure); }
            set
            {
                SetIntProperty(_maxResendsOnFailure, value);
            }
        }

        private Settings _alarmPeriodicConnection;
        public int AlarmPeriodicConnection
        {
            get { return GetIntProperty(_alarmPeriodicConnection); }
            set
            {
                SetIntProperty(_alarmPeriodicConnection, value);
            }
        }
        public string AlarmPeriodicConnectionStr
        {
            get
            {
                // 0 is shown as "NotSet"; any other value, e.g. 30, becomes "30 min", with the
                // unit text left untranslated.
                if (AlarmPeriodicConnection != 0)
                {
                    return String.Format("{0} min", AlarmPeriodicConnection);
                }
                return "NotSet".Translate();
            }
        }

        private Settings _outgoingPrefix;
        public string OutgoingPrefix
        {
            get { return _outgoingPrefix.Value; }
            set
            {
                SetStringProperty(_outgoingPrefix, value);
            }
        }

        public string OutgoingPrefixStr
        {
            get
            {
                // Checks the raw entry value; an empty prefix shows the translated "NotSet".
                if (!String.IsNullOrEmpty(_outgoingPrefix.Value))
                {
                    return _outgoingPrefix.Value;
                }
                return "NotSet".Translate();
            }
        }

        private Settings _manualNetwork;
        public string ManualNetwork
        {
            get { return _manualNetwork.Value; }
            set
            {
                SetStringProperty(_manualNetwork, value);
            }
        }   

        public string ManualNetworkStr
        {
            get
            {
                if (!String.IsNullOrEmpty(_manualNetwork.Value))
                {
                    return _manualNetwork.Value;
                }
                return "NotSet".Translate();
            }
        }

        private Settings _lan;
        public string Lan
        {
            get { return _lan.Value; }
            set
            {
                SetStringProperty(_lan, value);
            }
        }

        public string LanStr
        {
            get
            {
                if (!String.IsNullOrEmpty(_lan.Value))
                {
                    return _lan.Value;
                }
                return "NotSet".Translate();
            }
        }

        /// <summary>
        /// Stored as "1" for true and "0" for false through the SetBoolProperty arguments; an
        /// unreadable value reads as false.
        /// </summary>
        private Settings _dtmfControl;
        public bool DtmfControl
        {
            get { return GetBoolProperty(_dtmfControl, false); }
            set
            {
                SetBoolProperty(_dtmfControl, value, "1", "0");
            }
        }

        /// <summary>
        /// Shows the translated "Enabled" or "Disabled" for the current DTMF flag.
        /// </summary>
        public string DtmfControlStr
        {
            get {
                if (!DtmfControl)
                    return "Disabled".Translate();
                return "Enabled".Translate();
            }
        }

        private Settings _phonePrimary;
        public string PhonePrimary
        {
            get { return _phonePrimary.Value; }
            set
            {
                SetStringProperty(_phonePrimary, value);
            }
        }

        public string PhonePrimaryStr
        {
            get
            {
                if (!String.IsNullOrEmpty(_phonePrimary.Value))
                {
                    return _phonePrimary.Value;
                }
                return "NotSet".Translate();
            }
        }

        private Settings _phoneSecondary;
        public string PhoneSecondary
        {
            get { return _phoneSecondary.Value; }
            set
            {
                SetStringProperty(_phoneSecondary, value);
            }
        }

        public string PhoneSecondaryStr
        {
            get
            {
                if (!String.IsNullOrEmpty(_phoneSecondary.Value))
                {
                    return _phoneSecondary.Value;
                }
                return "NotSet".Translate();
            }
        }

        private Settings _locationIDText;
        public string LocationIDText
        {
            get { return _locationIDText.Value; }
            set
            {
                SetStringProperty(_locationIDText, value);
            }
        }
        private Settings _locationIDValue;
        public string LocationIDValue
        {
            get { return _locationIDValue.Value; }
            set
            {
                SetStringProperty(_locationIDValue, value);
            }
        }

        /// <summary>
        /// Follows the same label-first rule as InputIDStr: no label gives "NotSet", a label
        /// without a value gives "label, NotSet".
        /// </summary>
        public string LocationIDStr
        {
            get
            {
                string value = "NotSet".Translate();
                if (String.IsNullOrEmpty(LocationIDText))
                {
                    return value;
                }
                if (!String.IsNullOrEmpty(LocationIDValue))
                {
                    value = LocationIDValue;
                }
                return String.Format("{0}, {1}", LocationIDText, value);
            }
        }

        /// <summary>
        /// input is 1-based: input 1 reads _inputsData[0]; 0, a negative number or a number above
        /// the input count makes the List indexer throw ArgumentOutOfRangeException.
        /// </summary>
        public string GetInputIDText(int input)
        {
            return _inputsData[input - 1].InputIDText;
        }
        public string GetInputIDValue(int input)
        {
            return _inputsData[input - 1].InputIDValue;
        }
        public string GetInputIDStr(int input)
        {
            return _inputsData[input - 1].InputIDStr;
        }
        /// <summary>
        /// Same 1-based indexing as the getters; only the value entry is changed.
        /// </summary>
        public void SetInputIDValue(int input, string value)
        {
            _inputsData[input - 1].InputIDValue = value;
        }
        public void SetInputIDText(int input, string text)
        {
            _inputsData[input - 1].InputIDText = text;
        }
        /// <summary>
        /// Sets both the label and the value of one input in a single call, each through its own
        /// property setter.
        /// </summary>
        public void SetInputIDValues(int input, string text, string value)
        {
            _inputsData[input - 1].InputIDText = text;
            _inputsData[input - 1].InputIDValue = value;
        }
        public ZeusGeneralModel(SettingsManager man, int deviceId, int inputsCount)
            : base(man, deviceId, inputsCount)
        {

        }

        /// <summary>
        /// Binds every Settings entry by key. The first argument is the input count, matching the
        /// constructor's third argument, and it sets both how many InputIDData objects exist and
        /// which GSM priority options are offered.
        /// </summary>
        protected override void GetData(params object[] args)
        {
            var inputsCount = (int)args[0];
            _alarmReportingMode = GetProperty("sgg-cid");
            _lineOpenTime = GetProperty("sgg-lot");
            _micLevel = GetProperty("sgg-mic1");
            _spkLevel = GetProperty("sgg-spk");
            _manualNetwork = GetProperty("sgg-mnf");
            _lan = GetProperty("sgg-lan");
            _outgoingPrefix = GetProperty("sgg-opr");
            _dtmfControl = GetProperty("sgg-drc");
            _gsmPriority = GetProperty("sgg-gpr");
            _alarmReportingTextMode = GetProperty("sgai-cidm");
            // The location ID uses index 0 of the same "sgai-label"/"sgai-value" key family, so
            // input data starts at index 1.
            _locationIDText = GetProperty("sgai-label0");
            _locationIDValue = GetProperty("sgai-value0");
            // The list is rebuilt on every GetData call, so earlier InputIDData instances are
            // dropped.
            _inputsData = new List<InputIDData>();
            for (int i = 0; i < inputsCount; i++)
            {
                // Each input model shares this model's manager and device id and gets its 1-based
                // input number; inputsCount 4 creates inputs 1 to 4.
                _inputsData.Add(new InputIDData(DbManager, deviceId, i + 1));
            }

            _micLevelAlarm = GetProperty("sgav-cout");
            _spkLevelAlarm = GetProperty("sgav-cin");
            _phonePrimary = GetProperty("sgav-tn11");
            _phoneSecondary = GetProperty("sgav-tn12");
            _maxResendsOnFailure = GetProperty("sgav-cre");
            _alarmPeriodicConnection = GetProperty("sgav-stst");

            // Built last from the same input count; GsmPriority and GsmPriorityStr depend on it.
            GsmPriorityOptions = ParamsConstants.GetInputOptions(inputsCount, true);
        }
    }

    /// <summary>
    /// Settings for reporting alarms to an IP server: an on/off flag, the protocol, the resend
    /// count, primary and secondary addresses and the port, each bound to its own key in GetData.
    /// </summary>
    public class ZeusAlarmServerModel : SettingsModel
    {
        private Settings _reportingEnabled;
        public bool ReportingEnabled
        {
            // An unreadable value reads as false; writes store "1" or "0".
            get { return GetBoolProperty(_reportingEnabled, false); }
            set
            {
                SetBoolProperty(_reportingEnabled, value, "1", "0");
            } 
        }

        public string ReportingEnabledStr
        {
            get
            {
                if (!ReportingEnabled)
                    return "Disabled".Translate();
                return "Enabled".Translate();
            }
        }

        private Settings _reportingProtocol;
        public string[] ReportingProtocols { get { return ParamsConstants.AlarmReportingProtocols; } }
        public int ReportingProtocol
        {
            // Capped at the last index of ReportingProtocols, which ReportingProtocolStr indexes
            // with this value.
            get { return GetIntProperty(_reportingProtocol, 0, max: ReportingProtocols.GetUpperBound(0)); }
            set
            {
                SetIntProperty(_reportingProtocol, value);
            }
        }
        public string ReportingProtocolStr { get{ return ReportingProtocols[ReportingProtocol]; } }

        private Settings _maxResendsOnFailure;
        public int MaxResendsOnFailure
        {
            get { return GetIntProperty(_maxResendsOnFailure); }
            set
            {
                SetIntProperty(_maxResendsOnFailure, value);
            }
        }

        private Settings _ipAddresPrimary;
        public string IpAddressPrimary
        {
            get { return _ipAddresPrimary.Value; }
            set
            {
                SetStringProperty(_ipAddresPrimary, value);
            }
        }        
        /// <summary>
        /// The primary address is shown as stored, or as "NotSet" when empty.
        /// </summary>
        public string IpAddressPrimaryStr
        {
            get
            {
                if (!String.IsNullOrEmpty(_ipAddresPrimary.Value))
                {
                    return _ipAddresPrimary.Value;
                }
                return "NotSet".Translate();
            }
        }

        private Settings _ipAddressSecondary;
        public string IpAddressSecondary
        {
            get { return _ipAddressSecondary.Value; }
            set
            {
                SetStringProperty(_ipAddressSecondary, value);
            }
        }

        public string IpAddressSecondaryStr
        {
            get
            {
                if (!String.IsNullOrEmpty(_ipAddressSecondary.Value))
                {
                    return _ipAddressSecondary.Value;
                }
                return "NotSet".Translate();
            }
        }

        private Settings _portNumber;
        public int PortNumber
        {
            get { return GetIntProperty(_portNumber); }
            set
            {
                SetIntProperty(_portNumber, value);
            }
        }

        public string PortNumberStr
        {
            get
            {
                // Port 0 is treated as not set and shown as "NotSet"; any other value, e.g. 5000,
                // is shown as its number.
                if (PortNumber != 0)
                {
                    return PortNumber.ToString();
                }
                return "NotSet".Translate();
            }
        }

        public ZeusAlarmServerModel(SettingsManager man, int deviceId) : base(man, deviceId)
        {
            
        }

        /// <summary>
        /// Takes no extra arguments; the keys fall into two groups, "aipcac-" for reporting options
        /// and "aipcas-" for server address and port.
        /// </summary>
        protected override void GetData(params object[] args)
        {

            _reportingEnabled = GetProperty("aipcac-ipcid");
            _reportingProtocol = GetProperty("aipcac-ippr");
            _maxResendsOnFailure = GetProperty("aipcac-ipcre");
            _ipAddresPrimary = GetProperty("aipcas-aladd1");
            _ipAddressSecondary = GetProperty("aipcas-aladd2");
            _portNumber = GetProperty("aipcas-alport");
        }
    }

    /// <summary>
    /// Holds one timer's holiday dates, keyed by day and month only, in memory. They are loaded
    /// from a comma-separated "dd.MM" entry in GetData and written back only by SaveData.
    /// </summary>
    public class TimerHolidayModel : SettingsModel
    {
        private Settings _holidays;
        public IList<DateTime> Holidays { get; private set; }

        public IList<string> HolidaysStr
        {
            get
            {
                if (Holidays == null)
                    return null;
                // The '.' in "dd.MM" is a literal, so 5 March becomes "05.03"; the list is copied,
                // so changing it does not change Holidays.
                var result = Holidays.Select(d => d.ToString("dd.MM"));
                return result.ToList();
            }
        }
        /// <summary>
        /// Full at exactly 20 dates; AddDate does not check this limit itself.
        /// </summary>
        public bool IsFull { get { return Holidays.Count == 20; } }

        /// <summary>
        /// Builds the stored form: dates 05.03 and 25.12 become "05.03,25.12", and an empty list
        /// becomes "".
        /// </summary>
        private string HolidaysVal
        {
            get
            {
                if (Holidays == null)
                    return null;
                var builder = new StringBuilder();
                foreach (var holiday in Holidays)
                {
                    builder.Append(holiday.ToString("dd.MM"));
                    builder.Append(",");
                }
                return builder.ToString().TrimEnd(',');
            }
        }

        public TimerHolidayModel(SettingsManager man, int deviceId, int timer)
            : base(man, deviceId, timer)
        {
        }

        /// <summary>
        /// Adds date to <see cref="Holidays"/> collection.
        /// </summary>
        /// <param name="date">Date with only day and month properties set, other are ignored</param>
        /// <returns>True if date was added. If there is date set already then returns false.</returns>
        public bool AddDate(DateTime date)
        {
            bool result = false;
            // Duplicates are matched on day and month only, so the same day in a different year is
            // rejected and false is returned.
            if (!Holidays.Any(d => d.Day == date.Day && d.Month == date.Month))
            {
                Holidays.Add(date);
                result = true;
            }
            return result;
        }

        public void RemoveDate(string date)
        {
            // The string must match the "dd.MM" form exactly; if it is not found, IndexOf returns
            // -1 and RemoveAt throws ArgumentOutOfRangeException.
            var index = HolidaysStr.IndexOf(date);
            Holidays.RemoveAt(index);
        }

        public void RemoveDate(int position)
        {
            // position indexes Holidays in its current order, which is sorted only after a
            // SaveData.
            Holidays.RemoveAt(position);
        }

        public void SaveData()
        {
            // Replaces Holidays with a new list sorted by each entry's Date before it is
            // serialized.
            Holidays = Holidays.OrderBy(x => x.Date).ToList();
            // The value is written, then marked as changed, and only then passed to
            // DbManager.Update, in that order.
            _holidays.Value = HolidaysVal;
            _holidays.Changed = true;
            DbManager.Update(_holidays);
        }

        protected override void GetData(params object[] args)
        {
            // The first argument is the timer number, matching the constructor's third argument.
            var timer = (int)args[0];
            // Reset on each load, so a missing or empty stored value leaves an empty list rather
            // than null, and IsFull or AddDate can be used right away.
            Holidays = new List<DateTime>();
            // The timer number appears twice in the key: timer 2 reads "stt2-h2day".
            _holidays = GetProperty(string.Format("stt{0}-h{1}day", timer, timer));
            if (string.IsNullOrEmpty(_holidays.Value))
                return;
            // RemoveEmptyEntries skips blanks left by ",," or by a trailing comma.
            var holidaysStrList = _holidays.Value.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var holiday in holidaysStrList)
            {
                // The French culture reads the text as day.month.year, so "05.03" becomes 5 March.
                // A malformed entry makes DateTime.Parse throw FormatException, and repeated dates
                // are dropped by AddDate.
                AddDate(DateTime.Parse(holiday + ".2000", new CultureInfo("fr-FR"))); // a leap year, so that 29.02 is read in any year
            }            
        }
    }

    /// <summary>
    /// Holds the single output selection that applies to all video codes, with options built from
    /// the output count given at construction.
    /// </summary>
    public class VideoCodesSettingsModel : SettingsModel
    {
        public int CodesCount { get; private set; }
        public int OutputsCount { get; private set; }
        private Settings _outputSelect;
        /// <summary>
        /// Rebuilt from OutputsCount on every access, so OutputSelect and OutputSelectStr always
        /// use the current count.
        /// </summary>
        public string[] OutputOptions { get { return ParamsConstants.GetOutputOptions(OutputsCount, true); } }

        /// <summary>
        /// False when GetProperty returned no entry for the output-select key, so callers can hide
        /// this option.
        /// </summary>
        public bool HasGlobalOutputsOptions
        {
            get { return _outputSelect != null; }
        }

        public int OutputSelect
        {
            // Capped at the last index of OutputOptions, which OutputSelectStr indexes with this
            // value.
            get { return GetIntProperty(_outputSelect, 0, max: OutputOptions.GetUpperBound(0)); }
            set
            {
                SetIntProperty(_outputSelect, value);
            }                
        }
        public string OutputSelectStr { get { return OutputOptions[OutputSelect]; } }

        /// <summary>
        /// Index 0 is the first entry of OutputOptions, and the change is written through the
        /// OutputSelect setter.
        /// </summary>
        public void ResetToDefault()
        {
            OutputSelect = 0;
        }

        public VideoCodesSettingsModel(SettingsManager manager, int codesCount, int outputsCount, int deviceId)
            : base(manager, deviceId)
        {
            // Both counts are stored after the base constructor has run; GetData does not read
            // either of them.
            CodesCount = codesCount;
            OutputsCount = outputsCount;
        }

        protected override void GetData(params object[] args)
        {
            // Only the output selection is bound; the codes themselves are not read by this model.
            _outputSelect = GetProperty("svpc-vpino");
        }
    }
}
