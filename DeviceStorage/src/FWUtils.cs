/*
 * Decides from a device's type and firmware string whether the device uses the extended pin and
 * video-pin record layout. It pulls a dotted number out of the firmware text and compares it to a
 * minimum that depends on the device type.
 */
using System.Text.RegularExpressions;
using System;

namespace DeviceStorage
{
    public class FWUtils
    {
        private static bool CheckFWVersionEqualOrHigher(string fwStr, string referenceFW)
        {
            // Takes the first run of dot-separated digits, so "V4.2.1-b" yields "4.2.1"; text with
            // no dot in its number gives no match and returns false.
            Match match = Regex.Match(fwStr, @"\d+(?:\.\d+)+");

            if (!match.Success)
            {
                return false;
            }

            Version fw = Version.Parse(match.Value);
            Version designedFw = Version.Parse(referenceFW);
            // CompareTo orders by major, minor and later parts, so 4.2.1 against 5.0.0 is below
            // the minimum and yields false.
            return (fw.CompareTo(designedFw) >= 0);
        }

        /// <summary>
        /// Check the FW and device
        /// </summary>
        public static bool HasExtendedPinsVpinsStructure(Device device)
        {
            // Normal, KP and KP_LCD devices count as extended from 4.0.0, while every other type
            // needs 5.0.0.
            string refVersion = (((DeviceType)device.Type == DeviceType.Normal) 
                || ((DeviceType)device.Type == DeviceType.KP) 
                || ((DeviceType)device.Type == DeviceType.KP_LCD)) ? "4.0.0" : "5.0.0";

            return CheckFWVersionEqualOrHigher(device.FirmWare, refVersion);
        }
    }
}
