/*
 * Models a device's output settings. OutputsViewModel maps device-wide events, such as input
 * activations, unauthorised call, network error and tamper, to an output choice, and it holds one
 * SingleOutputViewModel per output. GetData uses the DeviceType to decide which event settings
 * exist and under which keys; fields it does not load stay null. All event properties use
 * CommonOutputModes, built from the output count, for both their index range and their display
 * text. The index-based methods pass the call to the per-output model at that list index, where
 * index 0 is output 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DeviceStorage
{
    /*** OUTPUTS ***/
    public class OutputsViewModel : SettingsModel
    {
        Settings _input1Activate;
        List<SingleOutputViewModel> singleModels;
        Settings _input2Activate;        
        Settings _input3Activate;
        Settings _input4Activate;
        Settings _unauthorisedCall;
        Settings _networkError;
        Settings _systemTamper;
        Settings _systemArmDisarm;
        Settings _listenINIndication;
        Settings _cidError;
        public IEnumerable<SingleOutputViewModel> SingleOutputs => singleModels;
        /// <summary>
        /// Built in GetData. Every event getter takes this array's upper bound, so it must exist
        /// before any of them is read.
        /// </summary>
        public string[] CommonOutputModes { get; private set; }        
        
        public int Input1Activate
        {
            get => GetIntProperty(_input1Activate, 0, CommonOutputModes.GetUpperBound(0));
            set => SetIntProperty(_input1Activate, value);
        }

        public string Input1ActivateDesc
        {
            // Uses the index from Input1Activate as a position in CommonOutputModes; the other
            // *Desc and *Descr properties follow the same pattern.
            get => CommonOutputModes[Input1Activate];
        }

        public int Input2Activate
        {
            get => GetIntProperty(_input2Activate, 0, CommonOutputModes.GetUpperBound(0));
            set => SetIntProperty(_input2Activate, value);
        }

        public string Input2ActivateDesc
        {
            get => CommonOutputModes[Input2Activate];
        }

        public int Input3Activate
        {
            get => GetIntProperty(_input3Activate, 0, CommonOutputModes.GetUpperBound(0));
            set => SetIntProperty(_input3Activate, value);
        }

        public string Input3ActivateDesc
        {
            get => CommonOutputModes[Input3Activate];
        }

        public int Input4Activate
        {
            get => GetIntProperty(_input4Activate, 0, CommonOutputModes.GetUpperBound(0));
            set => SetIntProperty(_input4Activate, value);
        }

        public string Input4ActivateDesc
        {
            get => CommonOutputModes[Input4Activate];
        }

        public int UnauthorisedCall
        {
            get => GetIntProperty(_unauthorisedCall, 0, CommonOutputModes.GetUpperBound(0));
            set => SetIntProperty(_unauthorisedCall, value);
        }

        public string UnauthorizedCallDescr
        {
            get => CommonOutputModes[UnauthorisedCall];
        }

        public int NetworkError
        {
            get => GetIntProperty(_networkError, 0, CommonOutputModes.GetUpperBound(0));
            set => SetIntProperty(_networkError, value);
        }

        public string NetworkErrorDescr
        {
            get => CommonOutputModes[NetworkError];
        }

        public int SystemTamper
        {
            get => GetIntProperty(_systemTamper, 0, CommonOutputModes.GetUpperBound(0));
            set => SetIntProperty(_systemTamper, value);
        }

        public string SystemTamperDescr
        {
            get => CommonOutputModes[SystemTamper];
        }

        public int SystemArmDisarm
        {
            get => GetIntProperty(_systemArmDisarm, 0, CommonOutputModes.GetUpperBound(0));
            set => SetIntProperty(_systemArmDisarm, value);
        }

        public string SystemArmDisarmDescr
        {
            get => CommonOutputModes[SystemArmDisarm];
        }

        public int ListenINIndication
        {
            get => GetIntProperty(_listenINIndication, 0, CommonOutputModes.GetUpperBound(0));
            set => SetIntProperty(_listenINIndication, value);
        }

        public string ListenINIndicationDescr
        {
            get => CommonOutputModes[ListenINIndication];
        }

        public int CIDError
        {
            get => GetIntProperty(_cidError, 0, CommonOutputModes.GetUpperBound(0));
            set => SetIntProperty(_cidError, value);
        }

        public string CIDErrorDescr
        {
            get => CommonOutputModes[CIDError];
        }

        /// <summary>
        /// Arguments arrive as outputsCount, deviceType and module, the order in which the
        /// constructor passes them to the base.
        /// </summary>
        protected override void GetData(params object[] args)
        {
            var outputsCount = (int)args[0];
            var deviceType = (DeviceType)args[1];
            var module = args[2].ToString();
            var isWiegand = deviceType.Equals(DeviceType.WIGI) || deviceType.Equals(DeviceType.WLOCK) || deviceType.Equals(DeviceType.GSW1);
            var isZeus = deviceType.Equals(DeviceType.ZEUS4_MC) || deviceType.Equals(DeviceType.ZEUS4_MC_LITE) || deviceType.Equals(DeviceType.ZEUS4_VD) || deviceType.Equals(DeviceType.ZEUS4_VD_LITE) || deviceType.Equals(DeviceType.ZEUS8);
            // Only these three Zeus models get the third and fourth input activations; the two
            // lite models do not.
            var hasFourInputs = deviceType.Equals(DeviceType.ZEUS4_MC) || deviceType.Equals(DeviceType.ZEUS4_VD) || deviceType.Equals(DeviceType.ZEUS8);
            CommonOutputModes = ParamsConstants.GetOutputOptions(outputsCount, true);

            // KC devices load no input-activation or Zeus event settings, and Wiegand devices load
            // only the first input activation.
            if (!deviceType.Equals(DeviceType.KC))
            {
                _input1Activate = GetProperty("soaos-od1");
                if (!isWiegand)
                {
                    _input2Activate = GetProperty("soaos-od2");

                    if (hasFourInputs)
                    {
                        _input3Activate = GetProperty("soaos-od3");
                        _input4Activate = GetProperty("soaos-od4");
                    }

                    // The Zeus event keys are od6 to od8, od10 and od11; od9 is used for the
                    // unauthorised call below.
                    if (isZeus)
                    {
                        _cidError = GetProperty("soaos-od11");
                        _listenINIndication = GetProperty("soaos-od10");
                        _systemArmDisarm = GetProperty("soaos-od8");
                        _systemTamper = GetProperty("soaos-od7");
                        _networkError = GetProperty("soaos-od6");
                    }                    
                }
            }

            // The unauthorised-call key depends on the device: Normal uses od5, KP and KP_LCD use
            // od3, Zeus uses od9, and all others use od4. A ZEUS4_MC_LITE, for example, loads od1,
            // od2, od6 to od8, od10, od11 and od9, but not od3 or od4.
            if (deviceType.Equals(DeviceType.Normal))
            {
                _unauthorisedCall = GetProperty("soaos-od5");
            }
            else if (deviceType.Equals(DeviceType.KP) || deviceType.Equals(DeviceType.KP_LCD))
            {
                _unauthorisedCall = GetProperty("soaos-od3");
            }
            else if (isZeus)
            {
                _unauthorisedCall = GetProperty("soaos-od9");
            }
            else
            {
                _unauthorisedCall = GetProperty("soaos-od4");
            }

            singleModels = new List<SingleOutputViewModel>();
            // A non-empty module selects the module-specific model. Output numbers start at 1, so
            // list index i holds output i + 1.
            for (var i = 0; i < outputsCount; i++)
            {
                if (!string.IsNullOrEmpty(module))
                {
                    singleModels.Add(new SingleTorsariaOutputViewModel(DbManager, deviceId, i + 1, module));
                }
                else
                {
                    singleModels.Add(new SingleOutputViewModel(DbManager, deviceId, i + 1));
                }
            }
        }

        //OLD API

        public IList<string> GetSingleOutputModes => singleModels[0].OutputModes.ToList();

        /// <summary>
        /// idx is a list index; idx 0 is output 1.
        /// </summary>
        public string GetOutputModeStr(int idx)
        {
            return singleModels[idx].GetOutputModeStr;
        }

        public int GetOutputMode(int idx)
        {
            return singleModels[idx].OutputMode;
        }

        public void SetOutputMode(int idx, int value)
        {
            singleModels[idx].OutputMode = value;
        }

        public string GetTimePulseStr(int idx)
        {
            // Appends a unit to the raw number; 3 gives "3 sec".
            return singleModels[idx].PulseDuration + " sec";
        }

        public int GetTimePulse(int idx)
        {
            return singleModels[idx].PulseDuration;
        }

        public void SetTimePulse(int idx, int value)
        {
            singleModels[idx].PulseDuration = value;
        }

        public bool GetOutputOpen(int idx)
        { 
            return singleModels[idx].OutputNormallyOpen;
        }

        public Settings GetOutputOpenCfg(int idx)
        {
            // Returns the raw setting, which is null for module outputs because they do not load
            // it.
            return singleModels[idx].OutputNormallyOpenCfg;
        }

        public void SetOutputOpen(int idx, bool value)
        {
            singleModels[idx].OutputNormallyOpen = value;
        }


        public OutputsViewModel(SettingsManager manager, int deviceId, int outputsCount, DeviceType deviceType, string module = "") :
            base(manager, deviceId, outputsCount, deviceType, module) 
        { }
    }

    /// <summary>
    /// Holds the settings of one numbered output; the module subclass replaces only GetData.
    /// </summary>
    public class SingleOutputViewModel : SettingsModel
    {
        protected Settings _outputMode;
        protected Settings _pulseDuration;
        protected Settings _outputNormallyOpen;

        public int Number { get; set; }
        public string[] OutputModes => ParamsConstants.OutputModes;

        public int OutputMode
        {
            get => GetIntProperty(_outputMode);
            set => SetIntProperty(_outputMode, value);
        }

        public string GetOutputModeStr => OutputModes[OutputMode];
                    
        public int PulseDuration
        {
            get => GetIntProperty(_pulseDuration);
            set => SetIntProperty(_pulseDuration, value);
        }

        public Settings OutputNormallyOpenCfg => _outputNormallyOpen;
        
        public bool OutputNormallyOpen
        {
            // The stored flag has the inverse sense. The getter passes true as the default and
            // negates the result, and the setter writes "0" for true and "1" for false.
            get => !GetBoolProperty(_outputNormallyOpen, true);
            set => SetBoolProperty(_outputNormallyOpen, !value, "1", "0");
        }

        protected override void GetData(params object[] args)
        {
            var nr = (int)args[0];
            Number = nr;
            // For output 2 the keys are "soo2-os2r", "soo2-op2" and "soo2-os2p".
            _outputMode = GetProperty($"soo{nr}-os{nr}r");
            _outputNormallyOpen = GetProperty($"soo{nr}-op{nr}");
            _pulseDuration = GetProperty($"soo{nr}-os{nr}p");
        }

        public SingleOutputViewModel(SettingsManager manager, int deviceId, int outputNumber, string module = "") :
            base(manager, deviceId, outputNumber, module)
        {            
        }


        /// <summary>
        /// Sets the mode to 2 and the pulse duration to 3; the normally-open flag is left
        /// unchanged.
        /// </summary>
        public void ResetToDefault()
        {
            OutputMode = 2;
            PulseDuration = 3;
        }
    }

    public class SingleTorsariaOutputViewModel : SingleOutputViewModel
    {
        public SingleTorsariaOutputViewModel(SettingsManager manager, int deviceId, int outputNumber, string module) :
            base(manager, deviceId, outputNumber, module)
        {
        }

        /// <summary>
        /// Lowercases the module and loads only mode and pulse duration. Module "A" with output 1,
        /// for example, gives "sexiooa_1-osr" and "sexiooa_1-osp", and the normally-open setting
        /// stays null.
        /// </summary>
        protected override void GetData(params object[] args)
        {
            Number = (int)args[0];
            var module = args[1].ToString().ToLower();

            _outputMode = GetProperty($"sexioo{module}_{Number}-osr");
            _pulseDuration = GetProperty($"sexioo{module}_{Number}-osp");
        }
    }

}
