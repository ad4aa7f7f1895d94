/*
 * Runs the signed-in app through the device screen's list screens, tabs and sync, then checks both
 * the screen text and what was stored. Stored data is read from the app's managers through
 * EasySetApp.Current or from the server over HTTP. Each test opens a device through Open, which
 * dismisses the tab chooser shown on a first opening, and fills dialogs through Fill. Several
 * tests stop the server part way through to check the error dialogs, failure toasts and unchanged
 * flags that follow. SignIn runs in the constructor, after AppSession has started the server and
 * the phone.
 */
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Android.Runtime;
using Android.Widget;
using EasySetDroid;
using EasySetPhone;
using Xunit;

namespace EasySet.Tests
{
    // The device screen's list screens (codes, caller-ID users, intercom groups, Torsaria modules), its tabs and sync.
    public class ListTests : AppSession
    {
        /// <summary>
        /// Device ids as the server numbers them; they match the ?device= queries below, and Garage
        /// GSW1 is device 2.
        /// </summary>
        const int Gsw2 = 1, Solo = 3, Alba = 5, WLock = 6, Zeus = 7;

        /// <summary>
        /// Every test starts signed in with the device list on screen.
        /// </summary>
        public ListTests()
        {
            SignIn();
        }

        [Fact]
        public void APinCodeIsAddedEditedAndDeletedInItsOwnDevicesList()
        {
            // Another device's codes were loaded first: the new code still takes a slot of this device.
            Open("Courtyard Alba", "tab PIN codes", "tap PIN codes (20)", "up", "up");
            // W-Lock's list is opened by its own title, and fab_add_X opens the add dialog.
            Open("Back door W-Lock", "tap PIN codes (50)", "tap fab_add_X");
            Fill("User name", "Anna", "Code", "1234");
            // A Torsaria-style code needs an output ticked before Save succeeds, so Output 1 is
            // picked on the Outputs tab.
            Assert.Contains("PIN 1 | Anna | 1234", Do("tab Outputs", "tap Output 1", "menu Save"));

            Do("tap PIN 1");
            Fill("Code", "5678");
            Assert.Contains("PIN 1 | Anna | 5678", Do("menu Save"));
            // Exactly one of W-Lock's rows has a non-zero pin, and that row took position 1.
            var row = EasySetApp.Current.PinCodeManager.GetAll(WLock).Single(c => c.Pin > 0);
            Assert.Equal(("Anna", 1, true), (row.Name, row.Position, row.Changed));

            // Answering Yes deletes the code from the list.
            Assert.DoesNotContain("PIN 1", Do("tap Yes"));
            row = EasySetApp.Current.PinCodeManager.GetCode(row.Id);
            // The deleted code's row is kept with pin 0 and still marked changed, so the clearing
            // is still to be sent.
            Assert.Equal((0L, true), (row.Pin, row.Changed));
        }

        [Fact]
        public void AnSPinCodeIsAddedEditedAndDeleted()
        {
            Open("Back door W-Lock", "tab S-PIN codes", "tap S-PIN codes (10)", "tap fab_add_X");
            Fill("User name", "Bob", "Code", "4321");
            Assert.Contains("SPIN 1 | Bob | 4321", Do("menu Save"));

            Do("tap SPIN 1");
            Fill("Code", "5555");
            Assert.Contains("SPIN 1 | Bob | 5555", Do("menu Save"));
            var row = EasySetApp.Current.TempPinCodeManager.GetAll(WLock).Single(c => c.Pin > 0);
            Assert.Equal(("Bob", 1, true), (row.Name, row.Position, row.Changed));

            // A long press on a row asks for confirmation before anything is deleted.
            Assert.Contains("Delete this code?", Do("hold SPIN 1"));
            Assert.DoesNotContain("SPIN 1", Do("tap Yes"));
            Assert.Equal(0L, EasySetApp.Current.TempPinCodeManager.GetCode(row.Id).Pin);
        }

