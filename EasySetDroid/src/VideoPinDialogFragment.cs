/*
 * Edits one video PIN code as sections of rows: name and code value, then optional settings
 * checkboxes and access limits. Each row's click or check handler opens a DialogHelper or picker
 * dialog. The result is written through VideoPinCodesModel into _code, and the row text is then
 * re-read from the model. _code is the static code of whichever pager adapter hosts this page, so
 * edits act on that shared object. _codeCopy is a separate GetCode result taken before any edits,
 * and DiscardChanges passes it to the manager's Update. The _extendedCodes flag decides which rows
 * exist, and SetModeViewsVisibility shows or hides rows for the chosen access mode.
 */
using System;
using I18NPortable;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Text;
using Android.Views;
using Android.Widget;

namespace EasySetDroid
{
	public class VideoPinDialogFragment : Fragment, IValidationFragment
	{
		public const string EXTRA_ID = "deviceId";
		public const string EXTRA_CODE_ID = "codeId";
		public const string EXTRA_EXTENDED_CODES = "extendedCodes";
		public const string EXTRA_HIDE_CONFIG_OPTIONS = "hideConfigOptions";

		/// <summary>
		/// Created in OnActivityCreated with the device id and extendedCodes flag; every read and
		/// write of code fields below goes through it.
		/// </summary>
		DeviceStorage.VideoPinCodesModel _model;
		DeviceStorage.VideoPinCode _code;
		/// <summary>
		/// Fetched from the manager before the handlers can change _code; DiscardChanges hands it
		/// back to Update.
		/// </summary>
		DeviceStorage.VideoPinCode _codeCopy;

		int _codeId;
		int _deviceId;
		bool _extendedCodes;
		bool _hideConfigOptions;

		RightAlignedValueView _nameView;
		RightAlignedValueView _valueView;

		/// <summary>
		/// The access-limit and settings rows stay null when hideConfigOptions is set; _dateView
		/// and _daysView are created only with extended codes.
		/// </summary>
		RightAlignedValueView _counterView;
		RightAlignedValueView _timerView;
		RightAlignedValueView _dateView;
		RightAlignedValueView _timerModeView;
		RightAlignedValueView _accessModeView;
		SubValueView _daysView;

   		CheckboxView _notifView;
		CheckboxView _weekendRuleView;
		CheckboxView _antiPassView;
		CheckboxView _latchView;

		public static VideoPinDialogFragment NewInstance(int deviceId, int codeId, bool extendedCodes, bool hideConfigOptions)
		{
			VideoPinDialogFragment fragment = new VideoPinDialogFragment();
			Bundle args = new Bundle();
			args.PutInt(EXTRA_ID, deviceId);
			args.PutInt(EXTRA_CODE_ID, codeId);
			args.PutBoolean(EXTRA_EXTENDED_CODES, extendedCodes);
			args.PutBoolean(EXTRA_HIDE_CONFIG_OPTIONS, hideConfigOptions);
			fragment.Arguments = args;

			return fragment;
		}

