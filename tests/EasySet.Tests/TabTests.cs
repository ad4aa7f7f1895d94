/*
 * Drives a device's configuration screens through step strings, then checks both the returned
 * screen text and what the app's managers stored. Open signs in and enters a device's
 * configuration first, Id turns a device name into its stored ID, and AssertChanged reads a
 * setting back by key. An accepted edit must store its value with the Changed flag set; a refused
 * one must leave the device with no changed data.
 */
using EasySetDroid;
using Xunit;

namespace EasySet.Tests
{
    public class TabTests : AppSession
    {
        [Theory]
        [InlineData("Main gate GSW2", "Intercom | PIN codes | S-PIN codes | VPIN codes | Digital interface | TORSARIA | Caller ID numbers | Inputs | Outputs | Administrators | Misc | Temperature | Timer | Event log")]
        [InlineData("Garage GSW1", "Caller ID numbers | Inputs | Outputs | Administrators | Misc | Timer")]
        [InlineData("Entrance Solo", "Intercom | PIN codes | S-PIN codes | VPIN codes | Caller ID numbers | Inputs | Outputs | Digital interface | Administrators | Misc | Timer | Event log")]
        [InlineData("Lobby Solo KP", "Intercom | Service button | PIN codes | S-PIN codes | VPIN codes | Caller ID numbers | Inputs | Outputs | Digital interface | Administrators | Misc | Timer | Event log")]
        [InlineData("Courtyard Alba", "Intercom | PIN codes | S-PIN codes | VPIN codes | Caller ID numbers | Inputs | Outputs | Administrators | Misc | Timer | Event log")]
        [InlineData("Back door W-Lock", "PIN codes | S-PIN codes | VPIN codes | Caller ID numbers | Inputs | Outputs | Digital interface | Administrators | Misc | Timer | Event log")]
        [InlineData("Warehouse Zeus", "Administrators | Inputs | Outputs | Misc | Caller ID numbers | General | IP settings")]
        public void EachModelGetsItsOwnTabs(string device, string tabs)
        {
            // Only the first line with the sliding-tabs prefix is used; First throws if the screen
            // has none.
            var line = Open(device).Split('\n').First(l => l.StartsWith("#sliding_tabs tabs: "));

            // Substring(20) drops exactly the prefix '#sliding_tabs tabs: ', then every '[' and
            // ']' is removed and the ends trimmed, so tab names and their order must match the
            // expected string exactly.
            Assert.Equal(tabs, line.Substring(20).Replace("[", "").Replace("]", "").Trim());
        }

        [Theory]
        [InlineData("Lobby Solo KP", "Service button", "Service button mode", "Direct access mode", "ssbg-tbe", "1")]
        [InlineData("Courtyard Alba", "PIN codes", "PIN table 1 output", "Output 2", "spcg-pout1", "2")]
        [InlineData("Entrance Solo", "PIN codes", "PIN table mode", "Access mode table", "spcg-modep", "1")]
        [InlineData("Entrance Solo", "S-PIN codes", "S-PIN codes output", "Output 1", "spct-spino", "1")]
        [InlineData("Courtyard Alba", "VPIN codes", "VPIN codes output", "Output 2", "svpc-vpino", "2")]
        [InlineData("Entrance Solo", "VPIN codes", "VPIN table mode", "Access mode table", "svpc-modev", "1")]
        [InlineData("Garage GSW1", "Caller ID numbers", "Caller ID activates output", "Not used", "suf-clpou", "0")]
        [InlineData("Entrance Solo", "Inputs", "Input 2 mode", "Normally closed", "sinc-in2", "1")]
        [InlineData("Warehouse Zeus", "Inputs", "Mode@2", "Normally closed", "sinczeus1-in_", "1")]
        [InlineData("Main gate GSW2", "Outputs", "Output 1 mode", "Latching", "soo1-os1r", "1")]
        [InlineData("Lobby Solo KP", "Digital interface", "Wiegand type", "W36", "sdio-wnum", "36")]
        [InlineData("Garage GSW1", "Misc", "SMS text language", "French", "smg-lng", "5")]
        [InlineData("Garage GSW1", "Timer", "Timer mode", "Week", "stt1-t1mod", "1")]
        [InlineData("Main gate GSW2", "Temperature", "Thermostat mode", "Heating", "tmts-tmod", "1")]
        [InlineData("Back door W-Lock", "Event log", "Event log mode", "Event log on USB", "sl-logi", "2")]
        [InlineData("Warehouse Zeus", "General", "Alarm reporting", "Transparent", "sgg-cid", "2")]
        [InlineData("Warehouse Zeus", "IP settings", "Reporting protocol", "SIA DC9 Option 1", "aipcac-ippr", "2")]
        public void APickedChoiceIsShownAndStoredAsChanged(string device, string tab, string row, string choice, string setting, string value)
        {
            var screen = Open(device, "tab " + tab, "tap " + row, "tap " + choice);

            // The screen shows the row label without its '@' suffix, so 'Mode@2' is checked as
            // 'Mode | Normally closed'; the stored value is the code behind the choice, such as
            // '36' for W36.
            Assert.Contains(row.Split('@')[0] + " | " + choice, screen);
            AssertChanged(device, setting, value);
        }

