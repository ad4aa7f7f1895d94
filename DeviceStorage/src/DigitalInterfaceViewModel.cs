/*
 * Exposes a device's Wiegand input and output settings as properties. GetData loads the Settings
 * entries, and each property getter or setter reads or writes one of them through the base
 * helpers. Input settings are loaded only when showInput is set and output settings only when
 * showOutput is set; entries that are not loaded stay null. Each index property has a *Str partner
 * that uses the index to look up display text in the matching ParamsConstants array.
 */
namespace DeviceStorage
{
    public class DigitalInterfaceViewModel : SettingsModel
    {
        Settings _wiegandMode;
        Settings _facilityCodeInput;        
        Settings _facilityCodeOutput;
        Settings _wiegandType;
        Settings _wiegandDataFromat;
        Settings _frontParity;
        Settings _trailingParity;

        public string[] WiegandModeOptions => ParamsConstants.WiegandModeOptions;

        public string[] WiegandTypeOptions => ParamsConstants.WiegandTypeOptions;

        public string[] DataFormatOptions => ParamsConstants.WiegandDataFormatOptions;
        
        public string[] ParityOptions => ParamsConstants.ParityOptions;

        public int WiegandMode
        {
            // Passes 0 and the last index of WiegandModeOptions to GetIntProperty, and
            // WiegandModeStr uses the result directly as an array index.
            get => GetIntProperty(_wiegandMode, 0, WiegandModeOptions.GetUpperBound(0));
            set => SetIntProperty(_wiegandMode, value);
        }

        public string WiegandModeStr => WiegandModeOptions[WiegandMode];

        public bool FacilityCodeInput
        {
            get => GetBoolProperty(_facilityCodeInput);
            // The flag is stored as the text "1" for true and "0" for false.
            set => SetBoolProperty(_facilityCodeInput, value, "1", "0");
        }        

        public int FacilityCodeOuput
        {
            get => GetIntProperty(_facilityCodeOutput);
            set => SetIntProperty(_facilityCodeOutput, value);
        }

        public int WiegandType
        {
            get
            {
                // The stored value is a bit count, 26 or 36, not an index; 26 is the default
                // passed to GetIntProperty.
                var val = GetIntProperty(_wiegandType, 26);
                // Maps the stored count to an index into WiegandTypeOptions: 26 gives 0, and any
                // other value, such as 36, gives 1.
                return val == 26 ? 0 : 1;                
            }
            set
            {
                // Reverse mapping: index 0 stores 26 and any other index stores 36, so setting 1
                // and reading it back yields 1.
                value = value == 0 ? 26 : 36;
                SetIntProperty(_wiegandType, value);
            }
        }

        public string WiegandTypeStr => WiegandTypeOptions[WiegandType];
        
        public int WiegandDataFormat
        {
            get => GetIntProperty(_wiegandDataFromat, 0, DataFormatOptions.GetUpperBound(0));
            set => SetIntProperty(_wiegandDataFromat, value);
        }

        public string WiegandDataFormatStr => DataFormatOptions[WiegandDataFormat];
        
        public int FrontParity
        {
            get => GetIntProperty(_frontParity, 0, ParityOptions.GetUpperBound(0));
            set => SetIntProperty(_frontParity, value);
        }

        public string FrontParityStr => ParityOptions[FrontParity];

        public int TrailingParity
        {
            get => GetIntProperty(_trailingParity, 0, ParityOptions.GetUpperBound(0));
            set => SetIntProperty(_trailingParity, value);
        }

        public string TrailingParityStr => ParityOptions[TrailingParity];

        public DigitalInterfaceViewModel(SettingsManager manager, int deviceId, bool showInput, bool showOutput) :
            base(manager, deviceId, showInput, showOutput)
        {

        }

        /// <summary>
        /// Reads args[0] and args[1] as showInput and showOutput, the order in which the
        /// constructor passes them to the base, so the two must stay aligned.
        /// </summary>
        protected override void GetData(params object[] args)
        {
            var showInput = (bool)args[0];
            var showOutput = (bool)args[1];

            if (showInput)
            {
                _wiegandMode = GetProperty("sdii-wim");
                _facilityCodeInput = GetProperty("sdii-wifc");
            }
            // This check runs whether or not showInput is set; a mode past the last option is
            // written back as 0, the first option.
            if (WiegandMode > WiegandModeOptions.Length - 1)
            {
                WiegandMode = 0;
            }

            // The five output settings are loaded only together, so they are either all present or
            // all null.
            if (showOutput)
            {                
                _facilityCodeOutput = GetProperty("sdio-wusc");
                _wiegandType = GetProperty("sdio-wnum");
                _wiegandDataFromat = GetProperty("sdio-wom");
                _frontParity = GetProperty("sdio-wfp");
                _trailingParity = GetProperty("sdio-wtp");
            }
        }
    }
}
