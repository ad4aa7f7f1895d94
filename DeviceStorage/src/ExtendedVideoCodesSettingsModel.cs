/*
 * Exposes a device's video pin-code table mode and extended-codes switch, using the same pattern
 * as the pin-code model. GetData binds both settings by key, and the mode range is taken from the
 * shared list of video table-mode descriptions.
 */
using System;

namespace DeviceStorage
{
    public class ExtendedVideoCodesSettingsModel : SettingsModel
    {
        /// <summary>
        /// Holds a reference to the shared constant array rather than a copy, so changes through
        /// this field also change ParamsConstants.VideoPinTableModes.
        /// </summary>
        public string[] TableModesDescr = ParamsConstants.VideoPinTableModes;

        private Settings _tableMode;
        private Settings _showExtendedCodes;

        public int TableMode
        {
            // The upper bound is the last index of the description array, so a stored mode maps
            // straight to a TableModeDescr entry.
            get { return GetIntProperty(_tableMode, 0, TableModesDescr.GetUpperBound(0), null); }
            set { SetIntProperty(_tableMode, value); }
        }

        public bool ShowExtendedCodes
        {
            get
            {
                bool result;
                Boolean.TryParse(_showExtendedCodes.Value, out result);
                return result;
            }
            set { SetBoolProperty(_showExtendedCodes, value, "true", "false"); }
        }

        public string TableModeDescr
        {
            get { return TableModesDescr[TableMode]; }
        }

        public ExtendedVideoCodesSettingsModel(SettingsManager manager, int deviceId)
                : base(manager, deviceId)
        { }

        protected override void GetData(params object[] args)
        {
            // These keys differ from those in the pin-code model, so the two models read separate
            // settings.
            _tableMode = GetProperty("svpc-modev");
            _showExtendedCodes = GetProperty("switch-advanced-vpin");
        }
    }
}
