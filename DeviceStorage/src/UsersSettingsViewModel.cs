/*
 * Presents two device settings, clip output mode and clip security mode, as indexes into label
 * arrays. Their Settings entries are fetched by key in GetData and read and written through the
 * base class's integer helpers. OutputOptions is fixed at construction from outputsCount.
 */
namespace DeviceStorage
{
    public class UsersSettingsViewModel : SettingsModel
    {
        public string[] OutputOptions { get; private set; }

        private Settings _clipOutputMode;
        private Settings _clipSecurityMode;
        public string[] SecurityOptions { get { return ParamsConstants.SecurityModes; } }
        public int UsersCount { get; private set; }

        /// <summary>
        /// Looks up the label at the getter's index, which is bounded by the last index of
        /// OutputOptions.
        /// </summary>
        public string ClipOutpModeStr { get { return OutputOptions[ClipOutputMode]; } }

        protected override void GetData(params object[] args)
        {
            _clipOutputMode = GetProperty("suf-clpou");
            _clipSecurityMode = GetProperty("suf-clpen");
        }

        public int ClipOutputMode
        {
            get { return GetIntProperty(_clipOutputMode, 0, OutputOptions.GetUpperBound(0)); }
            set { SetIntProperty(_clipOutputMode, value); }
        }

        public string ClipSecurityModeStr { get { return SecurityOptions[ClipSecurityMode]; } }

        public int ClipSecurityMode
        {
            // Passes 1 as the default, where the output mode passes 0; ResetToDefault writes those
            // same two values back.
            get { return GetIntProperty(_clipSecurityMode, 1, SecurityOptions.GetUpperBound(0)); }
            set { SetIntProperty(_clipSecurityMode, value); }
        }

        public UsersSettingsViewModel(SettingsManager manager, int deviceId, int outputsCount, int usersCount) : base(manager, deviceId)
        {
            this.OutputOptions = ParamsConstants.GetOutputOptions(outputsCount, true);
            this.UsersCount = usersCount;
        }

        public void ResetToDefault()
        {
            this.ClipSecurityMode = 1;
            this.ClipOutputMode = 0;
        }
    }
}