        [Fact]
        public void TheIntercomLineOpenTimeIsTypedInItsPicker()
        {
            // The row then shows the value with its unit, while the setting stores the bare
            // number.
            var screen = Open("Entrance Solo", "tap Line open time", "type 60 120", "tap OK");

            Assert.Contains("Line open time | 120 sec", screen);
            AssertChanged("Entrance Solo", "sig-lot", "120");
        }

        [Fact]
        public void AnAdministratorsPhoneNumberIsKeptInDigitsInItsTableRow()
        {
            Open("Garage GSW1", "tab Administrators", "tap Phone number");
            var screen = Enter("+370 612-34567");

            // Spaces and the dash are dropped but the leading plus is kept, so '+370 612-34567'
            // becomes '+37061234567'.
            Assert.Contains("Phone number | +37061234567", screen);
            // The administrator record itself, not just the row, must hold the cleaned number and
            // be marked changed.
            var admin = EasySetApp.Current.AdminManager.GetParameter(1, Id("Garage GSW1"));
            Assert.Equal(("+37061234567", true), (admin.PhoneNumber, admin.Changed));
        }

        [Fact]
        public void ATimeRangeIsAddedToItsDayAndAnOverlappingOneRefused()
        {
            var screen = Open("Garage GSW1", "tab Timer", "tap Monday", "tap Add time range", "set time 08:00", "set time@2 12:30", "tap OK");

            Assert.Contains("Monday | 08:00 - 12:30", screen);
            // Picked times are stored with seconds, so 08:00 and 12:30 come back as '08:00:00' and
            // '12:30:00'.
            var timer = EasySetApp.Current.TimerManager.GetAll(Id("Garage GSW1")).Single(t => t.TimerFrom != null);
            Assert.Equal(("08:00:00", "12:30:00", true), (timer.TimerFrom, timer.TimerTo, timer.Changed));

            // 12:00-13:00 starts before the stored range ends at 12:30, so it overlaps; after the
            // refusal exactly one timer may have a start time.
            screen = Do("tap Monday", "tap Add time range", "set time 12:00", "set time@2 13:00", "tap OK");
            Assert.Contains("toast: This time range overlaps another one", screen);
            Assert.Single(EasySetApp.Current.TimerManager.GetAll(Id("Garage GSW1")), t => t.TimerFrom != null);
        }

        [Theory]
        [InlineData("Warehouse Zeus", "Misc", "The calling code is not valid", "tap Credit check code", "type *123# 12*", "tap OK")]
        [InlineData("Warehouse Zeus", "IP settings", "The port must be between 0 and 65535", "tap Server port", "tap OK")]
        [InlineData("Garage GSW1", "Timer", "Please enter the date as dd.MM", "tap Holidays", "tap Add holiday", "type dd.MM 31.02", "tap OK")]
        [InlineData("Garage GSW1", "Timer", "The end time must be later than the start time", "tap Monday", "tap Add time range", "tap OK")]
        public void AMistakenValueIsRefusedWithItsMessage(string device, string tab, string message, params string[] steps)
        {
            Open(device, "tab " + tab);
            var screen = Do(steps);

            Assert.Contains("toast: " + message, screen);
            // A refused value must not mark anything on the device as changed.
            Assert.False(EasySetApp.Current.IsDataChanged(Id(device)));
        }

        string Open(string device, params string[] steps)
        {
            // Signs in again each call, then opens the device and its Configuration and confirms
            // with OK before the test's own steps; the screen after the last step is returned.
            SignIn();
            Do("tap " + device, "tap Configuration", "tap OK");
            return Do(steps);
        }

        static int Id(string device)
        {
            return EasySetApp.Current.DeviceManager.GetDeviceByName(device).ID;
        }

        static void AssertChanged(string device, string setting, string value)
        {
            var stored = EasySetApp.Current.SettingsManager.GetParameter(setting, Id(device));
            // Value and Changed are compared as one tuple so a failure shows both at once.
            Assert.Equal((value, true), (stored.Value, stored.Changed));
        }
    }
}
