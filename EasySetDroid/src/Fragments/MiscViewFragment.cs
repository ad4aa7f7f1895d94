/*
 * Builds a device's miscellaneous settings screen in two sections, general and prepaid SIM. Both
 * sections are backed by a MiscViewModel created from the device id in the fragment arguments.
 * Each row opens a dialog, and the dialog's callback writes the result into the view model before
 * refreshing the visible text. Provider, calling code, currency and currency value are refreshed
 * together through UpdateProviderViews after any one of them changes. That keeps all four rows in
 * step with whatever the view model holds after the change. The other rows refresh only their own
 * text.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using DeviceStorage;
using I18NPortable;

namespace EasySetDroid.Fragments
{
    public class MiscViewFragment : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Bundle key for the device id, written by NewInstance and read in OnActivityCreated.
        /// </summary>
        public const string EXTRA_ID = "deviceId";

        /// <summary>
        /// Created in OnActivityCreated. All dialog callbacks and UpdateProviderViews use it, so it
        /// must exist before any row is clicked.
        /// </summary>
        MiscViewModel _vm;

        /// <summary>
        /// These fields keep the rows that callbacks or UpdateProviderViews must update after a
        /// value changes.
        /// </summary>
        SubValueView languageView;
        SubValueView gsmRebootView;
        SubValueView providerView;
        SubValueView callingCodeView;
        SubValueView currencyView;
        SubValueView currencyValueView;
        SubValueView lowCreditView;
        SubValueView simValidityView;

        public static MiscViewFragment NewInstance(int deviceId)
        {
            var f = new MiscViewFragment();
            var args = new Bundle();
            args.PutInt(EXTRA_ID, deviceId);

            f.Arguments = args;

            return f;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.FragmentOptionsSolo, container, false);
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // A missing id falls back to 0.
            _vm = new MiscViewModel(EasySetApp.Current.SettingsManager, Arguments.GetInt(EXTRA_ID, 0));
            var container = View.FindViewById<LinearLayout>(Resource.Id.container);

            //General
            var sectionView = new SectionView(Activity, "Settings".Translate());
            sectionView.AddView(languageView = new SubValueView(Activity, "SmsTextLanguage".Translate(), _vm.SmsTextLanguageStr, true));
            languageView.Click += (sender, e) =>
            {
                DialogHelper.SingleChoiceDialog(Activity, "SmsTextLanguage".Translate(), _vm.LanguageOptions, _vm.SmsTextLanguage,
                                                (int idx) =>
                                                {
                                                    _vm.SmsTextLanguage = idx;
                                                    languageView.Value = _vm.SmsTextLanguageStr;
                                                });
            };

            sectionView.AddView(gsmRebootView = new SubValueView(Activity, "AutoGsmReboot".Translate(), _vm.AutoGsmRebootStr, true));
            gsmRebootView.Click += (sender, e) =>
            {
                // The picker allows 0 to 240, starting at the stored value.
                DialogHelper.NumberPickerDialog(Activity, "AutoGsmReboot".Translate(), 0, 240, _vm.AutoGsmReboot, (int val) =>
                {
                    _vm.AutoGsmReboot = val;
                    gsmRebootView.Value = _vm.AutoGsmRebootStr;
                });
            };

            // Passes false as the last argument because it is the last row of its section.
            var clockView = new CheckboxView(Activity, "SelfUpdatingClock".Translate(), _vm.SelfUpdatingClockEnabled, false);
            sectionView.AddView(clockView);
            clockView.CheckedChanged += (bool enabled) =>
            {
                _vm.SelfUpdatingClockEnabled = enabled;
            };
            container.AddView(sectionView);

            //Prepaid SIM card
            sectionView = new SectionView(Activity, "PrepaidSim".Translate());
            sectionView.AddView(providerView = new SubValueView(Activity, "Provider".Translate(), _vm.SelectedProviderStr, true));
            providerView.Click += (sender, e) =>
            {
                // The preselected index comes from GetSelectedProvider(), and the choice is
                // applied through SelectProvider rather than a property set. Afterwards all four
                // provider-related rows are re-read.
                DialogHelper.SingleChoiceDialog(Activity, "Provider".Translate(), _vm.ProviderOptions, _vm.GetSelectedProvider(),
                                                (int idx) =>
                                                {
                                                    _vm.SelectProvider(idx);
                                                    UpdateProviderViews();
                                                });
            };

            sectionView.AddView(callingCodeView = new SubValueView(Activity, "CallingCode".Translate(), _vm.CallingCodeStr, true));
            callingCodeView.Click += (sender, e) =>
            {
                // The entered string is stored as-is. All linked rows are then refreshed, not just
                // this one.
                DialogHelper.CallingCodeDialog(Activity, "CallingCode".Translate(), _vm.CallingCode, "*123#", (string val) =>
                {
                    _vm.CallingCode = val;
                    UpdateProviderViews();
                });
            };

            sectionView.AddView(currencyView = new SubValueView(Activity, "Currency".Translate(), _vm.CurreencyRefStr, true));
            currencyView.Click += (sender, e) =>
            {
                // A change of currency also refreshes the provider, calling code and currency
                // value rows.
                DialogHelper.TextEntryDialog(Activity, "Currency".Translate(), _vm.CurrencyRef, "EUR", (string val) =>
                {
                    _vm.CurrencyRef = val;
                    UpdateProviderViews();
                });
            };

            sectionView.AddView(currencyValueView = new SubValueView(Activity, "CurrencyValue".Translate(), _vm.CurrencyVal.ToString(), true));
            currencyValueView.Click += (sender, e) =>
            {
                // Only text that int.TryParse accepts is stored. Empty, non-numeric or
                // out-of-range input is dropped, leaving both the view model and the row
                // unchanged. The dialog is given a numeric input type.
                DialogHelper.TextEntryDialog(Activity, "CurrencyValue".Translate(), _vm.CurrencyVal.ToString(), "", (string val) =>
                {
                    int value;
                    if (int.TryParse(val, out value))
                    {
                        _vm.CurrencyVal = value;
                        UpdateProviderViews();
                    }
                }, 6, Android.Text.InputTypes.ClassNumber);
            };

            sectionView.AddView(lowCreditView = new SubValueView(Activity, "LowCreditAlert".Translate(), _vm.LowCreditAlert.ToString(), true));
            lowCreditView.Click += (sender, e) =>
            {
                // Follows the same parse-or-ignore rule as the currency value. Because low credit
                // is not among the provider rows, only its own row is refreshed.
                DialogHelper.TextEntryDialog(Activity, "LowCreditAlert".Translate(), _vm.LowCreditAlert.ToString(), "", (string val) =>
                {
                    int value;
                    if (int.TryParse(val, out value))
                    {
                        _vm.LowCreditAlert = value;
                        lowCreditView.Value = _vm.LowCreditAlert.ToString();
                    }
                }, 6, Android.Text.InputTypes.ClassNumber);
            };

            sectionView.AddView(simValidityView = new SubValueView(Activity, "SimCardValidity".Translate(), _vm.SimCardValidityStr, false));
            simValidityView.Click += (sender, e) =>
            {
                // Validity can be picked from 0 to 365.
                DialogHelper.NumberPickerDialog(Activity, "SimCardValidity".Translate(), 0, 365, _vm.SimCardValidity, (int val) =>
                {
                    _vm.SimCardValidity = val;
                    simValidityView.Value = _vm.SimCardValidityStr;
                });
            };
            container.AddView(sectionView);
        }

        /// <summary>
        /// Re-reads the four provider-related values from the view model. Low credit and SIM
        /// validity are not included here.
        /// </summary>
        void UpdateProviderViews()
        {
            providerView.Value = _vm.SelectedProviderStr;
            callingCodeView.Value = _vm.CallingCodeStr;
            currencyView.Value = _vm.CurreencyRefStr;
            currencyValueView.Value = _vm.CurrencyVal.ToString();
        }
    }
}
