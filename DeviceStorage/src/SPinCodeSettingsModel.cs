/*
 * Presents a device's output selection setting as an index into output labels built from
 * OutputsCount. The backing Settings entry is fetched by key in GetData and read and written
 * through the base class's integer helpers.
 */
namespace DeviceStorage
{
    public class SPinCodeSettingsModel : SettingsModel
    {
        public int CodesCount { get; private set; }
        public int OutputsCount { get; private set; }

        public string[] OutputOptions { get { return ParamsConstants.GetOutputOptions(OutputsCount, true); } }

        private Settings _outputSelect;
        public int OutputSelect
        {
            // Passes 0 as the default and the last index of OutputOptions as the upper bound,
            // which OutputSelectStr relies on when it indexes the same array.
            get { return GetIntProperty(_outputSelect, 0, OutputOptions.GetUpperBound(0)); }
            set { SetIntProperty(_outputSelect, value); }
        }

        public string OutputSelectStr { get { return OutputOptions[OutputSelect]; } }

        protected override void GetData(params object[] args)
        {
            _outputSelect = GetProperty("spct-spino");
        }

        public void ResetToDefault()
        {
            OutputSelect = 0;
        }

        public SPinCodeSettingsModel(SettingsManager manager, int codesCount, int outputsCount, int deviceId) : base(manager, deviceId)
        {
            this.CodesCount = codesCount;
            this.OutputsCount = outputsCount;
        }
    }
}
