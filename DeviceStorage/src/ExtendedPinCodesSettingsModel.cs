/*
 * Exposes a device's pin-code table mode and its extended-codes switch as typed properties.
 * GetData binds two named settings through the base model, and the properties read and write them
 * via the base helpers. The list of mode descriptions is chosen once in the constructor, and its
 * length sets the valid range of TableMode.
 */
using System;

namespace DeviceStorage
{
    public class ExtendedPinCodesSettingsModel : SettingsModel
    {
        public string[] TableModesDescr { get; }

        private Settings _tableMode;
        private Settings _showExtendedCodes;

        public Settings TableModeCfg
        {
            get
            {
                return _tableMode;
            }
        }

        public int TableMode
        {
            // Passes 0 and the last index of TableModesDescr as the bounds, which is 2 when the
            // constructor kept three descriptions and 3 when it kept four.
            get { return GetIntProperty(_tableMode, 0, TableModesDescr.GetUpperBound(0), null); }
            set { SetIntProperty(_tableMode, value); }
        }

        public bool ShowExtendedCodes
        {
            get
            {
                bool result;
                // The null-conditional lets a missing setting read as null, and TryParse then
                // leaves result false; any value other than a boolean literal also reads as false.
                Boolean.TryParse(_showExtendedCodes?.Value, out result);
                return result;
            }
            set { SetBoolProperty(_showExtendedCodes, value, "true", "false"); }
        }

        public string TableModeDescr
        {
            // The description is found by indexing with TableMode, so its value must be within the
            // copied array's bounds.
            get { return TableModesDescr[TableMode]; }
        }

        public ExtendedPinCodesSettingsModel(SettingsManager manager, int deviceId, bool hideHotelAccessSelect)
                : base(manager, deviceId)
        {
            // Copies only the first three PinTableModes entries, so the fourth mode cannot be
            // selected and its index is out of range for TableModeDescr.
            if (hideHotelAccessSelect)
            {
                TableModesDescr = new string[3];
                Array.Copy(ParamsConstants.PinTableModes, TableModesDescr, 3);
            }
            else
            {
                TableModesDescr = new string[4];
                Array.Copy(ParamsConstants.PinTableModes, TableModesDescr, 4);
            }
        }

        protected override void GetData(params object[] args)
        {
            // Both fields stay null until this runs, so the property getters depend on it having
            // bound the settings first.
            _tableMode = GetProperty("spcg-modep");
            _showExtendedCodes = GetProperty("switch-advanced-pin");
        }
    }
}