		public override void OnActivityCreated(Bundle savedInstanceState)
		{
			base.OnActivityCreated(savedInstanceState);
			_codeId = Arguments.GetInt(EXTRA_CODE_ID, 0);
			_deviceId = Arguments.GetInt(EXTRA_ID, 0);
			_hideConfigOptions = Arguments.GetBoolean(EXTRA_HIDE_CONFIG_OPTIONS, false);
			_extendedCodes = Arguments.GetBoolean(EXTRA_EXTENDED_CODES, false);
			_model = new DeviceStorage.VideoPinCodesModel(EasySetApp.Current.VideoPinCodeManager, _deviceId, _extendedCodes);

			// Hosted by VideoPinDialog, the page edits VideoCodePagerAdapter's code; under any
			// other activity it edits TorsariaVPinCodePagerAdapter's code.
			_code = Activity is VideoPinDialog ? VideoCodePagerAdapter._code : TorsariaVPinCodePagerAdapter._code;
			_codeCopy = EasySetApp.Current.VideoPinCodeManager.GetCode(_codeId);

			LinearLayout sections = View.FindViewById<LinearLayout>(Resource.Id.linearLayoutSections);

			#region code section
			SectionView section = new SectionView(Activity, "");
			section.AddView(_nameView = new RightAlignedValueView(Activity, "UserName".Translate(), _model.GetCodeUserStr(_code))
			{
				GravityRight = true
			});
			_nameView.Click += (sender, e) =>
			{
				DialogHelper.TextEntryDialog(Activity, "UserName".Translate(), _code.Name, "", (name) =>
				{
					_model.SetNameValue(_code, name);
					_nameView.Value = _model.GetCodeUserStr(_code);
				}, 
				40, 
				InputTypes.ClassText | InputTypes.TextVariationNormal, false, false, false);
			};

			section.AddView(_valueView = new RightAlignedValueView(Activity, "Code".Translate(), _model.GetCodeValueStr(_code), false)
			{
				GravityRight = true
			});
			_valueView.Click += (sender, e) =>
			{
				DialogHelper.TextEntryDialog(Activity, "Code".Translate(), _code.Pin, "", (val) =>
				{
					_model.SetCodeValue(_code, val);
					_valueView.Value = _model.GetCodeValueStr(_code);
				}, 10, InputTypes.ClassText, false, true, true);
			};
			sections.AddView(section);
			#endregion

			#region settings
			// Returning here skips the settings and access-limit rows and the final
			// SetModeViewsVisibility call, so only the name and code rows exist.
			if (_hideConfigOptions)
				return;

			section = new SectionView(Activity, "Settings".Translate());
			section.AddView(_notifView = new CheckboxView(Activity, "AdminNotification".Translate(), _code.Notify));
			_notifView.CheckedChanged += (val) =>
			{
				_model.SetNotifValue(_code, val);
			};

			// Extended codes get Antipass and Latch checkboxes; other codes get the IncludeWeekend
			// rule instead.
			if (_extendedCodes)
			{
				section.AddView(_antiPassView = new CheckboxView(Activity, "Antipass".Translate(), _model.GetAntipassEnabled(_code)));
				_antiPassView.CheckedChanged += (val) =>
				{
					_model.SetAntipassEnabled(_code, val);
				};

				section.AddView(_latchView = new CheckboxView(Activity, "Latch".Translate(), _model.GetLatchEnabled(_code), false));
				_latchView.CheckedChanged += (val) =>
				{
					_model.SetLatchEnabled(_code, val);
				};
			}
			else
			{
				section.AddView(_weekendRuleView = new CheckboxView(Activity, "IncludeWeekend".Translate(), _code.RulesWeekend, false));
				_weekendRuleView.CheckedChanged += (val) =>
				{
					_model.SetWeekendRule(_code, val);
				};
			}

			sections.AddView(section);
			#endregion

			#region access limits
			section = new SectionView(Activity, "AccessLimits".Translate());
			section.AddView(_accessModeView = new RightAlignedValueView(Activity, "AccessMode".Translate(), _model.GetAccessModeStr(_code))
			{
				GravityRight = true
			});
			_accessModeView.Click += (sender, e) =>
			{
				// The choices come from SPincodesViewModel.AccessModes. After a pick, visibility
				// is recomputed because the access mode decides which limit rows show.
				DialogHelper.SingleChoiceDialog(Activity, "AccessMode".Translate(),
					DeviceStorage.SPincodesViewModel.AccessModes, _model.GetAccessModeIdx(_code), (val) =>
				{
					_model.SetAccessMode(_code, val);
					_accessModeView.Value = _model.GetAccessModeStr(_code);
					SetModeViewsVisibility();
				});
			};

			section.AddView(_timerModeView = new RightAlignedValueView(Activity, "TimerMode".Translate(), _model.GetTimerModeStr(_code))
			{
				GravityRight = true
			});
			_timerModeView.Click += (sender, e) =>
			{
				DialogHelper.SingleChoiceDialog(Activity, "TimerMode".Translate(), 
					_model.TimerModes, _model.GetTimerModeIdx(_code), (val) =>
					{
						// The time row, and the date row when it exists, are re-read here since a
						// timer-mode change otherwise refreshes only its own row.
						_model.SetTimerMode(_code, val);
						_timerModeView.Value = _model.GetTimerModeStr(_code);
						_timerView.Value = _model.GetAccessTimeStr(_code);
						if (_extendedCodes) _dateView.Value = _model.GetAccessDateStr(_code);
						SetModeViewsVisibility();
					});
			};

			section.AddView(_timerView = new RightAlignedValueView(Activity, "AccessTime".Translate(), _model.GetAccessTimeStr(_code))
			{
				GravityRight = true
			});
			_timerView.Click += (sender, e) =>
			{
				ITimeRangeDialog fragment;

				// Extended codes, or non-extended codes in Daily mode, get a time-of-day picker; a
				// non-extended code in any other mode gets a date-range picker.
				if (_extendedCodes || _code.TimerMode == (int)DeviceStorage.SPinTimeRangeModes.Daily)
				{
					fragment = TimeRangePickerDialog.NewInstance(_model.GetTimerStart(_code).Ticks, _model.GetTimerEnd(_code).Ticks);
				}
				else
				{
					fragment = DateRangePickerDialog.NewInstance(_model.GetTimerStart(_code).Ticks, _model.GetTimerEnd(_code).Ticks);
				}
				fragment.TimeRangeSet += (ss, ee) =>
				{
					_model.SetTimerStart(_code, ee.StartTime);
					_model.SetTimerEnd(_code, ee.EndTime);
					_timerView.Value = _model.GetAccessTimeStr(_code);
				};
				(fragment as DialogFragment).Show(Activity.SupportFragmentManager, "dialog");
			};

			if (_extendedCodes)
			{
				section.AddView(_dateView = new RightAlignedValueView(Activity, "AccessDate".Translate(), _model.GetAccessDateStr(_code))
				{ 
					GravityRight = true
				});
				_dateView.Click += (sender, e) =>
				{
					// The current time is passed to the model with the code when the start and end
					// of the date range are read.
					ITimeRangeDialog fragment = DateRangePickerDialog.NewInstance(
						_model.GetDateStart(_code, DateTime.Now).Ticks, 
						_model.GetDateEnd(_code, DateTime.Now).Ticks);

					fragment.TimeRangeSet += (ss, ee) =>
					{
						_model.SetDateStart(_code, ee.StartTime);
						_model.SetDateEnd(_code, ee.EndTime);
						_dateView.Value = _model.GetAccessDateStr(_code);
					};
					(fragment as DialogFragment).Show(Activity.SupportFragmentManager, "dialog");
				};

				section.AddView(_daysView = new SubValueView(Activity, "DaysSelection".Translate(), _model.GetDaysSelectedStr(_code)));
				_daysView.Click += (sender, e) =>
					{
						// Days are chosen from VideoPinCodesModel.DaysOptions with several picks
						// allowed; the row then shows the model's summary string.
						DialogHelper.MultiChoiceDialog(Activity, "DaysSelection".Translate(),
					DeviceStorage.VideoPinCodesModel.DaysOptions, _model.GetDaysSelected(_code), (val) =>
					{
						_model.SetDaysSelected(_code, val);
						_daysView.Value = _model.GetDaysSelectedStr(_code);
					});
					};
			}

			section.AddView(_counterView = new RightAlignedValueView(Activity, "AccessCounter".Translate(), _code.Counter.ToString(), false)
			{
				GravityRight = true
			});
			_counterView.Click += (sender, e) =>
			{
				// The counter range is 0..255 for extended codes and 0..999 otherwise, and it
				// starts from the current count.
				DialogHelper.NumberPickerDialog(Activity, "AccessCounter".Translate(), 0, _extendedCodes ? 255 : 999, _code.Counter, (val) =>
				{
					_model.SetCounterValue(_code, val);
					_counterView.Value = _code.Counter.ToString();
				});
			};
			sections.AddView(section);

			// Applied once every row exists, so the first view of the page matches the stored
			// access mode.
			SetModeViewsVisibility();
			#endregion
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return inflater.Inflate(Resource.Layout.sPinCodeDialogContent, container, false);
		}