        /// <summary>
        /// W-Lock adds a code with fab_add and needs no output step; GSW2 uses fab_add_X and needs
        /// an output picked, so the output steps run before Save.
        /// </summary>
        [Theory]
        [InlineData("Back door W-Lock", WLock, "VPIN codes (10)", "fab_add")]
        [InlineData("Main gate GSW2", Gsw2, "VPIN codes (20)", "fab_add_X", "tab Outputs", "tap Output 1")]
        public void AVpinCodeIsAddedEditedAndDeletedInItsOwnDevicesList(string device, int id, string list, string add, params string[] outputs)
        {
            Open("Courtyard Alba", "tab VPIN codes", "tap VPIN codes (10)", "up", "up");
            Open(device, "tab VPIN codes", "tap " + list, "tap " + add);
            Fill("User name", "Bob", "Code", "4321");
            Assert.Contains("VPIN 1 | Bob | 4321", Do(outputs.Append("menu Save").ToArray()));

            Do("tap VPIN 1");
            Fill("Code", "5555");
            Assert.Contains("VPIN 1 | Bob | 5555", Do("menu Save"));
            // VPIN pins are strings here, unlike the numeric pins of PIN and S-PIN rows.
            var row = EasySetApp.Current.VideoPinCodeManager.GetAll(id).Single(c => c.Pin == "5555");
            Assert.Equal(("Bob", 1, true), (row.Name, row.Position, row.Changed));

            Assert.DoesNotContain("VPIN 1", Do("hold VPIN 1", "tap Yes"));
            // After the delete, no row of that device holds 5555.
            Assert.DoesNotContain(EasySetApp.Current.VideoPinCodeManager.GetAll(id), c => c.Pin == "5555");
        }

        [Fact]
        public void ACallerIdNumberIsAddedEditedSentAndDeleted()
        {
            Open("Warehouse Zeus", "tab Caller ID numbers", "tap Caller ID table");
            Assert.Contains("CLP 1 | Phone number | +37061111111 | User name | Tom", Fill("Phone number", "+37061111111", "User name", "Tom"));
            // The number "+370 622-22222" is shown and kept without its space and dash.
            Assert.Contains("CLP 1 | Phone number | +37062222222 | User name | Tom", Fill("Phone number", "+370 622-22222"));

            // Send posts the table at once, and the server then holds the cleaned number with the
            // name.
            Assert.Contains("toast: Operation complete", Do("menu Send"));
            var stored = Stored("/rest/dev_users/?device=7")[0];
            Assert.Equal(("+37062222222", "Tom"), ((string)stored["phone_number"], (string)stored["user_name"]));
            // After a successful send the caller-ID table no longer counts as changed.
            Assert.False(EasySetApp.Current.ClipsManager.IsDataChanged(Zeus));

            // Clearing the number keeps the row and its name, with an empty number that is marked
            // changed.
            Assert.Contains("CLP 1 | Phone number | User name | Tom", Fill("Phone number", ""));
            var row = EasySetApp.Current.ClipsManager.GetParameter(1, Zeus);
            Assert.Equal(("", true), (row.PhoneNumber, row.Changed));
        }

        [Fact]
        public void ATorsariaCallerIdIsAddedWithItsOutputAndDeleted()
        {
            Open("Main gate GSW2", "tab Caller ID numbers", "tap Caller ID table (50)", "tap fab_add_X");
            Fill("Phone number", "+37061111111", "User name", "Anna");
            Assert.Contains("CID 1 | Anna | +37061111111", Do("tab Outputs", "tap Output 1", "menu Save"));
            var clip = EasySetApp.Current.ClipsManager.GetAll(Gsw2).Single(c => c.PhoneNumber == "+37061111111");
            // The ticked output is stored as the string "1" in the caller ID's Outputs.
            Assert.Equal(("Anna", "1", true), (clip.Name, clip.Outputs, clip.Changed));

            Assert.Contains("Delete this caller ID?", Do("hold Anna"));
            Assert.DoesNotContain("Anna", Do("tap Yes"));
            // The deleted caller ID's row is the first empty one again, under the same Id.
            Assert.Equal(clip.Id, EasySetApp.Current.ClipsManager.GetFirstEmpty(Gsw2).Id);
        }

        [Fact]
        public void AnEditedIntercomGroupIsSavedToTheServer()
        {
            Open("Entrance Solo", "tap Intercom groups@2");
            var screen = Fill("Phone number 1@2", "+37064444444", "Name@2", "Flat 2");
            Assert.Contains("Group 2 | Apartment number | 2 | Phone number 1 | +37064444444 |", screen);

            Assert.Contains("toast: Operation complete", Do("menu Save"));
            // Index 1 is the second group, the one edited through the second Intercom groups
            // entry.
            var stored = Stored("/rest/dev_intercom_lcd/?device=3")[1];
            Assert.Equal(("+37064444444", "Flat 2"), ((string)stored["phone_number1"], (string)stored["user_name"]));
            // A successful save clears the group manager's changed state for Solo.
            Assert.False(EasySetApp.Current.GroupManager.IsDataChanged(Solo));
        }

