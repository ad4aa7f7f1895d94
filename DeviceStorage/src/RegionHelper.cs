/*
 * Static helpers: a time-range overlap test, a phone number filter and a date formatter that
 * depends on the culture.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace DeviceStorage
{
    public class RegionHelper
    {
        public class DateTimeRange
        {
            // class for time interval definition
            public DateTime Start { get; set; }
            public DateTime End { get; set; }

            /// <summary>
            /// Ranges that only touch do not intersect. 10:00–12:00 against 12:00–14:00 fails every
            /// test and returns false, while 10:00–20:00 against 12:00–14:00 hits the containment
            /// case and returns true.
            /// </summary>
            public bool Intersects(DateTimeRange test)
            {
                if (Start == End || test.Start == test.End)
                {
                    // non-closed range endpoints so it doesn't intersect even when they are the same
                    return false;
                }

                if (Start == test.Start || End == test.End)
                {
                    // any amount of overlap intersects
                    return true;
                }

                if (Start < test.Start)
                {
                    if (End > test.Start && End < test.End)
                    {
                        // overlaps start
                        return true;
                    }

                    if (End > test.End)
                    {
                        // contains test
                        return true;
                    }
                }
                else // test.Start < this.Start
                {
                    if (test.End > Start && test.End < End)
                    {
                        // test overlaps start
                        return true;
                    }

                    if (test.End > End)
                    {
                        // test contains
                        return true;
                    }
                }

                return false;
            }
        }

        public static string FilterPhoneNumberString(string value)
        {
            // Keeps only digits and '+', so "+1 (555) 01" becomes "+155501".
            return Regex.Replace(value, @"[^0-9\+]", "");
        }

        public static string ParseDateTime(string dtVal, string defaultVal)
        {
            DateTime dt;

            // Parsed with the current culture; input that cannot be parsed returns defaultVal
            // unchanged.
            if (!DateTime.TryParse(dtVal, out dt))
                return defaultVal;

            // Only the exact culture name en-US gets the 12-hour format with AM/PM; every other
            // culture gets 24-hour time.
            if (CultureInfo.CurrentCulture.Name == "en-US")
                return dt.ToString("dd MMM, hh:mm tt"); // English

            return dt.ToString("dd MMM HH:mm"); // non English
        }
    }
}