		public void DiscardChanges()
		{
			EasySetApp.Current.VideoPinCodeManager.Update(_codeCopy);
		}

		/// <summary>
		/// Shows only the rows that apply to the access mode. NoAccess hides all limit rows,
		/// OpTimes shows only the counter, Timer shows the timer rows, and Timer_And_Counter shows
		/// both. An unlisted mode leaves visibility unchanged.
		/// </summary>
		void SetModeViewsVisibility()
		{
			switch (_model.GetAccessModeIdx(_code))
			{
				case (int)DeviceStorage.SPassCodeAccessModes.NoAccess:
					_timerView.Visibility = ViewStates.Gone;
					_timerModeView.Visibility = ViewStates.Gone;
					_counterView.Visibility = ViewStates.Gone;
					if (_extendedCodes)
					{
						// _dateView and _daysView are null without extended codes, so each access
						// is guarded by _extendedCodes.
						_dateView.Visibility = ViewStates.Gone;
						_daysView.Visibility = ViewStates.Gone;
					}
					_accessModeView.ItemDivider = false;
					break;
				case (int)DeviceStorage.SPassCodeAccessModes.OpTimes:
					_timerView.Visibility = ViewStates.Gone;
					_counterView.Visibility = ViewStates.Visible;
					_timerModeView.Visibility = ViewStates.Gone;
					if (_extendedCodes)
					{
						_dateView.Visibility = ViewStates.Gone;
						_daysView.Visibility = ViewStates.Gone;
					}
					_accessModeView.ItemDivider = true;
					break;
				case (int)DeviceStorage.SPassCodeAccessModes.Timer:
					_timerView.Visibility = ViewStates.Visible;
					_timerModeView.Visibility = ViewStates.Visible;
					_counterView.Visibility = ViewStates.Gone;

					_accessModeView.ItemDivider = true;
					// Traced with the lines below: without extended codes this is false, and with
					// extended codes it is then set to true.
					_timerView.ItemDivider = _extendedCodes && _model.GetTimerModeIdx(_code) == (int)DeviceStorage.SPinTimeRangeModes.Daily;
					if (_extendedCodes)
					{
						_timerView.ItemDivider = true;
						// Timer-mode index 0 hides the date row; any other index shows it.
						_dateView.Visibility = _model.GetTimerModeIdx(_code) == 0 ? ViewStates.Gone : ViewStates.Visible;
						_daysView.Visibility = ViewStates.Visible;
						_daysView.ItemDivider = false;
					}
					break;
				case (int)DeviceStorage.SPassCodeAccessModes.Timer_And_Counter:
					_timerView.Visibility = ViewStates.Visible;
					_timerModeView.Visibility = ViewStates.Visible;
					_counterView.Visibility = ViewStates.Visible;

					_accessModeView.ItemDivider = true;
					_timerView.ItemDivider = true;
					if (_extendedCodes)
					{
						_dateView.Visibility = _model.GetTimerModeIdx(_code) == 0 ? ViewStates.Gone : ViewStates.Visible;
						_dateView.ItemDivider = true;
						_daysView.Visibility = ViewStates.Visible;
						_daysView.ItemDivider = true;
					}
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// The name is checked before the pin, so at most one toast appears and an empty name is
		/// reported first.
		/// </summary>
		public bool Validate()
		{
			if (string.IsNullOrEmpty(_code.Name))
			{
				Toast.MakeText(Activity, "EnterValidUsername".Translate(), ToastLength.Short).Show();
				return false;
			}
			else if (string.IsNullOrEmpty(_code.Pin))
			{
				Toast.MakeText(Activity, "PleaseEnterCode".Translate(), ToastLength.Short).Show();
				return false;
			}

			return true;
		}
	}
}