        [Fact]
        public void ATorsariaModulesSettingOutputLinksAndAdminNotificationAreStored()
        {
            Open("Main gate GSW2", "tab TORSARIA", "tap Module B", "tap Wiegand mode");
            // Picking Mode 1 stores "1" in Module B's Wiegand mode setting.
            Assert.Contains("Wiegand mode | Mode 1", Do("tap Mode 1"));
            // On Module B, Output 2 and Output 3 are linked and Administrator 3 is set to be
            // notified, with up leaving each picker.
            Do("tab Inputs", "tap Output links@2", "tap Output 2", "tap Output 3", "up", "tap Admin notification@2", "tap Administrator 3", "up");
            Assert.Contains("Administrator 3 | [x]", Do("tap Admin notification@2"));
            Assert.Contains("Main unit | Output 1 | [ ]  | Output 2 | [x]", Do("up", "tap Output links@2"));

            // Two ticked module outputs are stored as "2A3", and the administrator as "3".
            AssertChanged(Gsw2, ("sexiowisb-wim", "1"), ("sexioib_2-oll", "2A3"), ("sexioib_2-all", "3"));

            // A module output linked first keeps the stored value's leading digit once.
            Do("up", "tap Output links@1", "tap Output 3");
            AssertChanged(Gsw2, ("sexioib_1-oll", "0A3"));
        }

        /// <summary>
        /// The fast scroller groups rows by 50: positions 0 and 49 fall in section 0, and 50 and 99
        /// in section 1.
        /// </summary>
        [Fact]
        public void TheFastScrollerShowsTheSectionARowStandsIn()
        {
            Open("Garage GSW1", "tab Caller ID numbers", "tap Caller ID table");
            // The adapter is read on the Android thread through AndroidHost.Invoke, as is each
            // section lookup.
            var sections = AndroidHost.Invoke(() => (ISectionIndexer)((ListView)Phone.Find("lv", v => v is ListView)).Adapter);

            Assert.Equal(new[] { 0, 0, 1, 1 }, AndroidHost.Invoke(() => new[] { 0, 49, 50, 99 }.Select(sections.GetSectionForPosition).ToArray()));
        }

        [Fact]
        public void AnUntickedTabIsHiddenAndLeftOutOfTheServersActiveTabs()
        {
            Open("Garage GSW1", "menu Edit tabs", "tap Timer");
            var screen = Do("tap OK");

            // The tab row lists the remaining tabs with the current one in brackets, and Timer is
            // gone.
            Assert.Contains("tabs: [Caller ID numbers] | Inputs | Outputs | Administrators | Misc\n", screen);
            // The server's active tabs for device 2 are saved by OK and leave out the Timer tab's
            // code.
            Assert.Equal("users,input,outpt,admin,miscc,comlg,sysmg", (string)Stored("/rest/active_tabs/?device=2"));
        }

        [Fact]
        public void SyncSendsAChangedSettingAndCodeAndClearsTheirChangedFlags()
        {
            // One setting (table 1 output set to Output 2) and one new code are changed before a
            // single Sync.
            Open("Courtyard Alba", "tab PIN codes", "tap PIN table 1 output", "tap Output 2", "tap PIN codes (20)", "tap fab_add_X");
            Fill("User name", "Anna", "Code", "1234");
            Do("tab Outputs", "tap Output 1", "menu Save", "up");

            var screen = Do("menu Sync");
            Assert.Contains("toast: Operation complete", screen);
            // Sync completes without any dialog being shown.
            Assert.DoesNotContain("-- dialog --", screen);
            Assert.Equal("2", (string)Stored("/rest/settings/formpin_tab1/?device=5")["spcg-pout1"]);
            var code = Stored("/rest/dev_pin1/?device=5")[0];
            Assert.Equal(("1234", "Anna"), ((string)code["pin"], (string)code["name"]));
            // After Sync nothing on Alba counts as changed, so up goes straight to the device list
            // without a prompt.
            Assert.False(EasySetApp.Current.IsDataChanged(Alba));
            Assert.Contains("== Devices ==", Do("up"));
        }

        [Fact]
        public void AnApnPickedOnTheIpSettingsTabReachesTheServersDeviceWithSync()
        {
            Open("Warehouse Zeus", "tab IP settings", "tap APN", "tap gprs.m2m");

            Assert.Contains("toast: Operation complete", Do("menu Sync"));
            // The server's device record for Zeus holds the picked APN as id 2.
            Assert.Equal(2, (int)Stored("/rest/devices/").AsArray().Single(d => (int)d["id"] == Zeus)["apn"]);
        }

