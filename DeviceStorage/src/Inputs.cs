/*
 * Models a device's input settings. InputsViewModel loads the device-wide caller-id, alarm
 * override, Wiegand and location settings, then builds one per-input model for each input. The
 * kind of per-input model depends on the device: Zeus devices get ZeusSingleInputModel entries,
 * devices with a module name get SingleTorsariaInputModel entries, and all others get
 * SingleInputModel. Each per-input model builds its setting keys from its input number, and also
 * the module where there is one, in its own GetData override. The index-based methods pass the
 * call to the entry at that list index. The methods for pulse, timer, event or block values need
 * that entry to be a Zeus model.
 */
using I18NPortable;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DeviceStorage
{
    /*** INPUTS ***/
    public class InputsViewModel : SettingsModel
    {
        int _inputsCount;
        /// <summary>
        /// For Zeus devices this list holds inputsCount + 1 entries, with input 0 first; otherwise
        /// it holds exactly inputsCount entries, starting at input 1.
        /// </summary>
        List<SingleInputModel> _singleInputsModel;
        Settings _callerIdByInputMode;
        Settings _alarmOutputTOOverride;
        Settings _inputsOperationMode;
        Settings _inputsOperationMode2;
        Settings _inputsOperationMode3;
        Settings _inputsOperationMode4;
        Settings _inputLocationId;
        Settings _wiegandMode;
        Settings _inputFacilityCode;

        /// <summary>
        /// Assigned in GetData from the input count; the CallerIdByInputMode getter takes its upper
        /// bound, so it must be set before that getter is read.
        /// </summary>
        public string[] CallerIdOptions { get; private set; }
        public string[] WiegandModeOptions => ParamsConstants.WiegandModeOptions;
        public string[] InputOpOptions => ParamsConstants.InputOpModes;

        /// <summary>
        /// Exposes the same list that the index-based methods below use, so list positions match
        /// their idx arguments.
        /// </summary>
        public IEnumerable<SingleInputModel> SingleInputsModels => _singleInputsModel;
        
        public int CallerIdByInputMode
        {
            get => GetIntProperty(_callerIdByInputMode, 0, CallerIdOptions.GetUpperBound(0));
            set => SetIntProperty(_callerIdByInputMode, value);
        }

        public string CallerIdByInputModeStr
        {
            get => CallerIdOptions[CallerIdByInputMode];            
        }

        public bool SupportsAlarmTOOverride
        {
            // True only when GetProperty returned a setting for the alarm override key in GetData.
            get { return _alarmOutputTOOverride != null; }
        }

        public int AlarmOutputTOOverride
        {
            get => GetIntProperty(_alarmOutputTOOverride, 0);
            set => SetIntProperty(_alarmOutputTOOverride, value);
        }

        public int InputsOperationMode
        {
            // Reads only the first of the four operation-mode settings; the setter keeps all four
            // at the same value.
            get => GetIntProperty(_inputsOperationMode, 0, InputOpOptions.GetUpperBound(0));
            set {
                // Writes the same value under all four keys. All four are loaded together in
                // GetData, and only for Wiegand devices.
                SetIntProperty(_inputsOperationMode, value);
                SetIntProperty(_inputsOperationMode2, value);
                SetIntProperty(_inputsOperationMode3, value);
                SetIntProperty(_inputsOperationMode4, value);
            }            
        }

        public string InputsOperationModeStr
        {
            // Uses the index from InputsOperationMode, so the text reflects only the first of the
            // four settings.
            get => InputOpOptions[InputsOperationMode];
        }

        public string LocationId
        {
            // Reads the setting's Value directly, so GetData must have run and loaded the location
            // setting.
            get => _inputLocationId.Value;
            set
            {
                // Keeps only ASCII letters, digits and spaces; for example, "Door #1!" becomes
                // "Door 1".
                value = new Regex("[^a-zA-Z0-9 ]").Replace(value, "");
                SetStringProperty(_inputLocationId, value);
            }
        }

        public int WiegandMode
        {
            get => GetIntProperty(_wiegandMode, 0, WiegandModeOptions.GetUpperBound(0));
            set => SetIntProperty(_wiegandMode, value);
        }

        public string WiegandModeStr => WiegandModeOptions[WiegandMode];

        public bool InputFacilityCode
        {
            get => GetBoolProperty(_inputFacilityCode);
            // Stored as "1" or "0", like the other facility-code flag.
            set => SetBoolProperty(_inputFacilityCode, value, "1", "0");
        }

        public InputsViewModel(SettingsManager manager, int deviceId, int inputsCount, bool showClosePulse, bool wiegand, bool isZeus, string module = "") :
            base(manager, deviceId, inputsCount, showClosePulse, wiegand, module, isZeus)
        { }

        /// <summary>
        /// Arguments arrive in the order given to the base constructor: inputsCount,
        /// showClosePulse, wiegand, module, isZeus. The module name is lowercased before it is
        /// passed to the per-input models.
        /// </summary>
        protected override void GetData(params object[] args)
        {
            _inputsCount = (int)args[0];
            var wiegand = (bool)args[2];            
            var module = args[3].ToString().ToLower();
            var isZeus = (bool)args[4];
            CallerIdOptions = ParamsConstants.GetInputOptions(_inputsCount, true);
            _singleInputsModel = new List<SingleInputModel>();
            _callerIdByInputMode = GetProperty("sinc-clpi");
            _alarmOutputTOOverride = GetProperty("sinc-aover");

            // The four operation-mode keys, the facility code and the Wiegand mode are loaded only
            // for Wiegand devices; otherwise those fields stay null.
            if (wiegand)
            {
                _inputsOperationMode = GetProperty("siwc-wi2e");
                _inputsOperationMode2 = GetProperty("sio-wi2e");
                _inputsOperationMode3 = GetProperty("sinc-wi2e");
                _inputsOperationMode4 = GetProperty("sinl-wi2e");
                _inputFacilityCode = GetProperty("siwc-wi2fc");
                _wiegandMode = GetProperty("siwc-wi2m");
            }
            // Uses label slot 1. Per-input labels start at slot 2 because SingleInputModel adds
            // one to its number when building the label key.
            _inputLocationId = GetProperty("sinl-label1");

            // Zeus devices get an extra input numbered 0 first, so each list index equals the
            // input number; with 4 inputs, for example, the list holds inputs 0 to 4.
            if (isZeus)
            {
                _singleInputsModel.Add(new ZeusSingleInputModel(DbManager, deviceId, 0));
            }

            for (int i = 0; i < _inputsCount; i++)
            {
                // Zeus takes precedence over a module name, and a non-empty module selects the
                // module-specific model. In the other two cases, list index 0 is input 1.
                if (isZeus)
                {
                    _singleInputsModel.Add(new ZeusSingleInputModel(DbManager, deviceId, i + 1));
                }
                else if (!string.IsNullOrEmpty(module))
                {
                    _singleInputsModel.Add(new SingleTorsariaInputModel(DbManager, deviceId, i + 1, module));
                }
                else
                {
                    _singleInputsModel.Add(new SingleInputModel(DbManager, deviceId, i + 1));
                }
            }


        }

        //Old api
        public IList<string> GetSingleInputsModes => _singleInputsModel[0].InputModeOptions;

        /// <summary>
        /// idx is a list index, not an input number; on non-Zeus devices idx 0 is input 1.
        /// </summary>
        public string GetInputModeStr(int idx)
        {
            return _singleInputsModel[idx].GetInputMode;
        }

        public int GetInputMode(int idx)
        {
            return _singleInputsModel[idx].InputMode;
        }

        public void SetInputMode(int idx, int value)
        {
            // Goes through the per-input model's setter, which writes that input's own mode
            // setting.
            _singleInputsModel[idx].InputMode = value;
        }

        public int GetMinPulseLength(int idx)
        {
            // Uses the as operator, so idx must point at a ZeusSingleInputModel entry; for any
            // other entry the cast yields null.
            var zeusInput = _singleInputsModel[idx] as ZeusSingleInputModel;
            return zeusInput.MinPulseLength;
        }

        public string GetMinPulseLengthStr(int idx)
        {
            var zeusInput = _singleInputsModel[idx] as ZeusSingleInputModel;
            return zeusInput.MinPulseLengthStr;                
        }

        public void SetMinPulseLength(int idx, int value)
        {
            var zeusInput = _singleInputsModel[idx] as ZeusSingleInputModel;
            zeusInput.MinPulseLength = value;
        }

        public int GetInputTimerInterval(int idx)
        {
            // On Zeus devices, idx 0 is the extra input 0, which loads no timer, event-count or
            // block-time setting.
            var zeusInput = _singleInputsModel[idx] as ZeusSingleInputModel;
            return zeusInput.TimerInterval;
        }

        public string GetInputTimerIntervalStr(int idx)
        {
            var zeusInput = _singleInputsModel[idx] as ZeusSingleInputModel;
            return zeusInput.TimerIntervalStr;
        }

        public void SetInputTimerInterval(int idx, int value)
        {
            var zeusInput = _singleInputsModel[idx] as ZeusSingleInputModel;
            zeusInput.TimerInterval = value;            
        }

        public int GetMaxNumberOfEvents(int idx)
        {
            var zeusInput = _singleInputsModel[idx] as ZeusSingleInputModel;
            return zeusInput.MaxNumberOfEvents;
        }

        public string GetMaxNumberOfEventsStr(int idx)
        {
            var zeusInput = _singleInputsModel[idx] as ZeusSingleInputModel;
            return zeusInput.MaxNumberOfEventsStr;            
        }

        public void SetMaxNumberOfEvents(int idx, int value)
        {
            var zeusInput = _singleInputsModel[idx] as ZeusSingleInputModel;
            zeusInput.MaxNumberOfEvents = value;
        }

        public int GetInputBlockTime(int idx)
        {
            var zeusInput = _singleInputsModel[idx] as ZeusSingleInputModel;
            return zeusInput.InputBlockTime;
        }

        public string GetInputBlockTimeStr(int idx)
        {
            var zeusInput = _singleInputsModel[idx] as ZeusSingleInputModel;
            return zeusInput.InputBlockTimeStr;
            
        }

        public void SetInputBlockTime(int idx, int value)
        {
            var zeusInput = _singleInputsModel[idx] as ZeusSingleInputModel;
            zeusInput.InputBlockTime = value;
        }

        public string GetInputDelayStr(int idx)
        {
            // Works for every entry type, because all three per-input models load a delay setting.
            return _singleInputsModel[idx].InputDelayStr;
        }

        public int GetInputDelay(int idx)
        {
            return _singleInputsModel[idx].InputDelay;
        }

        public void SetInputDelay(int idx, int value)
        {
            _singleInputsModel[idx].InputDelay = value;
        }

        public string GetInputLabelId(int idx)
        {
            // Only plain SingleInputModel entries load a label setting; for Zeus and module
            // entries this returns null.
            return _singleInputsModel[idx].LabelId;
        }

        public void SetInputLabel(int idx, string value)
        {
            _singleInputsModel[idx].LabelId = value;
        }


        /// <summary>
        /// Resets only the settings that GetData loaded and skips the null ones. The Wiegand mode
        /// resets to 2 rather than 0, LocationId is always cleared, and the per-input models are
        /// not touched.
        /// </summary>
        public void ResetToDefault()
        {
            if (_callerIdByInputMode != null)
                CallerIdByInputMode = 0;
            if (_wiegandMode != null)
                WiegandMode = 2;
            if (_inputsOperationMode != null)
                InputsOperationMode = 0;
            if (_inputFacilityCode != null)
                InputFacilityCode = false;
            LocationId = "";
        }
    }

    /// <summary>
    /// Holds the settings of one numbered input. Subclasses replace GetData to load the same fields
    /// under other key patterns, and they share all the properties declared here.
    /// </summary>
    public class SingleInputModel : SettingsModel
    {
        protected Settings _inputMode;
        protected Settings _inputLabelId;
        protected Settings _inputDelay;
        public int Number { get; set; }
        public string[] InputModeOptions => ParamsConstants.InputModeOptions;

        /// <summary>
        /// The constructor passes inputNumber and module to the base, and GetData reads them back
        /// as args[0] and args[1].
        /// </summary>
        public SingleInputModel(SettingsManager manager, int deviceId, int inputNumber, string module = "") :
            base(manager, deviceId, inputNumber, module)
        { }

        public int InputMode
        {
            get => GetIntProperty(_inputMode, 0, InputModeOptions.GetUpperBound(0));
            set => SetIntProperty(_inputMode, value);
        }

        public string LabelId
        {
            // Returns null when no label setting was loaded, as for Zeus and module inputs.
            get => _inputLabelId?.Value;
            set
            {
                // Uses the same letters, digits and spaces filter as LocationId.
                value = new Regex("[^a-zA-Z0-9 ]").Replace(value, "");
                SetStringProperty(_inputLabelId, value);
            }
        }

        public string GetInputMode => InputModeOptions[InputMode];
            
        public int InputDelay
        {            
            get => GetIntProperty(_inputDelay, 60);
            set => SetIntProperty(_inputDelay, value);
        }

        public string InputDelayStr
        {
            get
            {
                // Shows the stored text rather than the int property; "15" becomes "15 sec", and a
                // missing setting or value gives "0 sec".
                if (_inputDelay == null || _inputDelay.Value == null)
                {
                    return "0 sec";
                }

                return _inputDelay.Value + " sec";
            }
        }

        protected override void GetData(params object[] args)
        {
            Number = (int)args[0];

            // For input 1 the keys are "sinl-label2", "sinc-in1" and "sinc-id1". The label slot is
            // offset by one because slot 1 holds the device's LocationId.
            _inputLabelId = GetProperty($"sinl-label{Number + 1}");
            _inputMode = GetProperty($"sinc-in{Number}");
            _inputDelay = GetProperty($"sinc-id{Number}");
        }

        /// <summary>
        /// Sets the delay and mode to 0 and clears the label through the filtering setter.
        /// </summary>
        public void ResetToDefault()
        {
            InputDelay = 0;
            InputMode = 0;
            LabelId = "";
        }
    }

    /// <summary>
    /// Per-input model for devices with a named module; its keys include both the module and the
    /// input number.
    /// </summary>
    public class SingleTorsariaInputModel : SingleInputModel
    {
        public SingleTorsariaInputModel(SettingsManager manager, int deviceId, int inputNumber, string module) :
            base(manager, deviceId, inputNumber, module)
        { }

        protected override void GetData(params object[] args)
        {
            Number = (int)args[0];
            // The module is used as given; InputsViewModel has already lowercased it.
            var module = args[1].ToString();

            // For module "a" and input 2 the keys are "sexioia_2-clpi" and "sexioia_2-idd". No
            // label key is loaded, so _inputLabelId stays null.
            _inputMode = GetProperty($"sexioi{module}_{Number}-clpi");
            _inputDelay = GetProperty($"sexioi{module}_{Number}-idd");
        }
    }

    /// <summary>
    /// Per-input model for Zeus devices; it adds pulse length, timer interval, event count and
    /// block time to the base settings.
    /// </summary>
    public class ZeusSingleInputModel : SingleInputModel
    {
        Settings _minPulseLength;
        Settings _timerInterval;
        Settings _maxNumberOfEvents;
        Settings _inputBlockTime;

        public int MinPulseLength
        {
            get => GetIntProperty(_minPulseLength);
            set => SetIntProperty(_minPulseLength, value);
        }

        public string MinPulseLengthStr
        {
            get
            {
                // Shows the translated "NotSet" text for zero or negative values, and seconds
                // otherwise; 5 gives "5 sec".
                string txt = "NotSet".Translate();

                if (MinPulseLength > 0)
                {
                    txt = MinPulseLength + " sec";
                }

                return txt;
            }
        }

        public int TimerInterval
        {
            get => GetIntProperty(_timerInterval);
            set => SetIntProperty(_timerInterval, value);
        }

        public string TimerIntervalStr
        {
            get
            {
                var txt = "NotSet".Translate();

                if (TimerInterval > 0)
                {
                    txt = TimerInterval + " sec";
                }

                return txt;
            }
        }

        public int MaxNumberOfEvents
        {
            get => GetIntProperty(_maxNumberOfEvents);
            set => SetIntProperty(_maxNumberOfEvents, value);
        }

        public string MaxNumberOfEventsStr
        {
            get
            {
                var txt = "NotSet".Translate();

                if (MaxNumberOfEvents > 0)
                {
                    // The event count is shown without a unit.
                    txt = MaxNumberOfEvents.ToString();
                }

                return txt;
            }
        }

        public int InputBlockTime
        {
            get => GetIntProperty(_inputBlockTime);
            set => SetIntProperty(_inputBlockTime, value);
        }

        public string InputBlockTimeStr
        {
            get
            {
                var txt = "NotSet".Translate();

                if (InputBlockTime > 0)
                {
                    txt = InputBlockTime + " sec";
                }

                return txt;
            }
        }

        public ZeusSingleInputModel(SettingsManager man, int deviceId, int inputNumber) :
            base(man, deviceId, inputNumber)
        { }

        protected override void GetData(params object[] args)
        {
            Number = (int)args[0];
            // Numbered inputs use per-input keys; input 3, for example, reads "sinczeus3-in_".
            // Input 0 uses the separate "sisa-" keys and loads only mode, pulse length and delay,
            // so its timer, event and block settings stay null.
            if (Number > 0)
            {
                _inputMode = GetProperty($"sinczeus{Number}-in_");
                _minPulseLength = GetProperty($"sinczeus{Number}-id_");
                _inputDelay = GetProperty($"sinczeus{Number}-dd_");
                _timerInterval = GetProperty($"sinczeus{Number}-it_");
                _maxNumberOfEvents = GetProperty($"sinczeus{Number}-ar_");
                _inputBlockTime = GetProperty($"sinczeus{Number}-ib_");
            }
            else
            {
                _inputMode = GetProperty("sisa-ion");
                _minPulseLength = GetProperty("sisa-don");
                _inputDelay = GetProperty("sisa-ddn");
            }
        }
    }
}
