/*
 * Holds the device's SIM prepaid settings and general GSM settings. GetData looks up each Settings
 * record by key, and also forces the preset record to "1" and saves it at once. Provider handling
 * ties three settings together: SelectProvider copies a preset's calling code, currency code and
 * value into them. GetSelectedProvider finds the preset whose three fields all match, and
 * SelectedProviderStr turns that into display text through ProviderOptions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using I18NPortable;

namespace DeviceStorage
{
    public class MiscViewModel : SettingsModel
    {
        private Settings _callingCode;
        private Settings _currencyRef;
        private Settings _currencyVal;
        private Settings _smsTextLanguage;
        private Settings _autoGsmReboot;
        private Settings _udc;
        private Settings _lowCreditAlert;
        private Settings _simCardValidity;
        private Settings _preset;

        public List<string> ProviderOptions
        {
            // The descriptions keep the order of ProviderPresetsEU, so an index means the same
            // preset here, in Providers and in GetSelectedProvider.
            get { return ParamsConstants.ProviderPresetsEU.Select(x => x.Description).ToList(); }
        }

        public string[] LanguageOptions { get { return ParamsConstants.LangOptions; } }

        public PrepayProvider[] Providers { get { return ParamsConstants.ProviderPresetsEU; } }

        public string CallingCode
        {
            get
            {
                // Reads Value directly, so the record must exist; CurrencyRef and AutoGsmRebootStr
                // do the same.
                return _callingCode.Value;
            }
            set
            {
                SetStringProperty(_callingCode, value);
            }
        }

        public string CallingCodeStr
        {
            get
            {
                if (!string.IsNullOrEmpty(CallingCode))
                {
                    return CallingCode;
                }
                return "NotSet".Translate();
            }
        }

        public string CurrencyRef
        {
            get
            {
                return _currencyRef.Value;
            }
            set
            {
                // Removes everything except ASCII letters, digits, spaces and apostrophes, so
                // "EUR-€" is stored as "EUR".
                var regex = new Regex("[^a-zA-Z0-9 ']");

                value = regex.Replace(value, "");
                SetStringProperty(_currencyRef, value);
            }
        }

        public string CurreencyRefStr
        {
            get
            {
                if (!string.IsNullOrEmpty(CurrencyRef))
                {
                    return CurrencyRef;
                }
                return "NotSet".Translate();
            }
        }

        public int CurrencyVal
        {
            get { return GetIntProperty(_currencyVal, 0); }
            set { SetIntProperty(_currencyVal, value); }
        }

        public int SmsTextLanguage
        {
            // Bounded by the last index of LanguageOptions, so SmsTextLanguageStr stays inside the
            // array.
            get { return GetIntProperty(_smsTextLanguage, 0, LanguageOptions.GetUpperBound(0)); }
            set { SetIntProperty(_smsTextLanguage, value); }
        }

        public string SmsTextLanguageStr
        {
            get
            {
                return LanguageOptions[SmsTextLanguage];
            }
        }

        public int AutoGsmReboot
        {
            get { return GetIntProperty(_autoGsmReboot, 0); }
            set { SetIntProperty(_autoGsmReboot, value); }
        }

        public string AutoGsmRebootStr
        {
            // Uses the stored string as it is, not the parsed AutoGsmReboot value.
            get { return _autoGsmReboot.Value + " hours"; }
        }

        public bool SelfUpdatingClockEnabled
        {
            get { return GetBoolProperty(_udc, false); }
            set { SetBoolProperty(_udc, value, "1", "0"); }
        }

        public int LowCreditAlert
        {
            get { return GetIntProperty(_lowCreditAlert, 0); }
            set { SetIntProperty(_lowCreditAlert, value); }
        }

        public int SimCardValidity
        {
            get { return GetIntProperty(_simCardValidity, 0); }
            set { SetIntProperty(_simCardValidity, value); }
        }

        public string SimCardValidityStr { get { return SimCardValidity + " days"; } }

        public string SelectedProviderStr { get { return ProviderOptions[GetSelectedProvider()]; } }

        public MiscViewModel(SettingsManager manager, int deviceId) : base(manager, deviceId)
        {
        }

        protected override void GetData(params object[] args)
        {
            _callingCode = GetProperty("smpsim-cc1");
            _currencyRef = GetProperty("smpsim-cref");
            _currencyVal = GetProperty("smpsim-crefv");
            _lowCreditAlert = GetProperty("smpsim-lcv");
            _simCardValidity = GetProperty("smpsim-scv");
            _smsTextLanguage = GetProperty("smg-lng");
            _autoGsmReboot = GetProperty("smg-arst");
            _udc = GetProperty("smg-udc");
            _preset = GetProperty("smpsim-preset");

            // Runs on every load, overwriting any stored preset with "1" and saving it
            // immediately.
            _preset.Value = "1";
            DbManager.Update(_preset);
        }

        public int GetSelectedProvider()
        {
            for (int i = 0; i < ParamsConstants.ProviderPresetsEU.Count(); i++)
            {
                var option = ParamsConstants.ProviderPresetsEU[i];
                // All three fields must match; a preset with the right codes but a different value
                // is skipped.
                if (option.CallingCode.Equals(CallingCode) && option.CurrencyCode.Equals(CurrencyRef))
                {
                    if (option.Value.Equals(CurrencyVal))
                        return i;
                }
            }
            // No match returns 1, not 0, so unmatched settings show the second preset's
            // description.
            return 1;
        }

        public void SelectProvider(int index)
        {
            // index must be valid for ProviderPresetsEU. Each field is set through its own
            // property setter, so the currency code still passes CurrencyRef's character filter.
            var prov = ParamsConstants.ProviderPresetsEU[index];
            CallingCode = prov.CallingCode;
            CurrencyRef = prov.CurrencyCode;
            CurrencyVal = prov.Value;
        }

        public void ResetToDefault()
        {
        }
    }
}
