/*
 * Builds the administrators screen: one SingleAdminModel per administrator, plus device-wide
 * settings read through the SettingsModel helpers. The constructor passes the admin manager and
 * the admin count on to the base. GetData reads them back as args[0] and args[1], creates the
 * admin models numbered from 1, and looks up the setting records by key. The admin count also
 * trims AccessOptions, which in turn bounds AccessOption.
 */
using System.Collections.Generic;
using System.Linq;
using I18NPortable;

namespace DeviceStorage
{
    public class AdministratorsModel : SettingsModel
    {
        private int adminsCount;
        private List<string> _autoTestTimeOptions;
        private Settings _notifsEnabled;
        private Settings _accessOption;
        private Settings _autoCall;
        private Settings _autoTest;
        private Settings _autoTestTime;

        public IList<string> AutoTestTimeOptions
        {
            get { return _autoTestTimeOptions; }
        }

        public string[] AccessOptions
        {
            get {
                var list = new List<string>();
                list.AddRange(ParamsConstants.AccessOptions);
                // Keeps indices 0 to adminsCount, so 2 administrators leave the first three
                // options, or fewer if the constant list is shorter.
                return list.Where((val, idx) => idx <= adminsCount)
                    .ToArray();
            }
        }

        public bool NotifsEnabled
        {
            get
            {
                // Looked up again on every read instead of using the record from GetData; a
                // missing record reads as false.
                _notifsEnabled = GetProperty("spcg-notf");
                if (_notifsEnabled == null) return false;
                return GetBoolProperty(_notifsEnabled, false);
            }
            
        }
        public int AccessOption
        {
            // The upper bound is the last index of the trimmed list, which ties this value to the
            // administrator count.
            get { return GetIntProperty(_accessOption, 0, AccessOptions.GetUpperBound(0)); }
            set { SetIntProperty(_accessOption, value); }
        }

        public IList<SingleAdminModel> SingleAdmins { get; private set; }

        protected override void GetData(params object[] args)
        {
            AdministratorManager adminMan = (AdministratorManager)args[0];
            // Must be stored before AccessOptions is used, since that list depends on it.
            adminsCount = (int)args[1];

            SingleAdmins = new List<SingleAdminModel>();
            _notifsEnabled = GetProperty("spcg-notf");

            for (int i = 0; i < adminsCount; i++)
            {
                // Admin numbers are 1-based, so list index i holds administrator i + 1.
                SingleAdmins.Add(new SingleAdminModel(adminMan, deviceId, i + 1));
            }

            _autoCall = GetProperty("saf-adf");
            _accessOption = GetProperty("saf-sl");
            _autoTest = GetProperty("saf-tst");
            _autoTestTime = GetProperty("saf-tstt");

            _autoTestTimeOptions = new List<string>();
            // Adds 24 entries, "0:00" to "23:00", so an entry's index equals the hour that
            // AutoTestTimeStr shows.
            for (int i = 0; i < 24; i++)
            {
                _autoTestTimeOptions.Add(i + ":00");
            }
        }

        public string GetSelectedDescription()
        {
            return AccessOptions[AccessOption];
        }

        public AdministratorsModel(SettingsManager settMan, AdministratorManager adminMan, int adminsCount, int deviceId)
            : base(settMan, deviceId, adminMan, adminsCount)
        {
        }

        public string AutoCallStr
        {
            get { return AutoCall + " d"; }
        }

        public int AutoCall
        {
            get { return GetIntProperty(_autoCall, 0); }
            set { SetIntProperty(_autoCall, value); }
        }

        public string AutoTestStr
        {
            get { return AutoTest + " h"; }
        }

        public int AutoTest
        {
            get { return GetIntProperty(_autoTest, 0); }
            set { SetIntProperty(_autoTest, value); }
        }

        public string AutoTestTimeStr
        {
            get { return "After".Translate() + string.Format(" {0}:00", AutoTestTime); }
        }

        public int AutoTestTime
        {
            get { return GetIntProperty(_autoTestTime, 0); }
            set { SetIntProperty(_autoTestTime, value); }
        }

        /// <summary>
        /// idx is the zero-based list index, not the admin number; an empty number returns the
        /// translated "NotSet" text.
        /// </summary>
        public string GetAdminPhoneNumber(int idx)
        {
            var val = SingleAdmins[idx].PhoneNumber;
            if (!string.IsNullOrEmpty(val))
            {
                return val;
            }

            return "NotSet".Translate();
        }

        public void ResetToDefault()
        {
            AccessOption = 0;
            AutoCall = 0;
            AutoTest = 0;
            AutoTestTime = 0;
        }
    }
}
