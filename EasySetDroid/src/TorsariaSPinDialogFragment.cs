/*
 * Shows and edits one temporary PIN code as a fragment whose rows are grouped into user details,
 * settings and access limits sections. NewInstance stores the device id, code id and three display
 * flags in the arguments bundle; OnActivityCreated reads them back, builds an SPincodesViewModel,
 * and takes the object to edit from the pager adapter's static _code field. Each row opens a
 * dialog whose callback writes the new value to that object through the model and then reloads the
 * row text from the model. SetModeViewsVisibility shows or hides limit rows to match the access
 * mode, Validate checks name and PIN, and DiscardChanges passes the code fetched by id to the
 * manager's Update.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android;
using Android.Content.Res;
using Android.Text;
using Android.Views.Animations;
using Android.Widget;
using Android.Support.V7.App;
using Android.Content;
using I18NPortable;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Text.Method;
using DeviceStorage;
using Calendar = Java.Util.Calendar;

namespace EasySetDroid {
    public class TorsariaSPinDialogFragment : Android.Support.V4.App.Fragment, IValidationFragment {
        public const string EXTRA_ID = "deviceId";
        public const string EXTRA_CODE_ID = "codeId";
        public const string EXTRA_EXTENDED_CODES = "extendedCodes";
        public const string EXTRA_HIDE_CONFIG_OPTIONS = "hideConfigOptions";
        public const string EXTRA_SHOW_HOTEL_ACCESS = "hotelAccess";

        /// <summary>
        /// When true, the antipass, latch, access date and days rows are built instead of the
        /// weekend row, and the counter limit is 255 rather than 999.
        /// </summary>
        private bool _extendedCodes;
        private bool _hideConfigOptions;
        private bool _showHotelAccess;
        private int _codeId;
        private int _deviceId;
        private SPincodesViewModel _model;
        /// <summary>
        /// The object every dialog callback edits; it is the pager adapter's static field, so it is
        /// shared with that adapter rather than owned here.
        /// </summary>
        private TemporaryPinCode _code;
        /// <summary>
        /// Fetched from the manager by _codeId when the activity is created, and used only by
        /// DiscardChanges.
        /// </summary>
        private TemporaryPinCode _codeCopy;
        
        private RightAlignedValueView _nameView;
        private RightAlignedValueView _valueView;
        private RightAlignedValueView _counterView;
        private RightAlignedValueView _timerView;
        private RightAlignedValueView _dateView;
        private RightAlignedValueView _timerModeView;
        private RightAlignedValueView _accessModeView;
        private SubValueView _daysView;
        private CheckboxView _notifView;
        private CheckboxView _weekendRuleView;
        private CheckboxView _antiPassView;
        private CheckboxView _latchView;
        private CheckboxView _masterCodeView;

        /// <summary>
        /// Arguments go into a Bundle so that Android can restore them when it recreates the
        /// fragment; OnActivityCreated reads them with defaults of 0 and false.
        /// </summary>
        public static TorsariaSPinDialogFragment NewInstance(int deviceId, int codeId, bool extendedCodes, bool hideConfigOpts, bool showHotelAccess) {
            Bundle args = new Bundle();
            args.PutInt(EXTRA_ID, deviceId);
            args.PutInt(EXTRA_CODE_ID, codeId);
            args.PutBoolean(EXTRA_EXTENDED_CODES, extendedCodes);
            args.PutBoolean(EXTRA_HIDE_CONFIG_OPTIONS, hideConfigOpts);
            args.PutBoolean(EXTRA_SHOW_HOTEL_ACCESS, showHotelAccess);
            TorsariaSPinDialogFragment fragment = new TorsariaSPinDialogFragment();
            fragment.Arguments = args;

            return fragment;
        }

        public override void OnActivityCreated(Bundle savedInstanceState) {
            base.OnActivityCreated(savedInstanceState);

            _codeId = Arguments.GetInt(EXTRA_CODE_ID, 0);
            _deviceId = Arguments.GetInt(EXTRA_ID, 0);
            _extendedCodes = Arguments.GetBoolean(EXTRA_EXTENDED_CODES, false);
            _hideConfigOptions = Arguments.GetBoolean(EXTRA_HIDE_CONFIG_OPTIONS, false);
            _showHotelAccess = Arguments.GetBoolean(EXTRA_SHOW_HOTEL_ACCESS, false);
            // The model receives the extendedCodes flag as well, so its strings and timer modes
            // can differ between the two code types.
            _model = new SPincodesViewModel(EasySetApp.Current.TempPinCodeManager, _deviceId, _extendedCodes);
            _code = TorsariaSPinCodePagerAdapter._code;
            _codeCopy = EasySetApp.Current.TempPinCodeManager.GetCode(_codeId);

            // OnActivityCreated runs after OnCreateView, so View already holds the inflated
            // SPinCodeContainer layout with this container.
            LinearLayout views = View.FindViewById<LinearLayout>(Resource.Id.userContainer);
            
            // User Details section
            SectionView section = new SectionView(this.Activity, "");
            section.AddView(_nameView = new RightAlignedValueView(this.Activity, "UserName".Translate(), _model.GetCodeUserStr(_code), true) { GravityRight = true });
            _nameView.Click += (sender, e) => {
                // The text dialog is prefilled with the current name; the row then shows the
                // model's user string, not the raw name.
                DialogHelper.TextEntryDialog(Activity, "UserName".Translate(), _code.Name, "", (string name) => {
                    _model.SetNameValue(_code, name);
                    _nameView.Value = _model.GetCodeUserStr(_code);
                });
            };
            section.AddView(_valueView = new RightAlignedValueView(this.Activity, "Code".Translate(), _model.GetCodeValueStr(_code)) { GravityRight = true });
            _valueView.Click += (sender, e) => {
                // After SetCodeValue the row shows the model's formatted code string, read back
                // from _code.
                DialogHelper.PinCodeDialog(Activity, "Code".Translate(), _code.Pin, "", false, (long val, bool incrementAll) => {
                    _model.SetCodeValue(_code, val);
                    _valueView.Value = _model.GetCodeValueStr(_code);
                });
            };
            views.AddView(section);

            // Config section
            section = new SectionView(this.Activity, "Settings".Translate());
            // With hotel access the section is attached right away, so the master code row appears
            // even when the remaining settings are hidden; rows added below still land in this
            // attached section.
            if (_showHotelAccess) {
                section.AddView(_masterCodeView = new CheckboxView(this.Activity, "MasterCode".Translate(), _code.MasterCode, !_hideConfigOptions));
                _masterCodeView.CheckedChanged += (bool val) => {
                    _model.SetMasterCode(_code, val);
                };
                views.AddView(section);
            }
            // Hiding config options ends setup here: the settings checkboxes and the whole limits
            // section are never built, their fields stay null, and SetModeViewsVisibility is never
            // called.
            if (_hideConfigOptions) {
                return;
            }
            section.AddView(_notifView = new CheckboxView(this.Activity, "AdminNotification".Translate(), _code.Notify));
            _notifView.CheckedChanged += (bool val) => {
                _model.SetNotifValue(_code, val);
            };
            if (_extendedCodes) {
                section.AddView(_antiPassView = new CheckboxView(this.Activity, "Antipass".Translate(), _model.GetAntipassEnabled(_code)));
                _antiPassView.CheckedChanged += (bool val) => {
                    _model.SetAntipassEnabled(_code, val);
                };
                section.AddView(_latchView = new CheckboxView(this.Activity, "Latch".Translate(), _model.GetLatchEnabled(_code), false));
                _latchView.CheckedChanged += (bool val) => {
                    _model.SetLatchEnabled(_code, val);
                };
            }
            else {
                section.AddView(_weekendRuleView = new CheckboxView(this.Activity, "IncludeWeekend".Translate(), _code.RulesWeekend, false));
                _weekendRuleView.CheckedChanged += (bool val) => {
                    _model.SetWeekendRule(_code, val);
                };
            }
            // With hotel access the section was already added above; adding the same view again
            // would fail because it already has a parent.
            if (!_showHotelAccess) { 
                views.AddView(section);
            }

            // Limits section
            section = new SectionView(this.Activity, "AccessLimits".Translate());
            section.AddView(_accessModeView = new RightAlignedValueView(this.Activity, "AccessMode".Translate(), _model.GetAccessModeStr(_code), true) { GravityRight = true });
            _accessModeView.Click += (sender, e) => {
                // After a new mode is chosen, the limit rows are shown or hidden again to match
                // it.
                DialogHelper.SingleChoiceDialog(Activity, "AccessMode".Translate(), SPincodesViewModel.AccessModes, _model.GetAccessModeIdx(_code), (val) => {
                    _model.SetAccessMode(_code, val);
                    _accessModeView.Value = _model.GetAccessModeStr(_code);
                    SetModeViewsVisibility();
                });
            };
            section.AddView(_timerModeView = new RightAlignedValueView(this.Activity, "TimerMode".Translate(), _model.GetTimerModeStr(_code), true) { GravityRight = true });
            _timerModeView.Click += (sender, e) => {
                DialogHelper.SingleChoiceDialog(Activity, "TimerMode".Translate(), _model.TimerModes, _model.GetTimerModeIdx(_code), (val) => {
                    _model.SetTimerMode(_code, val);
                    _timerModeView.Value = _model.GetTimerModeStr(_code);
                    // The access time text is read again after the mode change so it matches the
                    // new mode.
                    _timerView.Value = _model.GetAccessTimeStr(_code);
                    // _dateView exists only for extended codes, so this guard keeps the null field
                    // from being touched.
                    if (_extendedCodes) {
                        _dateView.Value = _model.GetAccessDateStr(_code);
                    }
                    SetModeViewsVisibility();
                });
            };
            section.AddView(_timerView = new RightAlignedValueView(this.Activity, "AccessTime".Translate(), _model.GetAccessTimeStr(_code), true) { GravityRight = true });
            _timerView.Click += (sender, e) => {
                ITimeRangeDialog dialog;
                // Extended codes, and standard codes in Time mode, pick a time range; standard
                // codes in any other timer mode pick a date range on this same row, since they
                // have no separate date row.
                if (_extendedCodes || _code.TimerMode == (int)DeviceStorage.TimerMode.Time) {
                    dialog = TimeRangePickerDialog.NewInstance(_model.GetTimerStart(_code).Ticks, _model.GetTimerEnd(_code).Ticks);
                }
                else {
                    dialog = DateRangePickerDialog.NewInstance(_model.GetTimerStart(_code).Ticks, _model.GetTimerEnd(_code).Ticks);
                }
                // Both ends of the chosen range are stored before the row text is rebuilt, so the
                // text reflects the full new range.
                dialog.TimeRangeSet += (ss, ee) => {
                    _model.SetTimerStart(_code, ee.StartTime);
                    _model.SetTimerEnd(_code, ee.EndTime);
                    _timerView.Value = _model.GetAccessTimeStr(_code);
                };
                ((Android.Support.V4.App.DialogFragment)dialog).Show(this.Activity.SupportFragmentManager, "dialog");
            };
            
            if (_extendedCodes) {
                section.AddView(_dateView = new RightAlignedValueView(this.Activity, "AccessDate".Translate(), _model.GetAccessDateStr(_code), true) { GravityRight = true });
                _dateView.Click += (sender, e) => {
                    // The current time is passed to the model along with the code when reading the
                    // start and end that seed the date picker.
                    ITimeRangeDialog dialog = DateRangePickerDialog.NewInstance(_model.GetDateStart(_code, DateTime.Now).Ticks, _model.GetDateEnd(_code, DateTime.Now).Ticks);
                    dialog.TimeRangeSet += (ss, ee) => {
                        _model.SetDateStart(_code, ee.StartTime);
                        _model.SetDateEnd(_code, ee.EndTime);
                        _dateView.Value = _model.GetAccessDateStr(_code);
                    };
                    ((Android.Support.V4.App.DialogFragment)dialog).Show(this.Activity.SupportFragmentManager, "dialog");
                };
                section.AddView(_daysView = new SubValueView(this.Activity, "DaysSelection".Translate(), _model.GetDaysSelectedStr(_code), true));
                _daysView.Click += (sender, e) => {
                    // Days are chosen in a multi-choice dialog over
                    // SPincodesViewModel.DaysOptions, preset from the model's current selection.
                    DialogHelper.MultiChoiceDialog(Activity, "DaysSelection".Translate(), SPincodesViewModel.DaysOptions, _model.GetDaysSelected(_code), (val) => {
                        _model.SetDaysSelected(_code, val);
                        _daysView.Value = _model.GetDaysSelectedStr(_code);
                    });
                };
            }

            section.AddView(_counterView = new RightAlignedValueView(this.Activity, "AccessCounter".Translate(), _code.Counter.ToString()) { GravityRight = true });
            _counterView.Click += (sender, e) => {
                // The counter range is 0 to 255 for extended codes and 0 to 999 otherwise; the
                // current counter is the starting value.
                DialogHelper.NumberPickerDialog(Activity, "AccessCounter".Translate(), 0, _extendedCodes ? 255 : 999, _code.Counter,
                    (val) => {
                        _model.SetCounterValue(_code, val);
                        // The row shows the raw Counter field after the model has set it, not a
                        // model string.
                        _counterView.Value = _code.Counter.ToString();
                    });
            };
            views.AddView(section);
            
            // Called once after every row exists, so the first layout already matches the stored
            // access mode.
            SetModeViewsVisibility();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            return inflater.Inflate(Resource.Layout.SPinCodeContainer, container, false);
        }

        /// <summary>
        /// Only the manager sees this call; the rows on screen keep showing the edited values.
        /// </summary>
        public void DiscardChanges() {
            EasySetApp.Current.TempPinCodeManager.Update(_codeCopy);
        }

        /// <summary>
        /// Rows are ordered access mode, timer mode, access time, date, days, counter; a row gets a
        /// divider only when a visible row follows it. An index outside 0 to 3 matches no case and
        /// leaves every row as it was.
        /// </summary>
        private void SetModeViewsVisibility() {
            switch (_model.GetAccessModeIdx(_code)) {
                case 0: // no limits
                    _timerView.Visibility = ViewStates.Gone;
                    _timerModeView.Visibility = ViewStates.Gone;
                    _counterView.Visibility = ViewStates.Gone;
                    if (_extendedCodes) {
                        _dateView.Visibility = ViewStates.Gone;
                        _daysView.Visibility = ViewStates.Gone;
                    }
                    // With no limits every other row is hidden, so the access mode row is last and
                    // needs no divider.
                    _accessModeView.ItemDivider = false;
                    break;
                case 1: // counter
                    _timerView.Visibility = ViewStates.Gone;
                    _counterView.Visibility = ViewStates.Visible;
                    _timerModeView.Visibility = ViewStates.Gone;
                    if (_extendedCodes) {
                        _dateView.Visibility = ViewStates.Gone;
                        _daysView.Visibility = ViewStates.Gone;
                    }
                    _accessModeView.ItemDivider = true;
                    break;
                case 2:// timer
                    _timerView.Visibility = ViewStates.Visible;
                    _timerModeView.Visibility = ViewStates.Visible;
                    _counterView.Visibility = ViewStates.Gone;
                    _accessModeView.ItemDivider = true;
                    // For standard codes this is false because the timer row is the last visible
                    // one; for extended codes the next branch sets it to true, since the days row
                    // always follows.
                    _timerView.ItemDivider = _extendedCodes && _model.GetTimerModeIdx(_code) == (int)DeviceStorage.TimerMode.Time;
                    if (_extendedCodes) {
                        _timerView.ItemDivider = true;
                        // In Date timer mode the separate date row is hidden; any other timer mode
                        // shows it.
                        _dateView.Visibility = _model.GetTimerModeIdx(_code) == (int)DeviceStorage.TimerMode.Date ? ViewStates.Gone : ViewStates.Visible;
                        _daysView.Visibility = ViewStates.Visible;
                        // The days row is last here because the counter is hidden.
                        _daysView.ItemDivider = false;
                    }
                    break;
                case 3: // counter & timer
                    _timerView.Visibility = ViewStates.Visible;
                    _timerModeView.Visibility = ViewStates.Visible;
                    _counterView.Visibility = ViewStates.Visible;
                    _accessModeView.ItemDivider = true;
                    _timerView.ItemDivider = true;
                    if (_extendedCodes) {
                        // The counter follows the days row in this mode, so both the date and days
                        // rows keep dividers.
                        _dateView.Visibility = _model.GetTimerModeIdx(_code) == (int)DeviceStorage.TimerMode.Date ? ViewStates.Gone : ViewStates.Visible;
                        _dateView.ItemDivider = true;
                        _daysView.Visibility = ViewStates.Visible;
                        _daysView.ItemDivider = true;

                    }
                    break;
            }           
        }

        /// <summary>
        /// The name is checked before the PIN, so only one toast is shown; an empty name with PIN 0
        /// reports just the missing username.
        /// </summary>
        public bool Validate() {
            if (string.IsNullOrEmpty(_code.Name)) {
                Toast.MakeText(this.Activity, "EnterValidUsername".Translate(), ToastLength.Short).Show();
                return false;
            }
            // A PIN of 0 counts as not entered.
            if (_code.Pin == 0) {
                Toast.MakeText(this.Activity, "PleaseEnterCode".Translate(), ToastLength.Short).Show();
                return false;
            }
            return true;
        }
    }
}
