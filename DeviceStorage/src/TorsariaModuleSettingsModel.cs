/*
 * Exposes three stored settings of one module: a mode index and two on/off flags. GetData
 * lower-cases the module name from its first argument, fetches each setting with a key built
 * around that name, and fills ModeOptions with four translated labels for modes 0 to 3.
 */
using I18NPortable;

namespace DeviceStorage
{
    public class TorsariaModuleSettingsModel : SettingsModel
    {
        private Settings _mode;
        private Settings _invertedLines;
        private Settings _facilityCode;


        public string[] ModeOptions { private set; get; }

        #region Constructor

        public TorsariaModuleSettingsModel(SettingsManager manager, int devId, string module)
            : base(manager, devId, module)
        {
            
        }

        #endregion Constructor

        protected override void GetData(params object[] args)
        {
            var module = args[0].ToString().ToLower();

            // For module "B" the key becomes "sexiowisb-wim".
            _mode = GetProperty("sexiowis" + module + "-wim");

            _invertedLines = GetProperty("sexiowis" + module + "-osd");

            _facilityCode = GetProperty("sexiowis" + module + "-wfc");
            ModeOptions = new string [] {
                                   "ModeNumber".Translate(0),
                                   "ModeNumber".Translate(1), 
                                   "ModeNumber".Translate(2), 
                                   "ModeNumber".Translate(3) };
        }

        public string GetModeOptionStr()
        {
            // Uses the mode read through Mode as a direct index into ModeOptions.
            return ModeOptions[Mode];
        }
        
        public int Mode
        {
            get
            {
                // Passes 0 and the last ModeOptions index, 3, as bounds to the base helper.
                return GetIntProperty(_mode, 0, ModeOptions.GetUpperBound(0));
            }
            set
            {
                SetIntProperty(_mode, value);
            }
        }

        public bool InvertedLines
        {
            get
            {
                return GetBoolProperty(_invertedLines);
            }
            set
            {
                // Stored as "1" for true and "0" for false, as is the facility flag below.
                SetBoolProperty(_invertedLines, value, "1", "0");
            }
        }

        public bool FaciltyCode
        {
            get
            {
                return GetBoolProperty(_facilityCode);
            }
            set
            {
                SetBoolProperty(_facilityCode, value, "1", "0");
            }
        }
    }
}
