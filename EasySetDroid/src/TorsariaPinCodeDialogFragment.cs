/*
 * Builds an editing screen for one PIN code with a name, a numeric code and a notification check
 * box, with validation and rollback for the host. Unlike the clip screen, everything loads
 * synchronously in `OnActivityCreated` on the UI thread. Each edit goes through
 * `PincodesViewModel` onto the shared `_code` object, and the label is refreshed from the model.
 */
using System;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using DeviceStorage;
using I18NPortable;

namespace EasySetDroid
{
    public class TorsariaPinCodeDialogFragment : Android.Support.V4.App.Fragment, IValidationFragment
    {
        public const string EXTRA_ID = "deviceId";
        public const string EXTRA_CODE_ID = "codeId";
        /// <summary>
        /// Key for the int array passed unchanged to `PincodesViewModel`.
        /// </summary>
        public const string EXTRA_RANGE = "range";


        PincodesViewModel _model;
        PinCode _code;
        PinCode _codeCopy;
        int _codeId;
        int _deviceId;
        int[] _range;
        RightAlignedValueView _nameView;
        RightAlignedValueView _valueView;
        CheckboxView _notifyView;


        /// <summary>
        /// Ids and range are stored in `Arguments` so they are available again if the fragment is
        /// recreated.
        /// </summary>
        public static TorsariaPinCodeDialogFragment NewInstance(int deviceId, int codeId, int[] range)
        {
            var frag = new TorsariaPinCodeDialogFragment();
            var bundle = new Bundle();
            bundle.PutInt(EXTRA_ID, deviceId);
            bundle.PutInt(EXTRA_CODE_ID, codeId);
            bundle.PutIntArray(EXTRA_RANGE, range);
            frag.Arguments = bundle;
            return frag;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            _range = Arguments.GetIntArray(EXTRA_RANGE);
            _deviceId = Arguments.GetInt(EXTRA_ID, 0);
            _codeId = Arguments.GetInt(EXTRA_CODE_ID, 0);
            _model = new PincodesViewModel(EasySetApp.Current.PinCodeManager, _deviceId, _range);
            // The edited object comes from the pager adapter's static field, not from `_codeId`.
            // `_codeCopy` is looked up by id for `DiscardChanges`.
            _code = TorsariaPinCodePagerAdapter._code;
            _codeCopy = EasySetApp.Current.PinCodeManager.GetCode(_codeId);

            // `OnCreateView` has already run, so the inflated layout is reachable through `View`.
            var entriesLayout = View.FindViewById<Android.Widget.LinearLayout>(Resource.Id.torsaria_pin_code_main_view);

            var section = new SectionView(Activity, "");

            section.AddView(_nameView = new RightAlignedValueView(Activity, Extensions.Translate("UserName"), _model.GetCodeUserStr(_code), true) { GravityRight = true });

            section.AddView(_valueView = new RightAlignedValueView(Activity, Extensions.Translate("Code"), _model.GetCodeValueStr(_code), false) { GravityRight = true });

            _nameView.Click += (object sender, EventArgs e) =>
            {
                DialogHelper.TextEntryDialog(Activity, Extensions.Translate("UserName"), _code.Name, "", (string name) =>
               {
                   _model.SetNameValue(_code, name);
                   _nameView.Value = _model.GetCodeUserStr(_code);
               });
            };

            _valueView.Click += (object sender, EventArgs e) =>
            {
                // The chosen value is stored through the model, and the label is then re-read from
                // the model. The `incrementAll` flag from the dialog is not passed on.
                DialogHelper.PinCodeDialog(Activity, Extensions.Translate("Code"), _code.Pin, "", false, (long val, bool incrementAll) =>
                {
                    _model.SetCodeValue(_code, val);
                    _valueView.Value = _model.GetCodeValueStr(_code);
                }, 0xFFFFFF);
            };

            entriesLayout.AddView(section);

            section = new SectionView(Activity, "");

            // Here the initial check state comes from the model, unlike the clip screen, which
            // reads the field directly.
            section.AddView(_notifyView = new CheckboxView(Activity, Extensions.Translate("AdminNotification"), _model.GetCodeNotifEnabled(_code), false));
            _notifyView.CheckedChanged += (bool val) =>
             {
                 _model.SetNotificationValue(_code, val);
             };
            entriesLayout.AddView(section);
        }


        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.torsaria_pin_code, container, false);
        }

        #region IValidationFragment implementation

        /// <summary>
        /// Writes the object fetched by id before editing back through the manager.
        /// </summary>
        public void DiscardChanges()
        {
            EasySetApp.Current.PinCodeManager.Update(_codeCopy);
        }

        /// <summary>
        /// Stops at the first failure with a toast: an empty name, then a PIN equal to 0.
        /// </summary>
        public bool Validate()
        {
            if (string.IsNullOrEmpty(_code.Name))
            {
                Android.Widget.Toast.MakeText(Activity, Extensions.Translate("EnterValidUsername"), Android.Widget.ToastLength.Short).Show();
                return false;
            }

            if (_code.Pin == 0)
            {
                Android.Widget.Toast.MakeText(Activity, Extensions.Translate("PleaseEnterCode"), Android.Widget.ToastLength.Short).Show();
                return false;
            }

            return true;
        }
        #endregion
    }
}
