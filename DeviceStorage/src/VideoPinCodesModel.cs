/*
 * Keeps one device's video PIN codes in memory, turns them into display strings and writes user
 * edits back. The constructor loads the codes once from the manager into PinCodes, and every later
 * read and edit works on that list. Each setter changes a code and then calls UpdateCode, which
 * marks the code as changed and passes it to the manager. The timer strings use a layout that
 * depends on ExtendedCodes, TimerMode and sometimes a region, and the parse and format overloads
 * pick the same layout so the values round-trip. Access mode is stored as two flags, which the
 * nested helper turns into one of four mode strings and back.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using I18NPortable;
using Newtonsoft.Json;
using ServerConnector;

#endregion

namespace DeviceStorage
{
	public class VideoPinCodesModel
	{
		private VideoPinCodeManager _manager;
		/// <summary>
		/// Built at the end of the constructor with a reference back to this model, so its
		/// SetAccessMode goes through SetAccessFlags and UpdateCode.
		/// </summary>
		private readonly AccessModeStateHelper _stateHelper;

		public bool ExtendedCodes { get; }

		public List<VideoPinCode> PinCodes { get; private set; }

		/// <summary>
		/// A code counts as active only when Pin is neither null, empty nor "0". GetFirstEmpty uses
		/// the opposite test. A new list is built on every read.
		/// </summary>
		public List<VideoPinCode> ActiveCodes => (from x in PinCodes where !string.IsNullOrEmpty(x.Pin) && x.Pin != "0" select x).ToList();

		public static string[] DaysOptions => ParamsConstants.DaysOptions;
		public static string[] AccessModes => AccessModeStateHelper.AccessModes;
		public string[] TimerModes { get; }

		/// <summary>
		/// SelectedDays becomes a string of day-index digits, e.g.
		/// {true,false,true,false,false,false,false} gives "02". The code is saved even when the
		/// days did not change.
		/// </summary>
		public void SetDaysSelected(VideoPinCode code, bool[] selectedDays)
		{
			code.SelectedDays = "";
			for (int i = 0; i < selectedDays.Length; i++)
			{
				if (selectedDays[i]) code.SelectedDays += i.ToString();
			}
			UpdateCode(code);
		}
		/// <summary>
		/// Reads SelectedDays one character at a time and skips any character that is not a digit
		/// from 0 to 6. Each day name is cut to its first three characters, so "02" gives the
		/// shortened names of DaysOptions[0] and DaysOptions[2], joined by ", ". Null or no valid
		/// digits gives the translated "NotSet".
		/// </summary>
		public string GetDaysSelectedStr(VideoPinCode code)
		{
			string s = "";
			if (code.SelectedDays != null)
			{
				for (int i = 0; i < code.SelectedDays.Length; i++)
				{
					if (int.TryParse(code.SelectedDays[i].ToString(), out int day) && day < 7)
					{
						string dayStr = DaysOptions[day];
						if (dayStr.Length > 3) dayStr = dayStr.Substring(0, Math.Min(dayStr.Length, 3));
						s += dayStr + ", ";
					}
				}
			}
			return !string.IsNullOrEmpty(s) ? s.TrimEnd(',', ' ') : "NotSet".Translate();
		}

		/// <summary>
		/// Null SelectedDays marks all seven days as checked, but an empty string marks none. The
		/// test is a substring check on the digit, so "3" matches inside "135".
		/// </summary>
		public IDictionary<string, bool> GetDaysSelectedDict(VideoPinCode code)
		{
			IDictionary<string, bool> result = new Dictionary<string, bool>(7);
			for (int i = 0; i < 7; i++)
			{
				bool dayChecked = code.SelectedDays == null || code.SelectedDays.Contains(i.ToString());
				result.Add(DaysOptions[i], dayChecked);
			}
			return result;
		}

		/// <summary>
		/// Unlike GetDaysSelectedDict, null SelectedDays gives all seven days false here.
		/// </summary>
		public bool[] GetDaysSelected(VideoPinCode code)
		{
			var isSet = new[]{false, false, false, false, false, false, false};
			if (code.SelectedDays != null)
			{
				for (int i = 0; i < code.SelectedDays.Length; i++)
				{
					if (int.TryParse(code.SelectedDays[i].ToString(), out int day) && day < 7)
					{
						isSet[day] = true;
					}
				}
			}
			return isSet;
		}

        /// <summary>
        /// TimerModes is fixed here from ExtendedCodes. ToList copies the manager's sequence into
        /// the list the model edits.
        /// </summary>
        public VideoPinCodesModel(VideoPinCodeManager manager, int deviceId, bool extendedCodes)
		{
            _manager = manager;
            ExtendedCodes = extendedCodes;
            TimerModes = ExtendedCodes ? ParamsConstants.TimerModesExtended : ParamsConstants.TimerModes;

			PinCodes = manager.GetAll(deviceId).ToList();
			_stateHelper = new AccessModeStateHelper(this);
		}

		public VideoPinCode GetFirstEmpty()
		{
			return PinCodes.FirstOrDefault(x => string.IsNullOrEmpty(x.Pin) || x.Pin.Equals("0"));
		}

		public string GetCodeValueStr(VideoPinCode code)
		{
			return !string.IsNullOrEmpty(code.Pin) ? code.Pin : "NotSet".Translate();
		}

		public string GetCodeUserStr(VideoPinCode code)
		{
			return !string.IsNullOrEmpty(code.Name) ? code.Name : "NotSet".Translate();
		}

		/// <summary>
		/// If the two parsed values are equal the result is "NotSet". This includes both falling
		/// back to MinValue, or both being "00:00:00" after ResetCode. In non-extended date mode
		/// (TimerMode 0) the day/month order follows whether the current culture is en-US. Every
		/// other case shows hours and minutes.
		/// </summary>
		public string GetAccessTimeStr(VideoPinCode code)
		{
			var timerStartTime = GetTimerStart(code);
			var timerEndTime = GetTimerEnd(code);

			if (timerStartTime == timerEndTime)
			{
				return "NotSet".Translate();
			}
			if (!ExtendedCodes && code.TimerMode == 0)
			{
				if (CultureInfo.CurrentCulture.Name == "en-US")
				{
					return timerStartTime.ToString("MM/dd") + " to " + timerEndTime.ToString("MM/dd");
				}
				return timerStartTime.ToString("dd.MM") + " to " + timerEndTime.ToString("dd.MM");
			}
			return timerStartTime.ToString("HH:mm") + " to " + timerEndTime.ToString("HH:mm");
		}

		/// <summary>
		/// Same as the overload above, except that region 0, not the current culture, picks
		/// month-first order.
		/// </summary>
		public string GetAccessTimeStr(VideoPinCode code, int region)
		{
			var timerStartTime = GetTimerStart(code, region);
			var timerEndTime = GetTimerEnd(code, region);

			if (timerStartTime == timerEndTime)
			{
				return "NotSet".Translate();
			}
			if (!ExtendedCodes && code.TimerMode == 0)
			{
				if (region == 0)
				{
					return timerStartTime.ToString("MM/dd") + " to " + timerEndTime.ToString("MM/dd");
				}
				return timerStartTime.ToString("dd.MM") + " to " + timerEndTime.ToString("dd.MM");
			}
			return timerStartTime.ToString("HH:mm") + " to " + timerEndTime.ToString("HH:mm");
		}

		/// <summary>
		/// Both dates fall back to MinValue, so a code with neither date parseable shows "NotSet".
		/// </summary>
		public string GetAccessDateStr(VideoPinCode code)
		{
			const string format = "dd.MM";
			var dateStart = GetDateStart(code, DateTime.MinValue);
			var dateEnd = GetDateEnd(code, DateTime.MinValue);
			if (dateStart == dateEnd)
			{
				return "NotSet".Translate();
			}
			return dateStart.ToString(format) + " to " + dateEnd.ToString(format);
		}

        public bool GetWeekendRule(VideoPinCode code)
        {
            return code.RulesWeekend;
        }

        public void SetWeekendRule(VideoPinCode code, bool value)
        {
            SetWeekend(code, value);
        }

        public bool GetLatchEnabled(VideoPinCode code)
        {
            return code.Latch;
        }

        public void SetLatchEnabled(VideoPinCode code, bool value)
        {
            code.Latch = value;
            UpdateCode(code);
        }

        public bool GetAntipassEnabled(VideoPinCode code)
        {
            return code.Antipass;
        }

        public void SetAntipassEnabled(VideoPinCode code, bool value)
        {
            code.Antipass = value;
            UpdateCode(code);
        }

		/// <summary>
		/// Parses with the current culture. Null or malformed text throws, and the caller's default
		/// is returned instead. SetDateStart writes yyyy-MM-dd.
		/// </summary>
		public DateTime GetDateStart(VideoPinCode code, DateTime defaultEmptyVal)
		{
			try
			{
				return DateTime.Parse(code.DateStart);
			}
			catch (Exception)
			{
				return defaultEmptyVal;
			}
		}

		public DateTime GetDateEnd(VideoPinCode code, DateTime defaultEmptyVal)
		{
			try
			{
				return DateTime.Parse(code.DateEnd);
			}
			catch (Exception)
			{
				return defaultEmptyVal;
			}
		}

		/// <summary>
		/// Tries "dd.MM" first, e.g. "25.12" gives 25 December of the current year. Otherwise it
		/// falls back to a general parse, so "08:30" gives today at 08:30. If both fail, it returns
		/// MinValue.
		/// </summary>
		public DateTime GetTimerStart(VideoPinCode code)
		{
			DateTime result = new DateTime(0);
			try
			{
				if (!DateTime.TryParseExact(code.TimerStart, "dd.MM", new CultureInfo("fr-FR"), DateTimeStyles.None, out result))
				{
					result = DateTime.Parse(code.TimerStart);
				}
			}
			catch (Exception)
			{
				result = DateTime.MinValue;
			}
			return result;
		}

		/// <summary>
		/// The layout is chosen the way SetTimerStart with a region writes it. The TryParseExact
		/// result is ignored: on failure result is year 1, 1 January, 00:00. The year is then
		/// replaced by the current one, e.g. "12/25" with region 0 gives 25 December of this year
		/// at 00:00.
		/// </summary>
		public DateTime GetTimerStart(VideoPinCode code, int region)
		{
			DateTime result = new DateTime(0);
			if (ExtendedCodes || code.TimerMode == 1)
			{
				DateTime.TryParseExact(code.TimerStart, "HH:mm", new CultureInfo("fr-FR"), DateTimeStyles.None, out result);
			}
			else if (region == 0)
			{
				DateTime.TryParseExact(code.TimerStart, "MM/dd", new CultureInfo("en-US"), DateTimeStyles.None, out result);
			}
			else
			{
				DateTime.TryParseExact(code.TimerStart, "dd.MM", new CultureInfo("fr-FR"), DateTimeStyles.None, out result);
			}
			return new DateTime(DateTime.Now.Year, result.Month, result.Day, result.Hour, result.Minute, result.Second);
		}

		public DateTime GetTimerEnd(VideoPinCode code)
		{
			DateTime result = new DateTime(0);
			try
			{
				if (!DateTime.TryParseExact(code.TimerEnd, "dd.MM", new CultureInfo("fr-FR"), DateTimeStyles.None, out result))
				{
					result = DateTime.Parse(code.TimerEnd);
				}
			}
			catch (Exception)
			{
				result = DateTime.MinValue;
			}
			return result;
		}

		/// <summary>
		/// Mirror of the region overload of GetTimerStart, applied to TimerEnd.
		/// </summary>
		public DateTime GetTimerEnd(VideoPinCode code, int region)
		{
			DateTime result = new DateTime(0);
			if (ExtendedCodes || code.TimerMode == 1)
			{
				DateTime.TryParseExact(code.TimerEnd, "HH:mm", new CultureInfo("fr-FR"), DateTimeStyles.None, out result);
			}
			else if (region == 0)
			{
				DateTime.TryParseExact(code.TimerEnd, "MM/dd", new CultureInfo("en-US"), DateTimeStyles.None, out result);
			}
			else
			{
				DateTime.TryParseExact(code.TimerEnd, "dd.MM", new CultureInfo("fr-FR"), DateTimeStyles.None, out result);
			}
			return new DateTime(DateTime.Now.Year, result.Month, result.Day, result.Hour, result.Minute, result.Second);
		}

		public bool IsNameSet(VideoPinCode code)
		{
			return !string.IsNullOrEmpty(code.Name);
		}

		/// <summary>
		/// Enabled follows whether the new Pin is non-empty, so "0" leaves the code enabled even
		/// though ActiveCodes leaves it out. Nothing is saved when the value is unchanged.
		/// </summary>
		public void SetCodeValue(VideoPinCode code, string value)
		{
			if (code.Pin != value)
			{
				code.Pin = value;
				code.Enabled = !string.IsNullOrEmpty(value);
				UpdateCode(code);
			}
		}
		public void SetCounterValue(VideoPinCode code, int value)
		{
			if (code.Counter != value)
			{
				code.Counter = value;
				UpdateCode(code);
			}
		}
		public void SetNameValue(VideoPinCode code, string value)
		{
			if (code.Name != value)
			{
				code.Name = value;
				UpdateCode(code);
			}
		}
		public void SetNotifValue(VideoPinCode code, bool value)
		{
			if (code.Notify != value)
			{
				code.Notify = value;
				UpdateCode(code);
			}
		}

		/// <summary>
		/// Time layout for extended codes or TimerMode 1, otherwise day.month. This matches the
		/// first format GetTimerStart tries. The code is saved only when the stored string differs.
		/// </summary>
		public void SetTimerStart(VideoPinCode code, DateTime value)
		{
			string timeStr = null;
			if (ExtendedCodes || code.TimerMode == 1)
			{
				timeStr = value.ToString("HH:mm");
			}
			else
			{
				timeStr = value.ToString("dd.MM");
			}
			if (code.TimerStart != timeStr)
			{
				code.TimerStart = timeStr;
				UpdateCode(code);
			}
		}

		/// <summary>
		/// Region 0 formats with en-US so the "/" separator comes out as a slash, e.g. 25 December
		/// gives "12/25". Other regions write "25.12".
		/// </summary>
		public void SetTimerStart(VideoPinCode code, DateTime value, int region)
		{
			string timeStr = null;
			if (ExtendedCodes || code.TimerMode == 1)
			{
				timeStr = value.ToString("HH:mm");
			}
			else if (region == 0)
			{
				timeStr = value.ToString("MM/dd", new CultureInfo("en-US"));
			}
			else
			{
				timeStr = value.ToString("dd.MM");
			}
			if (code.TimerStart != timeStr)
			{
				code.TimerStart = timeStr;
				UpdateCode(code);
			}
		}

		public void SetTimerEnd(VideoPinCode code, DateTime value)
		{
			string timeStr = null;
			if (ExtendedCodes || code.TimerMode == 1)
			{
				timeStr = value.ToString("HH:mm");
			}
			else
			{
				timeStr = value.ToString("dd.MM");
			}
			if (code.TimerEnd != timeStr)
			{
				code.TimerEnd = timeStr;
				UpdateCode(code);
			}
		}

		public void SetTimerEnd(VideoPinCode code, DateTime value, int region)
		{
			string timeStr = null;
			if (ExtendedCodes || code.TimerMode == 1)
			{
				timeStr = value.ToString("HH:mm");
			}
			else if (region == 0)
			{
				timeStr = value.ToString("MM/dd", new CultureInfo("en-US"));
			}
			else
			{
				timeStr = value.ToString("dd.MM");
			}
			if (code.TimerEnd != timeStr)
			{
				code.TimerEnd = timeStr;
				UpdateCode(code);
			}
		}

		public void SetDateStart(VideoPinCode code, DateTime value)
		{
			string dateStr = value.ToString("yyyy-MM-dd");
			if (code.DateStart != dateStr)
			{
				code.DateStart = dateStr;
				UpdateCode(code);
			}
		}

		public void SetDateEnd(VideoPinCode code, DateTime value)
		{
			string dateStr = value.ToString("yyyy-MM-dd");
			if (code.DateEnd != dateStr)
			{
				code.DateEnd = dateStr;
				UpdateCode(code);
			}
		}

		public void SetWeekend(VideoPinCode code, bool value)
		{
			if (code.RulesWeekend != value)
			{
				code.RulesWeekend = value;
				UpdateCode(code);
			}
		}

		/// <summary>
		/// For non-extended codes the stored layout depends on the mode, so the timer and date
		/// strings are cleared so that no value in the old layout stays behind. Extended codes keep
		/// them because they always use HH:mm.
		/// </summary>
		public void SetTimerMode(VideoPinCode code, int idx)
		{
			if (code.TimerMode != idx)
			{
				code.TimerMode = idx;
				if (!ExtendedCodes)
				{
					code.TimerStart = "";
					code.TimerEnd = "";
					code.DateStart = "";
					code.DateEnd = "";
				}
				UpdateCode(code);
			}
		}

		/// <summary>
		/// The position must match a code in PinCodes. Find returns null otherwise, and the setter
		/// then reads a member of null.
		/// </summary>
		public void SetCodeValuePos(int position, string value)
		{
			var toUpdate = GetByPosition(position);
			SetCodeValue(toUpdate, value);
		}
		public void SetCodeNamePos(int position, string value)
		{
			var toUpdate = GetByPosition(position);
			SetNameValue(toUpdate, value);
		}
		public void SetCodeCounterPos(int position, int value)
		{
			var toUpdate = GetByPosition(position);
			SetCounterValue(toUpdate, value);
		}

		public void SetAccessMode(VideoPinCode code, int idx)
		{
			_stateHelper.SetAccessMode(code, idx);
		}

		/// <summary>
		/// An unknown position gives null here and for the name, and 0 for the counter.
		/// </summary>
		public string GetCodeValuePos(int position)
		{
			return (from x in PinCodes where x.Position.Equals(position) select x.Pin).FirstOrDefault();
		}

		public string GetCodeNamePos(int position)
		{
			return (from x in PinCodes where x.Position.Equals(position) select x.Name).FirstOrDefault();
		}

		public int GetCodeCounterPos(int position)
		{
			return (from x in PinCodes where x.Position.Equals(position) select x.Counter).FirstOrDefault();
		}

		public string GetAccessModeStr(VideoPinCode code)
		{
			return _stateHelper.GetAccessState(code);
		}

		/// <summary>
		/// Both AccessModes properties return ParamsConstants.AccessModes, so the state string is
		/// found at its own index. A string that is not there gives -1.
		/// </summary>
		public int GetAccessModeIdx(VideoPinCode code)
		{
			var curState = _stateHelper.GetAccessState(code);
			return AccessModes.ToList().IndexOf(curState);
		}

        /// <summary>
        /// TimerMode is used directly as an index into TimerModes, so it must lie within the array
        /// chosen by ExtendedCodes.
        /// </summary>
        public string GetTimerModeStr(VideoPinCode code)
        {
            return TimerModes[code.TimerMode];
        }

        public int GetTimerModeIdx(VideoPinCode code)
        {
            return code.TimerMode;
        }

        /// <summary>
        /// Both flags are written together, so a mode change saves the code only once.
        /// </summary>
        public void SetAccessFlags(VideoPinCode code, bool counterLimit, bool timerLimit)
		{
			if (code.CounterLimit != counterLimit || code.TimerLimit != timerLimit)
			{
				code.CounterLimit = counterLimit;
				code.TimerLimit = timerLimit;
				UpdateCode(code);
			}
		}

		/// <summary>
		/// Clears one code for reuse: counter 100, no limits, and time mode 0 with equal start and
		/// end, which display as "NotSet". Enabled, the dates, the days and the other switches are
		/// left as they are.
		/// </summary>
		public void ResetCode(VideoPinCode code)
		{
			code.Pin = "";
			code.Name = "";
			code.Counter = 100;
			code.CounterLimit = false;
			code.TimerLimit = false;
			code.TimerMode = 0;
			code.TimerStart = "00:00:00";
			code.TimerEnd = "00:00:00";
			UpdateCode(code);
		}

		private VideoPinCode GetByPosition(int position)
		{
			return PinCodes.Find(x => x.Position.Equals(position));
		}

		public VideoPinCode GetById(int id)
		{
			return PinCodes.Find(x => x.Id.Equals(id));
		}

		/// <summary>
		/// Every edit path ends here. Changed is set before the manager's Update runs.
		/// </summary>
		private void UpdateCode(VideoPinCode code)
		{
			code.Changed = true;
			_manager.Update(code);
		}

		/// <summary>
		/// Clears every code: counter 0, empty Pin and a null Name, so IsNameSet becomes false.
		/// Each code is saved on its own, even if it was already clear.
		/// </summary>
		public void ResetToDefault()
		{
			foreach (var code in PinCodes)
			{
				code.Counter = 0;
				code.Pin = "";
				code.Name = null;

				UpdateCode(code);
			}
		}

		#region Helpers

		/// <summary>
		/// Index 0 is no limit, 1 counter limit, 2 timer limit and 3 both. Both flags map to 3,
		/// checked before either single flag.
		/// </summary>
		private class AccessModeStateHelper
		{
			private readonly VideoPinCodesModel _model;

			public static string[] AccessModes => ParamsConstants.AccessModes;

			public AccessModeStateHelper(VideoPinCodesModel model)
			{
				_model = model;
			}

			public string GetAccessState(VideoPinCode code)
			{
				if (code.CounterLimit && code.TimerLimit)
				{
					return AccessModes[3];
				}
				if (code.CounterLimit)
				{
					return AccessModes[1];
				}
				if (code.TimerLimit)
				{
					return AccessModes[2];
				}
				return AccessModes[0];
			}

			/// <summary>
			/// An index outside 0 to 3 changes nothing and saves nothing.
			/// </summary>
			public void SetAccessMode(VideoPinCode code, int idx)
			{
				switch (idx)
				{
					case 3:
						_model.SetAccessFlags(code, true, true);
						break;
					case 2:
						_model.SetAccessFlags(code, false, true);
						break;
					case 1:
						_model.SetAccessFlags(code, true, false);
						break;
					case 0:
						_model.SetAccessFlags(code, false, false);
						break;
				}
			}
		}

		#endregion
	}
}