        [Fact]
        public void UpWithChangesAsksToSyncAndNoLeavesThemMarked()
        {
            Open("Courtyard Alba", "tab PIN codes", "tap PIN table 1 output", "tap Output 2");

            Assert.Contains("Settings have changed. Sync them with the device now?", Do("up"));
            Assert.Contains("== Devices ==", Do("tap No"));
            // Answering No leaves the edited setting stored and still marked changed.
            AssertChanged(Alba, ("spcg-pout1", "2"));
        }

        [Fact]
        public void AServerGoneWhileLoadingADeviceShowsTheDownloadError()
        {
            // The server is stopped before the device is opened, so loading it fails.
            Server.StopAsync().Wait();
            var screen = Open("Courtyard Alba");

            Assert.Contains("#Title Download error\n  #Message Server is busy", screen);
            screen = Do("tap OK");
            Assert.Contains("== Devices ==", screen);
            // OK leads back to the device list, and the screen shows no error line.
            Assert.DoesNotContain("error:", screen);
        }

        [Fact]
        public void ASyncWithTheServerGoneShowsTheFailureAndKeepsTheChanges()
        {
            Open("Courtyard Alba", "tab PIN codes", "tap PIN table 1 output", "tap Output 2");
            Server.StopAsync().Wait();

            // The failure toast names the settings group whose post failed.
            Assert.Contains("toast: Sync failed: formpin_tab1", Do("menu Sync"));
            AssertChanged(Alba, ("spcg-pout1", "2"));
            // The kept changes still raise the sync prompt on leaving.
            Assert.Contains("Settings have changed.", Do("up"));
        }

        [Theory]
        [InlineData("Courtyard Alba", "tab PIN codes", "tap PIN codes (20)", "== PIN codes ==")]
        [InlineData("Back door W-Lock", "tab VPIN codes", "tap VPIN codes (10)", "== VPIN codes ==")]
        [InlineData("Entrance Solo", "tab Intercom", "tap Intercom groups@2", "== Intercom groups ==")]
        public void AListOpenedWithTheServerGoneOpensWithoutCrashingTheApp(string device, string tab, string list, string title)
        {
            // The server stops only after the device has loaded, so the failure hits the list
            // screen as it opens.
            Open(device, tab);
            Server.StopAsync().Wait();
            var screen = Do(list);

            Assert.Contains(title, screen);
            Assert.DoesNotContain("error:", screen);
        }

        /// <summary>
        /// The first time a device is opened, a Tabs shown chooser appears; it is closed with OK
        /// before the given steps run.
        /// </summary>
        string Open(string device, params string[] steps)
        {
            Do("tap " + device, "tap Configuration");
            return Do(Phone.Screen().Contains("Tabs shown") ? steps.Prepend("tap OK").ToArray() : steps);
        }

        // Taps each row and enters its value in the dialog it opens.
        string Fill(params string[] rowsAndValues)
        {
            // Rows and values alternate in pairs; the screen returned is the one after the last
            // value is entered, and null if none are given.
            string screen = null;
            for (int i = 0; i < rowsAndValues.Length; i += 2)
            {
                Do("tap " + rowsAndValues[i]);
                screen = Enter(rowsAndValues[i + 1]);
            }
            return screen;
        }

        /// <summary>
        /// The name is part of the compared tuple, so a failed assertion shows which setting
        /// differed.
        /// </summary>
        static void AssertChanged(int deviceId, params (string Name, string Value)[] settings)
        {
            foreach (var (name, value) in settings)
            {
                var stored = EasySetApp.Current.SettingsManager.GetParameter(name, deviceId);
                Assert.Equal((name, value, true), (name, stored.Value, stored.Changed));
            }
        }

        // What the server stand-in holds, read as the seeded installer.
        static JsonNode Stored(string path)
        {
            // Each call builds its own client on the URL that AppSession set and signs in again,
            // taking the token from the login answer's key.
            using var http = new HttpClient { BaseAddress = new Uri(Environment.GetEnvironmentVariable("EASYSET_SERVER_URL")) };
            var login = http.PostAsJsonAsync("/rest-auth/login/", new { username = "installer", password = "gate1234" }).Result;
            http.DefaultRequestHeaders.Add("Authorization", "Token " + JsonNode.Parse(login.Content.ReadAsStringAsync().Result)["key"]);
            return JsonNode.Parse(http.GetStringAsync(path).Result);
        }
    }
}
