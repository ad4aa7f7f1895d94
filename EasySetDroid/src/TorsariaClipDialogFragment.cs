/*
 * Builds an editing screen for one user clip with a name, a phone number and two check boxes, and
 * lets the host check or roll back the edits. Loading runs on a background task while a progress
 * dialog is shown; the views are then built on the UI thread. Every edit goes through the view
 * model straight onto the shared `_code` object, and each label is re-read from the model
 * afterwards. The phone number can be typed, picked from a contact list, or taken from the system
 * contact picker, whose result arrives in `OnActivityResult`. `Validate` and `DiscardChanges` let
 * the host accept or revert.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using DeviceStorage;
using Android.Provider;
using System.Threading.Tasks;
using I18NPortable;

namespace EasySetDroid
{
    public class TorsariaClipDialogFragment : Android.Support.V4.App.Fragment, IValidationFragment
    {
        /// <summary>
        /// Argument keys that `NewInstance` writes and `OnActivityCreated` reads back, with 0 when
        /// a key is absent.
        /// </summary>
        public const string EXTRA_ID = "deviceId";
        public const string EXTRA_CODE_ID = "codeId";

        UserClipsViewModel _model;
        /// <summary>
        /// The object all edits are applied to, taken from the pager adapter rather than looked up
        /// by id.
        /// </summary>
        Userclip _code;
        /// <summary>
        /// Fetched by `codeId` before any edit; `DiscardChanges` hands it to the manager's
        /// `Update`.
        /// </summary>
        Userclip _codeCopy;

        RightAlignedValueView _nameView;
        RightAlignedValueView _valueView;
        CheckboxView _notifyView;
        CheckboxView _smsView;

        /// <summary>
        /// The `as` cast yields null if the host activity is not a `TorsariaParameterDialog`, so
        /// the progress calls below need that host.
        /// </summary>
        public TorsariaParameterDialog BaseActivity
        {
            get
            {
                return Activity as TorsariaParameterDialog;
            }
        }

        /// <summary>
        /// Ids go into `Arguments` so the fragment can be recreated by Android with the same
        /// values.
        /// </summary>
        public static TorsariaClipDialogFragment NewInstance(int deviceId, int codeId)
        {
            var frag = new TorsariaClipDialogFragment();
            var bundle = new Bundle();
            bundle.PutInt(EXTRA_ID, deviceId);
            bundle.PutInt(EXTRA_CODE_ID, codeId);
            frag.Arguments = bundle;
            return frag;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            BaseActivity.ShowProgressDialog();

            var deviceId = Arguments.GetInt(EXTRA_ID, 0);
            var codeId = Arguments.GetInt(EXTRA_CODE_ID, 0);

            // Model and clip loading run off the UI thread; all view work is posted back through
            // `RunOnUiThread`, which also hides the progress dialog.
            Task.Factory.StartNew(() => 
            {
                _model = new UserClipsViewModel(EasySetApp.Current.ClipsManager, deviceId);
                _code = TorsariaClipPagerAdapter._code;
                _codeCopy = EasySetApp.Current.ClipsManager.GetClip(codeId);
                Activity.RunOnUiThread(() => 
                {
                    BaseActivity.HideProgressDialog();

                    // `View` is available here because `OnCreateView` has already inflated the
                    // layout that holds this container.
                    var entriesLayout = View.FindViewById<Android.Widget.LinearLayout>(Resource.Id.torsaria_pin_code_main_view);

                    var section = new SectionView(Activity, "");

                    section.AddView(_nameView = new RightAlignedValueView(Activity, Extensions.Translate("UserName"), _model.GetUserStr(_code), true) { GravityRight = true });

                    _nameView.Click += (object sender, EventArgs e) =>
                    {
                        DialogHelper.TextEntryDialog(Activity, Extensions.Translate("UserName"), _code.Name, "", (string name) =>
                       {
                           _model.SetClipUsername(_code, name);
                           _nameView.Value = _model.GetUserStr(_code);
                       });
                    };

                    section.AddView(_valueView = new RightAlignedValueView(Activity, Extensions.Translate("PhoneNumber"), _model.GetValueStr(_code), false) { GravityRight = true });

                    _valueView.Click += (object sender, EventArgs e) =>
                    {
                        // Contacts arrive on an async callback, so the dialog is posted back to
                        // the UI thread before it is shown.
                        ContentUtils.GetContactsAsync(Activity, (contacts) => 
                        {
                            Activity.RunOnUiThread(() => 
                            {
                                DialogHelper.PhoneEntryDialog(this.Activity, Extensions.Translate("PhoneNumber"), _code.PhoneNumber, contacts, (DialogButtonType button, string phoneNumber) => 
                                {
                                    // Neutral opens the system contact picker, which is answered
                                    // in `OnActivityResult`. Positive stores the typed number, and
                                    // any other button changes nothing.
                                    if(button == DialogButtonType.Neutral)
                                    {
                                        StartActivityForResult(new Intent(Intent.ActionPick, ContactsContract.Contacts.ContentUri), (int)RequestCodes.UserClip);
                                    }else if(button == DialogButtonType.Positive)
                                    {
                                        _model.SetClipValue(_code, phoneNumber);
                                        _valueView.Value = _model.GetValueStr(_code);
                                    }
                                });
                            });
                        });
                    };

                    entriesLayout.AddView(section);

                    section = new SectionView(Activity, "");

                    section.AddView(_notifyView = new CheckboxView(Activity, Extensions.Translate("AdminNotification"), _code.Notify, true));
                    // Check box changes are written to `_code` at once, so they are not held back
                    // until `Validate`.
                    _notifyView.CheckedChanged += (bool val) =>
                     {
                         _model.SetNotifValue(_code, val);
                     };
                    section.AddView(_smsView = new CheckboxView(Activity, "SMS permission", _code.SmsPermission, false));
                    _smsView.CheckedChanged += (bool val) =>
                    {
                        _model.SetSmsPermissionValue(_code, val);
                    };

                    entriesLayout.AddView(section);
                });
            });

            
        }

        /// <summary>
        /// Only handles a successful `UserClip` pick; an empty contact value leaves the number and
        /// label unchanged.
        /// </summary>
        public override void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data)
        {
            if (requestCode == (int)RequestCodes.UserClip && resultCode == Result.Ok)
            {
                var value = ContentUtils.GetContactFromResolver(Activity, data);
                if(!string.IsNullOrEmpty(value))
                {
                    _model.SetClipValue(_code, value);
                    _valueView.Value = _model.GetValueStr(_code); 
                }
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.torsaria_pin_code, container, false);
        }

        #region IValidationFragment implementation

        public void DiscardChanges()
        {
            EasySetApp.Current.ClipsManager.Update(_codeCopy);
        }

        /// <summary>
        /// Checks run in order and stop at the first failure with a toast. An empty name fails
        /// first, then a phone number that is empty or exactly "0".
        /// </summary>
        public bool Validate()
        {
            if(string.IsNullOrEmpty(_code.Name))
            {
                Android.Widget.Toast.MakeText(Activity, Extensions.Translate("EnterValidUsername"), Android.Widget.ToastLength.Short).Show();
                return false;
            }

            if(string.IsNullOrEmpty(_code.PhoneNumber) || _code.PhoneNumber == "0")
            {
                Android.Widget.Toast.MakeText(Activity, Extensions.Translate("PleaseEnterAValidPhoneNumber"), Android.Widget.ToastLength.Short).Show();
                return false;
            }

            return true;
        }
        #endregion
    }
}
