/*
 * Edits a device's temporary pin codes: it loads them through the manager, formats pin, name,
 * access window, days and access mode for display, and writes edits back. Most setters compare
 * first and, only on a change, mark the code changed and pass it to the manager through
 * UpdateCode. Timer start and end are strings whose shape depends on TimerMode, ExtendedCodes or a
 * region argument: "HH:mm" for times, "dd.MM" or US "MM/dd" for dates. Each parser overload reads
 * what the setter overload with the same arguments writes. A nested helper maps the two limit
 * flags to one access mode index and back.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using I18NPortable;

namespace DeviceStorage
{
    public class SPincodesViewModel
    {
        private readonly AccessModeStateHelper _stateHelper;

        private TempPinCodeManager _manager;
        
        public static string[] DaysOptions { get { return ParamsConstants.DaysOptions; } }
        public static string[] AccessModes { get { return AccessModeStateHelper.AccessModes; } }
        /// <summary>
        /// Chosen once in the constructor from ExtendedCodes; GetTimerModeStr indexes it by
        /// TimerMode.
        /// </summary>
        public string[] TimerModes { get; }
        public bool ExtendedCodes { get; }
        public List<TemporaryPinCode> PinCodes { get; private set; }
        /// <summary>
        /// Rebuilt on every read; a code with Pin 0 or below counts as an unused slot.
        /// </summary>
        public List<TemporaryPinCode> ActiveCodes { get { return this.PinCodes.Where(x => x.Pin > 0).ToList(); } }

        public SPincodesViewModel(TempPinCodeManager manager, int deviceId, bool extendedCodes)
        {
            this._manager = manager;
            this.ExtendedCodes = extendedCodes;

            TimerModes = this.ExtendedCodes ? ParamsConstants.TimerModesExtended : ParamsConstants.TimerModes;

            this.PinCodes = manager.GetAll(deviceId).ToList();

            // The helper is given this model because SetAccessMode calls back into SetAccessFlags
            // here.
            this._stateHelper = new AccessModeStateHelper(this);
        }

        public TemporaryPinCode GetFirstEmpty()
        {
            // Pin 0 marks a free slot; with none left, the default value is returned.
            return this.PinCodes.FirstOrDefault(x => x.Pin == 0);
        }

        public string GetCodeValueStr(TemporaryPinCode code)
        {
            if (code.Pin > 0)
            {
                return code.Pin.ToString();
            }
            return "NotSet".Translate();
        }

        public string GetCodeUserStr(TemporaryPinCode code)
        {
            if (string.IsNullOrEmpty(code.Name))
            {
                return "NotSet".Translate();
            }
            return code.Name;
        }

        /// <summary>
        /// Both ends come from the non-region parsers, which fall back to DateTime.MinValue, so two
        /// unparsable strings show NotSet, as do equal ones. After ResetCode both strings are
        /// "00:00:00": the dd.MM attempt fails, DateTime.Parse gives today at midnight for each,
        /// and the result is NotSet.
        /// </summary>
        public string GetAccessTimeStr(TemporaryPinCode code)
        {
            DateTime start = this.GetTimerStart(code);
            DateTime end = this.GetTimerEnd(code);
            if (start == end)
            {
                return "NotSet".Translate();
            }
            // Regular codes.
            if (!this.ExtendedCodes && code.TimerMode == 0)
            {
                // Only the current culture picks the day and month order here; the region overload
                // takes it from the caller instead.
                if (System.Globalization.CultureInfo.CurrentCulture.Name == "en-US")
                {
                    return start.ToString("MM/dd") + " to " + end.ToString("MM/dd");
                }
                return start.ToString("dd.MM") + " to " + end.ToString("dd.MM");
            }
            // Extended codes and any TimerMode other than 0 are shown as times of day.
            return start.ToString("HH:mm") + " to " + end.ToString("HH:mm");
        }

        /// <summary>
        /// Reads the formats written by the region overloads of SetTimerStart and SetTimerEnd.
        /// TimerMode 0 is shown as a date range, and ExtendedCodes is not consulted.
        /// </summary>
        public string GetAccessTimeStr(TemporaryPinCode code, int region)
        {
            DateTime start = this.GetTimerStart(code, region);
            DateTime end = this.GetTimerEnd(code, region);
            if (start == end)
            {
                return "NotSet".Translate();
            }
            if (code.TimerMode == 0) // date
            {
                if (region == 0) // US
                {
                    return start.ToString("MM/dd") + " to " + end.ToString("MM/dd");
                }
                else
                {
                    return start.ToString("dd.MM") + " to " + end.ToString("dd.MM");
                }
            }
            return start.ToString("HH:mm") + " to " + end.ToString("HH:mm");
        }

        public bool GetWeekendRule(TemporaryPinCode code)
        {
            return code.RulesWeekend;
        }

        /// <summary>
        /// Reads DateStart and DateEnd, which SetDateStart and SetDateEnd store as yyyy-MM-dd, and
        /// shows them day first whatever the culture. Missing or unparsable values both become
        /// MinValue and so show NotSet.
        /// </summary>
        public string GetAccessDateStr(TemporaryPinCode code)
        {
            string format = "dd.MM";

            DateTime start = this.GetDateStart(code, DateTime.MinValue);
            DateTime end = this.GetDateEnd(code, DateTime.MinValue);
            if (start == end)
            {
                return "NotSet".Translate();
            }
            return start.ToString(format) + " to " + end.ToString(format);
        }

        /// <summary>
        /// Any parse failure, including a null string, returns the caller's default instead of
        /// throwing; DateTime.Parse uses the current culture.
        /// </summary>
        public DateTime GetDateStart(TemporaryPinCode code, DateTime defaultEmptyVal)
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

        public DateTime GetDateEnd(TemporaryPinCode code, DateTime defaultEmtyVal)
        {
            try
            {
                return DateTime.Parse(code.DateEnd);
            }
            catch (Exception)
            {
                return defaultEmtyVal;
            }
        }

        public void SetWeekendRule(TemporaryPinCode code, bool value)
        {
            this.SetWeekend(code, value);
        }

        /// <summary>
        /// Handles both shapes the non-region setters write. dd.MM dates are read with fr-FR, and
        /// anything else, such as "22:00", goes to DateTime.Parse in the current culture, which
        /// gives that time on today's date.
        /// </summary>
        public DateTime GetTimerStart(TemporaryPinCode code)
        {
            DateTime timerStart = new DateTime(0);
            try
            {
                // Try fr-FR format.
                if (!DateTime.TryParseExact(code.TimerStart, "dd.MM", new System.Globalization.CultureInfo("fr-FR"),
                    System.Globalization.DateTimeStyles.None, out timerStart))
                {
                    // For region independent values like 22:00
                    timerStart = DateTime.Parse(code.TimerStart);
                }
            }
            catch (Exception e)
            {
                // Null or unparsable strings end here; GetAccessTimeStr compares start and end to
                // detect an unset timer.
                timerStart = DateTime.MinValue;
            }

            return timerStart;
        }

        public DateTime GetTimerStart(TemporaryPinCode code, int region)
        {
            DateTime timerStart = new DateTime(0);

            // TimerMode 1 strings hold a time of day; any other mode holds a month and day whose
            // order depends on region, with 0 meaning US.
            if (code.TimerMode == 1) // one time
            {
                DateTime.TryParseExact(code.TimerStart, "HH:mm", new System.Globalization.CultureInfo("fr-FR"),
                    System.Globalization.DateTimeStyles.None, out timerStart);
            }
            else
            {
                if (region == 0) // US
                {
                    DateTime.TryParseExact(code.TimerStart, "MM/dd", new System.Globalization.CultureInfo("en-US"),
                        System.Globalization.DateTimeStyles.None, out timerStart);
                }
                else
                {
                    DateTime.TryParseExact(code.TimerStart, "dd.MM", new System.Globalization.CultureInfo("fr-FR"),
                        System.Globalization.DateTimeStyles.None, out timerStart);
                }
            }

            // A failed TryParseExact leaves DateTime.MinValue in the out value, so the result is
            // midnight on January 1 of the current year, and a start and end that both fail
            // compare equal and show NotSet. For HH:mm input the month and day are today's. The
            // year is always replaced with the current one.
            return new DateTime(DateTime.Now.Year, timerStart.Month, timerStart.Day, timerStart.Hour, timerStart.Minute, timerStart.Second);
        }

        /// <summary>
        /// Same logic as GetTimerStart(code), applied to TimerEnd with the same MinValue fallback.
        /// </summary>
        public DateTime GetTimerEnd(TemporaryPinCode code)
        {
            DateTime timerEnd = new DateTime(0);
            try
            {
                // Try fr-FR format.
                if (!DateTime.TryParseExact(code.TimerEnd, "dd.MM", new System.Globalization.CultureInfo("fr-FR"),
                    System.Globalization.DateTimeStyles.None, out timerEnd))
                {
                    // For region independent values like 22:00
                    timerEnd = DateTime.Parse(code.TimerEnd);
                }
            }
            catch (Exception e)
            {
                timerEnd = DateTime.MinValue;
            }

            return timerEnd;
        }

        /// <summary>
        /// Same logic as GetTimerStart(code, region), applied to TimerEnd.
        /// </summary>
        public DateTime GetTimerEnd(TemporaryPinCode code, int region)
        {
            DateTime timerEnd = new DateTime(0);

            if (code.TimerMode == 1) // one time
            {
                DateTime.TryParseExact(code.TimerEnd, "HH:mm", new System.Globalization.CultureInfo("fr-FR"),
                    System.Globalization.DateTimeStyles.None, out timerEnd);
            }
            else
            {
                if (region == 0) // US
                {
                    DateTime.TryParseExact(code.TimerEnd, "MM/dd", new System.Globalization.CultureInfo("en-US"),
                        System.Globalization.DateTimeStyles.None, out timerEnd);
                }
                else
                {
                    DateTime.TryParseExact(code.TimerEnd, "dd.MM", new System.Globalization.CultureInfo("fr-FR"),
                        System.Globalization.DateTimeStyles.None, out timerEnd);
                }
            }

            return new DateTime(DateTime.Now.Year, timerEnd.Month, timerEnd.Day, timerEnd.Hour, timerEnd.Minute, timerEnd.Second);
        }

        public bool IsNameSet(TemporaryPinCode code)
        {
            return (!string.IsNullOrEmpty(code.Name));
        }

        public void SetCodeValue(TemporaryPinCode code, long value)
        {
            if (code.Pin != value)
            {
                code.Pin = value;
                // Enabled follows the pin, so zero or a negative value disables the code.
                code.Enabled = value > 0;
                this.UpdateCode(code);
            }
        }

        public void SetCounterValue(TemporaryPinCode code, int value)
        {
            if (code.Counter != value)
            {
                code.Counter = value;
                this.UpdateCode(code);
            }
        }

        public void SetNameValue(TemporaryPinCode code, string value)
        {
            if (code.Name != value)
            {
                code.Name = value;
                this.UpdateCode(code);
            }
        }

        public void SetNotifValue(TemporaryPinCode code, bool value)
        {
            if (code.Notify != value)
            {
                code.Notify = value;
                this.UpdateCode(code);
            }
        }

        public void SetMasterCode(TemporaryPinCode code, bool value)
        {
            if (code.MasterCode != value)
            {
                code.MasterCode = value;
                this.UpdateCode(code);
            }
        }

        /// <summary>
        /// Writes a time when ExtendedCodes is set or TimerMode is 1, and otherwise a dd.MM date,
        /// both of which GetTimerStart(code) can read back. Because the formatted strings are
        /// compared, a new value in the same minute, or on the same day for dates, causes no
        /// update.
        /// </summary>
        public void SetTimerStart(TemporaryPinCode code, DateTime value)
        {
            string timerValue = null;
            if(this.ExtendedCodes || (code.TimerMode == 1))
            {
                timerValue = value.ToString("HH:mm");
            }
            else
            {
                timerValue = value.ToString("dd.MM");
            }
            if (code.TimerStart != timerValue)
            {
                code.TimerStart = timerValue;
                this.UpdateCode(code);
            }
        }

        public void SetTimerStart(TemporaryPinCode code, DateTime value, int region)
        {
            string timerValue = null;

            // one time
            if (code.TimerMode == 1)
            {
                timerValue = value.ToString("HH:mm");
            }
            else if (region == 0) // US
            {
                // en-US keeps the slash literal. In a custom format "/" becomes the culture's date
                // separator, and a culture using "." would write a string that the en-US MM/dd
                // reader rejects.
                timerValue = value.ToString("MM/dd", new System.Globalization.CultureInfo("en-US"));
            }
            else
            {
                timerValue = value.ToString("dd.MM");
            }

            if (code.TimerStart != timerValue)
            {
                code.TimerStart = timerValue;
                this.UpdateCode(code);
            }
        }

        /// <summary>
        /// Same logic as SetTimerStart(code, value), applied to TimerEnd.
        /// </summary>
        public void SetTimerEnd(TemporaryPinCode code, DateTime value)
        {
            string timerValue = null;
            if (this.ExtendedCodes || (code.TimerMode == 1))
            {
                timerValue = value.ToString("HH:mm");
            }
            else
            {
                timerValue = value.ToString("dd.MM");
            }
            if (code.TimerEnd != timerValue)
            {
                code.TimerEnd = timerValue;
                this.UpdateCode(code);
            }
        }

        /// <summary>
        /// Same logic as the region overload of SetTimerStart; the region passed here must match
        /// the one later given to GetTimerEnd and GetAccessTimeStr.
        /// </summary>
        public void SetTimerEnd(TemporaryPinCode code, DateTime value, int region)
        {
            string timerValue = null;

            if (code.TimerMode == 1) // one time
            {
                timerValue = value.ToString("HH:mm");
            }
            else if (region == 0) // US
            {
                timerValue = value.ToString("MM/dd", new System.Globalization.CultureInfo("en-US"));
            }
            else
            {
                timerValue = value.ToString("dd.MM");
            }

            if (code.TimerEnd != timerValue)
            {
                code.TimerEnd = timerValue;
                this.UpdateCode(code);
            }
        }

        public void SetDateStart(TemporaryPinCode code, DateTime value)
        {
            // GetDateStart reads this shape back with DateTime.Parse, and GetAccessDateStr shows
            // it as dd.MM.
            string dateValue = value.ToString("yyyy-MM-dd");

            if (code.DateStart != dateValue)
            {
                code.DateStart = dateValue;
                this.UpdateCode(code);
            }
           
        }

        public void SetDateEnd(TemporaryPinCode code, DateTime value)
        {
            string dateValue = value.ToString("yyyy-MM-dd");

            if (code.DateEnd != dateValue)
            {
                code.DateEnd = dateValue;
                this.UpdateCode(code);
            }
        }

        public void SetWeekend(TemporaryPinCode code, bool value)
        {
            if (code.RulesWeekend != value)
            {
                code.RulesWeekend = value;
                this.UpdateCode(code);
            }
        }

        /// <summary>
        /// Only regular codes are cleared; extended codes keep their strings across a mode change.
        /// Once cleared, the empty strings fail to parse, and the time and date displays report
        /// NotSet until new values are set.
        /// </summary>
        public void SetTimerMode(TemporaryPinCode code, int idx)
        {
            if (code.TimerMode != idx)
            {
                code.TimerMode = idx;
                if (!this.ExtendedCodes)
                {
                    // Clear time start and end for regular codes so that the data doesn't mix.
                    code.TimerStart = "";
                    code.TimerEnd = "";
                    code.DateStart = "";
                    code.DateEnd = "";
                }

                this.UpdateCode(code);
            }
        }

        /// <summary>
        /// position must belong to a code in PinCodes, because the found code is passed straight to
        /// SetCodeValue.
        /// </summary>
        public void SetCodeValuePos(int position, long value)
        {
            TemporaryPinCode code = this.GetByPosition(position);
            this.SetCodeValue(code, value);
        }

        public void SetCodeNamePos(int position, string value)
        {
            TemporaryPinCode code = this.GetByPosition(position);
            this.SetNameValue(code, value);
        }

        public void SetCodeCounterPos(int position, int value)
        {
            TemporaryPinCode code = this.GetByPosition(position);
            this.SetCounterValue(code, value);
        }

        // For access-mode picker. (drop-down box)
        public void SetAccessMode(TemporaryPinCode code, int idx)
        {
            _stateHelper.SetAccessMode(code, idx);
        }

        // For spin-buttons.
        public long GetCodeValuePos(int position)
        {
            // An unknown position gives 0 here, null from GetCodeNamePos and 0 from
            // GetCodeCounterPos.
            return this.PinCodes.Where(x => x.Position.Equals(position)).Select(y => y.Pin).FirstOrDefault();
        }

        public string GetCodeNamePos(int position)
        {
            return this.PinCodes.Where(x => x.Position.Equals(position)).Select(y => y.Name).FirstOrDefault();
        }

        public int GetCodeCounterPos(int position)
        {
            return this.PinCodes.Where(x => x.Position.Equals(position)).Select(y => y.Counter).FirstOrDefault();
        }

        public string GetAccessModeStr (TemporaryPinCode code)
        {
            return _stateHelper.GetAccessState(code);
        }

        // For access-mode picker. (drop-down box)
        public int GetAccessModeIdx(TemporaryPinCode code)
        {
            string mode = _stateHelper.GetAccessState(code);
            // Turns the helper's label back into its index, the same 0 to 3 numbering that
            // SetAccessMode's switch accepts.
            return AccessModeStateHelper.AccessModes.ToList().IndexOf(mode);
        }

        public string GetTimerModeStr (TemporaryPinCode code)
        {
            // TimerMode must be a valid index into whichever list ExtendedCodes selected.
            return TimerModes[code.TimerMode];
        }

        // For access-mode picker. (drop-down box)
        public int GetTimerModeIdx(TemporaryPinCode code)
        {
            return code.TimerMode;
        }

        public bool GetLatchEnabled(TemporaryPinCode code)
        {
            return code.Latch;
        }

        /// <summary>
        /// Unlike the comparing setters, this one always sends an update, and so does
        /// SetAntipassEnabled.
        /// </summary>
        public void SetLatchEnabled(TemporaryPinCode code, bool value)
        {
            code.Latch = value;
            this.UpdateCode(code);
        }

        public bool GetAntipassEnabled(TemporaryPinCode code)
        {
            return code.Antipass;
        }

        /// <summary>
        /// Stores the indexes of true entries as a string of digits, so {true, false, true} gives
        /// "02" and an all-false array gives an empty string. The readers take one character per
        /// day and keep only digits 0 to 6.
        /// </summary>
        public void SetDaysSelected(TemporaryPinCode code, bool[] selectedDays)
        {
            code.SelectedDays = "";
            for (int index = 0; index < selectedDays.Length; ++index)
            {
                if (selectedDays[index])
                {
                    code.SelectedDays += index;
                }
            }

            this.UpdateCode(code);
        }

        /// <summary>
        /// Each digit below 7 selects a DaysOptions label, cut to at most three characters, and the
        /// labels are joined with ", ". For example, "15" gives the short labels of days 1 and 5.
        /// Other characters are skipped, and a null, empty or all-invalid string gives NotSet.
        /// </summary>
        public string GetDaysSelectedStr(TemporaryPinCode code)
        {
            string selected = "";
            if (code.SelectedDays != null)
            {
                for (int index = 0; index < code.SelectedDays.Length; ++index)
                {
                    if (int.TryParse(code.SelectedDays[index].ToString(), out int dayIndex)) // also filters out empty and erroneous values
                    {
                        if (dayIndex < 7)
                        {
                            string day = ParamsConstants.DaysOptions[dayIndex];
                            // Mon, Tue...
                            if (day.Length > 3)
                            {
                                day = day.Substring(0, Math.Min(day.Length, 3));
                            }
                            selected += day + ", ";
                        }
                    }
                }
            }

            if (!string.IsNullOrEmpty(selected))
            {
                // Drops the separator left after the last label.
                return selected.TrimEnd(',', ' ');
            }
            return "NotSet".Translate();
        }

        public IDictionary<string, bool> GetDaysSelectedDict(TemporaryPinCode code)
        {
            IDictionary<string, bool> dict = new Dictionary<string, bool>(7);

            for (int i = 0; i < 7; ++i)
            {
                // A null SelectedDays marks every day as checked here, whereas GetDaysSelected
                // returns all false for null. Contains finds a digit anywhere in the string.
                bool dayChecked = code.SelectedDays == null || code.SelectedDays.Contains(i.ToString());
                dict.Add(ParamsConstants.DaysOptions[i], dayChecked);
            }

            return dict;
        }

        public bool[] GetDaysSelected(TemporaryPinCode code)
        {
            // Always seven entries indexed like DaysOptions, whatever the stored string holds.
            bool[] selected = new bool[7];
            if (code.SelectedDays != null)
            {
                for (int i = 0; i < code.SelectedDays.Length; ++i)
                {
                    if (int.TryParse(code.SelectedDays[i].ToString(), out int dayIndex))
                    {
                        if (dayIndex < 7)
                        {
                            selected[dayIndex] = true;
                        }
                    }
                }
            }

            return selected;
        }

        public void SetAntipassEnabled(TemporaryPinCode code, bool value)
        {
            code.Antipass = value;
            this.UpdateCode(code);
        }

        /// <summary>
        /// Both flags are written together, and a single update is sent when either one differs.
        /// </summary>
        public void SetAccessFlags(TemporaryPinCode code, bool counterLimit, bool timerLimit)
        {
            if ((code.CounterLimit != counterLimit) ||
                (code.TimerLimit != timerLimit))
            {
                code.CounterLimit = counterLimit;
                code.TimerLimit = timerLimit;
                this.UpdateCode(code);
            }
        }

        /// <summary>
        /// Puts the code back in its unused state. Pin 0 lets GetFirstEmpty return it, the counter
        /// becomes 100, both limits are cleared, the timer mode becomes the date mode, and equal
        /// timer strings make the access time show NotSet.
        /// </summary>
        public void ResetCode(TemporaryPinCode code)
        {
            code.Pin = 0;
            code.Name = "";
            code.Counter = 100;
            code.CounterLimit = false;
            code.TimerLimit = false;
            code.TimerMode = 0;
            code.TimerStart = "00:00:00";
            code.TimerEnd = "00:00:00";
            code.Outputs = "1";
            this.UpdateCode(code);
        }

        private TemporaryPinCode GetByPosition(int position)
        {
            return this.PinCodes.Find(x => x.Position.Equals(position));
        }

        public TemporaryPinCode GetById(int id)
        {
            return this.PinCodes.Find(x => x.Id.Equals(id));
        }

        private void UpdateCode(TemporaryPinCode code)
        {
            code.Changed = true;
            this._manager.Update(code);
        }

        /// <summary>
        /// Goes over every loaded code but clears only counter, pin and name; the counter becomes 0
        /// here, not the 100 that ResetCode uses.
        /// </summary>
        public void ResetToDefault()
        {
            foreach (var code in this.PinCodes)
            {
                code.Counter = 0;
                code.Pin = 0;
                code.Name = null;
                this.UpdateCode(code);
            }
        }

        /// <summary>
        /// Translates between the CounterLimit and TimerLimit flags and one access mode index: 0
        /// none, 1 counter, 2 timer, 3 both.
        /// </summary>
        private class AccessModeStateHelper
        {
            private readonly SPincodesViewModel _model;

            public AccessModeStateHelper(SPincodesViewModel model)
            {
                _model = model;
            }

            public static string[] AccessModes { get { return ParamsConstants.AccessModes; } }

            public string GetAccessState(TemporaryPinCode code)
            {
                // The both-flags case is tested first so that it wins over the single-flag cases.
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
            /// An index outside 0 to 3 matches no case and changes nothing.
            /// </summary>
            public void SetAccessMode(TemporaryPinCode code, int idx)
            {
                // Can be: None, By month, By count, By count&month.

                switch (idx)
                {
                    case 3: // By both
                        {
                            _model.SetAccessFlags(code, true, true);
                            break;
                        }
                    case 2: // By month
                        {
                            _model.SetAccessFlags(code, false, true);
                            break;
                        }
                    case 1: // By count
                        {
                            _model.SetAccessFlags(code, true, false);
                            break;
                        }
                    case 0: // None
                        {
                            _model.SetAccessFlags(code, false, false);
                            break;
                        }
                }
            }
        }
    }
}
