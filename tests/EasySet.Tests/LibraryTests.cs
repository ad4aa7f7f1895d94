/*
 * Exercises the storage managers and view models against a real SQLite file in a fresh temporary
 * folder for each test, with no app or server running. Most tests seed a manager the way a server
 * answer would, change a value through a view model or model, and then read back the queued PUT or
 * POST operations or the stored rows. Settings are seeded through SettingsWith, which feeds one
 * group's values into SettingsManager.UpdateFromResponse. A device id of 7 is shared by the rows
 * of most tests, so queries by device find them.
 */
using DeviceStorage;
using I18NPortable;
using ServerConector;
using SQLite;
using Xunit;

namespace EasySet.Tests
{
    public class LibraryTests : IDisposable
    {
        /// <summary>
        /// Rows under any other id act as other devices' data, as device 8 does in the S-PIN test.
        /// </summary>
        const int DeviceId = 7;
        readonly string _folder = Directory.CreateTempSubdirectory("easyset-lib").FullName;
        /// <summary>
        /// Opened per test by the constructor and closed in Dispose, so no test sees another test's
        /// tables.
        /// </summary>
        readonly SQLiteConnection _db;

        /// <summary>
        /// Runs once, before any test of the class, and keeps no reference; only the constructor's
        /// effect is wanted, ahead of the Translate calls and the view models that read translated
        /// labels.
        /// </summary>
        static LibraryTests()
        {
            new LocalizationService.App();
        }

        public LibraryTests()
        {
            _db = new SQLiteConnection(Path.Combine(_folder, "easyset.db3"));
        }

        /// <summary>
        /// The connection is closed before the folder is deleted so the database file is not still
        /// held open.
        /// </summary>
        public void Dispose()
        {
            _db.Close();
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Loads values as if the server had answered a post for one group with code 200, so the
        /// values are stored as unchanged until a test edits them.
        /// </summary>
        SettingsManager SettingsWith(string group, Dictionary<string, object> values)
        {
            var settings = new SettingsManager(_db);
            settings.UpdateFromResponse(new[] { new PostSettingsResponse { DeviceId = DeviceId, UrlGroup = group, Data = values, ResponseCode = 200 } });
            return settings;
        }

        /// <summary>
        /// The tab string names tabs by short codes: "admin" and "pinac" turn on Admins and
        /// PinAccess, and Intercom stays off because it is not listed.
        /// </summary>
        [Fact]
        public void DevicesFromServerAreStoredWithTheirActiveTabs()
        {
            var devices = new DeviceManager(_db);
            devices.UpdateDevices(new[] { new DeviceJson { Id = DeviceId, Name = "Gate", Type = 5, PhoneNumber = "+37060000001", FirmWare = "4.1.0" } });
            devices.UpdateActiveTabs(DeviceId, "admin,pinac");

            var device = devices.GetDevice(DeviceId);
            Assert.Equal("Gate", device.Name);
            Assert.Equal("+37060000001", device.PhoneNumber);
            Assert.True(device.ActiveTabs.Admins && device.ActiveTabs.PinAccess);
            Assert.False(device.ActiveTabs.Intercom);
            // Type 5 with firmware 4.1.0 counts as the extended codes layout, in line with the
            // theory row for 5 and "4.0.0".
            Assert.True(FWUtils.HasExtendedPinsVpinsStructure(device));
        }

        [Fact]
        public void ASettingsEditIsPostedWithItsGroupAndTheAnswerIsStored()
        {
            var settings = SettingsWith("formusers_tab1", new Dictionary<string, object> { ["suf-clpou"] = "0", ["suf-clpen"] = "1" });
            // Setting ClipOutputMode in the initializer is what marks the group as changed; the
            // model is not used again.
            var model = new UsersSettingsViewModel(settings, DeviceId, 2, 10) { ClipOutputMode = 2 };

            Assert.True(settings.IsDataChanged(DeviceId));
            // The post carries the whole group: the edited value as "2" and the untouched one
            // still "1".
            var post = Assert.Single(settings.GetPostOperations(DeviceId));
            Assert.Equal("formusers_tab1", post.UrlGroup);
            Assert.Equal("2", post.Data["suf-clpou"]);
            Assert.Equal("1", post.Data["suf-clpen"]);

            // This answer has no ResponseCode and holds only one key, yet its value still replaces
            // the stored one.
            settings.UpdateFromResponse(new[] { new PostSettingsResponse { DeviceId = DeviceId, UrlGroup = "formusers_tab1", Data = new Dictionary<string, object> { ["suf-clpou"] = "1" } } });
            Assert.Equal("1", settings.GetParameter("suf-clpou", DeviceId).Value);
            // A freshly built model reads the stored "1" back as the label Output 1.
            Assert.Equal("Output 1", new UsersSettingsViewModel(settings, DeviceId, 2, 10).ClipOutpModeStr);
        }

        [Fact]
        public void ACodeEditBecomesOnePutAndABulkPutPerTable()
        {
            var pins = new PinCodeManager(_db);
            // Both slots start with pin "0", which counts as empty, so position 1 (Id 31) is the
            // first empty slot.
            pins.UpdatePinCodes(new[] { new PinCodeJson { Id = 31, DeviceId = DeviceId, Position = 1, Pin = "0" }, new PinCodeJson { Id = 32, DeviceId = DeviceId, Position = 2, Pin = "0" } }, 1);
            var model = new PincodesViewModel(pins, DeviceId, new[] { 1, 100 });
            model.SetCodeValue(model.GetFirstEmpty(), 1234);

            // One edit yields one PUT, addressed by the row's server id 31 in table 1.
            var put = Assert.Single(pins.GetPutOperations(DeviceId));
            Assert.Equal("/rest/dev_pin1/31/", put.Url);
            Assert.Equal("1234", ((PinCodeJson)put.JsonData).Pin);
            var bulk = pins.GetPutMultipleOperations(DeviceId).ToList();
            // Bulk operations come one per table: table 1 holds the edited row, and table 2 is
            // listed even with no items.
            Assert.Equal(new[] { "/rest/dev_pin1/", "/rest/dev_pin2/" }, bulk.Select(b => b.Url));
            Assert.Single(bulk[0].Items);
            Assert.Empty(bulk[1].Items);
            // With position 1 now holding 1234, the next empty slot is position 2.
            Assert.Equal(2, model.GetFirstEmpty().Position);
        }

        [Fact]
        public void AnAdminEditIsPutToItsDevice()
        {
            var admins = new AdministratorManager(_db);
            admins.UpdateAdministrators(new[] { new AdminJson { Id = 41, DeviceId = DeviceId, Position = 1, PhoneNumber = "", Input3 = true } });
            // The model is built only for the side effect of its PhoneNumber setter, which writes
            // the change to the manager.
            new SingleAdminModel(admins, DeviceId, 1) { PhoneNumber = "+37060000009" };

            var put = Assert.Single(admins.GetPutOperations(DeviceId));
            // Unlike the PIN URL, the admin PUT URL names the device in its query string.
            Assert.Equal("/rest/dev_admin/41/?device=7", put.Url);
            Assert.Equal("+37060000009", ((AdminJson)put.JsonData).PhoneNumber);
            Assert.Single(Assert.Single(admins.GetPutMultipleOperations(DeviceId)).Items);
            // Fields the edit did not touch, such as Input3, keep their stored values.
            Assert.True(((AdminJson)Assert.Single(admins.GetJsonObjList(DeviceId))).Input3);
        }

        [Fact]
        public void UnsetOrMissingSettingsReadAsTheirDefaults()
        {
            // "sis-mic" is present but empty, and the intercom model reads it as 15.
            var settings = SettingsWith("formintercom_tab1", new Dictionary<string, object> { ["sis-mic"] = "" });

            Assert.Equal(15, new IntercomSettingsModel(settings, DeviceId, 0, false).MicrophoneLevel);
            // No label parameter was loaded for input 1, and the lookup gives null instead of
            // throwing.
            Assert.Null(new InputsViewModel(settings, DeviceId, 2, false, false, true).GetInputLabelId(1));
        }

        [Fact]
        public void AHolidayOnTheTwentyNinthOfFebruaryIsLoadedInAnyYear()
        {
            var settings = SettingsWith("formtimer_tab1", new Dictionary<string, object> { ["stt1-h1day"] = "29.02,01.05" });

            // The day strings come back as given and in order, with 29.02 kept, whatever the
            // current year.
            Assert.Equal(new[] { "29.02", "01.05" }, new TimerHolidayModel(settings, DeviceId, 1).HolidaysStr);
        }

        [Fact]
        public void AnApnWithABadDomainIsSkippedAndTheOthersAreStored()
        {
            var apns = new ApnManager(_db);
            // The second APN lists the domain 300 and is the one left out; the first is stored as
            // usual.
            apns.UpdateApns(new[] { new ApnJson { Id = 1, Name = "internet", Domains = new[] { "1", "2" } }, new ApnJson { Id = 2, Name = "bad", Domains = new[] { "300" } } });

            Assert.Equal("internet", Assert.Single(apns.GetApns()).Name);
        }

        [Fact]
        public void AFailedBatchInsertIsRolledBackAndThrown()
        {
            _db.CreateTable<Device>();
            var device = new Device { ID = DeviceId };

            // Two rows with the same ID fail on the second insert, and the exception reaches the
            // caller.
            Assert.ThrowsAny<SQLiteException>(() => new Repository<Device>(_db).InsertAll(new[] { device, device }));
            // After the failure the connection holds no open transaction, so the first row's
            // insert was undone.
            Assert.False(_db.IsInTransaction);
        }

        [Fact]
        public void APendingOperationMarkedFinishedIsReadBackFinished()
        {
            var operations = new PendingOperationManager(_db);
            // The argument 3 is stored as given; the test only checks the Finished flag.
            operations.Save(DeviceId, 3);
            operations.Update(DeviceId, true);

            Assert.True(operations.Get().Finished);
        }

        [Fact]
        public void TheFirstEmptySPinSlotIsTheDevicesOwn()
        {
            var spins = new TempPinCodeManager(_db);
            // Device 8's slot is stored first and takes Id 1, so a lookup that ignored the device
            // would return it.
            spins.UpdatePinCodes(new[] { new TempPincodeJson { Id = 1, DeviceId = 8, Position = 1, Pin = "0" } }, new Device { Type = 5, FirmWare = "4.0.0" });
            spins.UpdatePinCodes(new[] { new TempPincodeJson { Id = 2, DeviceId = DeviceId, Position = 1, Pin = "0" } }, new Device { Type = 5, FirmWare = "4.0.0" });

            // The first empty slot for device 7 is Id 2, its own row.
            Assert.Equal(2, spins.GetFirstEmpty(DeviceId).Id);
        }

        [Fact]
        public void AnExtendedVpinsAccessTimeIsSetAsHoursInEitherRegion()
        {
            var vpins = new VideoPinCodeManager(_db);
            vpins.UpdatePinCodes(new[] { new VideoPincodeJson { Id = 1, DeviceId = DeviceId, Position = 1, Pin = "1234", TimerMode = 0 } }, new Device { Type = 5, FirmWare = "4.0.0" });
            // The true argument selects the extended layout, as FWUtils reports for type 5 with
            // firmware 4.0.0.
            var model = new VideoPinCodesModel(vpins, DeviceId, true);
            var code = model.PinCodes[0];
            // Both times are set with argument 1, and the string is read back with the same
            // argument.
            model.SetTimerStart(code, DateTime.Today.AddHours(8.5), 1);
            model.SetTimerEnd(code, DateTime.Today.AddHours(17), 1);

            Assert.Equal("08:30 to 17:00", model.GetAccessTimeStr(code, 1));
        }

        [Fact]
        public void TextsAreTranslatedWithTheirArguments()
        {
            // The argument is placed into the text, so key "Output" with 3 reads "Output 3".
            Assert.Equal("Output 3", "Output".Translate(3));
            // An unknown key comes back as the key itself between two ⛔ marks, not as an
            // exception.
            Assert.Equal("⛔NoSuchKey⛔", "NoSuchKey".Translate());
        }

        [Fact]
        public void TimersOfOneDayMayNotOverlap()
        {
            var timers = new TimerManager(_db);
            // Timer 1 on day 1 has one slot set to 08:00–12:00 and one slot left empty.
            timers.UpdateTimers(new[]
            {
                new TimerJson { Id = 1, DeviceId = DeviceId, TimerNo = 1, DayId = 1, TimeFrom = "08:00:00", TimeTo = "12:00:00" },
                new TimerJson { Id = 2, DeviceId = DeviceId, TimerNo = 1, DayId = 1 }
            });
            var model = new TimerModel(timers, DeviceId, 1, 1, "Monday");
            var day = DateTime.Today;

            // 11:00–13:00 overlaps 08:00–12:00 and is refused.
            Assert.False(model.ValidateTimerNotIntersected(day.AddHours(11), day.AddHours(13)));
            // 12:00–13:00 starts where the set slot ends, and that counts as no overlap.
            Assert.True(model.ValidateTimerNotIntersected(day.AddHours(12), day.AddHours(13)));
            // With 0 given first, 9:00–10:00 passes although it lies inside the 08:00–12:00 slot.
            Assert.True(model.ValidateTimerNotIntersected(0, day.AddHours(9), day.AddHours(10)));
        }

        [Fact]
        public void AChangedTimerIsResetBeforeItIsSet()
        {
            var timers = new TimerManager(_db);
            timers.UpdateTimers(new[] { new TimerJson { Id = 5, DeviceId = DeviceId, TimerNo = 1, DayId = 2, TimeFrom = "08:00:00", TimeTo = "09:00:00" } });
            var model = new TimerModel(timers, DeviceId, 1, 2, "Tuesday");
            // Slot 0 already holds 08:00–09:00 and is moved to 10:00–11:00.
            model.SetTimerValue(0, DateTime.Today.AddHours(10), DateTime.Today.AddHours(11));

            var puts = timers.GetPutOperations(DeviceId).Select(p => (TimerJson)p.JsonData).ToList();
            // The change yields two PUTs in order: one with TimeFrom null that clears the slot,
            // then one with the new times.
            Assert.Equal(2, puts.Count);
            Assert.Null(puts[0].TimeFrom);
            Assert.Equal("10:00:00", puts[1].TimeFrom);
        }

        /// <summary>
        /// The firmware text need not be a plain version: the prefixed "EIS 5.0.1" counts for type
        /// 4, and "unknown" gives false rather than an exception.
        /// </summary>
        [Theory]
        [InlineData(5, "4.0.0", true)]
        [InlineData(4, "4.9.9", false)]
        [InlineData(4, "EIS 5.0.1", true)]
        [InlineData(6, "unknown", false)]
        public void ExtendedCodesNeedTheModelsFirmware(int type, string firmware, bool extended)
        {
            Assert.Equal(extended, FWUtils.HasExtendedPinsVpinsStructure(new Device { Type = type, FirmWare = firmware }));
        }

        [Fact]
        public void TheFirstEmptyCallerSlotIsFoundAfterADelete()
        {
            var clips = new ClipsManager(_db);
            // Both slots hold numbers, so no slot is empty before the delete.
            clips.UpdateClips(new[]
            {
                new UsersJson { Id = 1, DeviceId = DeviceId, Position = 1, PhoneNumber = "+37060000001" },
                new UsersJson { Id = 2, DeviceId = DeviceId, Position = 2, PhoneNumber = "+37060000002" }
            });
            Assert.Null(clips.GetFirstEmpty(DeviceId));

            var model = new UserClipsViewModel(clips, DeviceId);
            // ClipList[1] is the position 2 row; resetting it frees that position for
            // GetFirstEmpty.
            model.ResetCode(model.ClipList[1]);
            Assert.Equal(2, clips.GetFirstEmpty(DeviceId).Position);
        }

        [Fact]
        public void TimerOutputsAreClearedOnlyWhenBothTimersChanged()
        {
            // Timer 1 has its output at "1" and mode "0"; timer 2's output is loaded next from a
            // second group.
            var settings = SettingsWith("formtimer_tab1", new Dictionary<string, object> { ["stt1-t1out"] = "1", ["stt1-t1mod"] = "0" });
            settings.UpdateFromResponse(new[] { new PostSettingsResponse { DeviceId = DeviceId, UrlGroup = "formtimer_tab2", Data = new Dictionary<string, object> { ["stt2-t2out"] = "2" } } });
            var t1 = settings.GetParameter("stt1-t1mod", DeviceId);
            t1.Value = "1"; t1.Changed = true; settings.Update(t1);
            // With only timer 1's mode changed, no reset operations are produced.
            Assert.Empty(settings.GetPostResetTimerOperations(DeviceId));

            var t2 = settings.GetParameter("stt2-t2out", DeviceId);
            // Timer 2's output is only flagged as changed, and its value stays "2".
            t2.Changed = true; settings.Update(t2);
            var resets = settings.GetPostResetTimerOperations(DeviceId).ToDictionary(o => o.UrlGroup);
            // With both timers changed, each group gets a reset: outputs go to "0", and timer 1's
            // new mode "1" is kept in the same post.
            Assert.Equal("0", resets["formtimer_tab1"].Data["stt1-t1out"]);
            Assert.Equal("1", resets["formtimer_tab1"].Data["stt1-t1mod"]);
            Assert.Equal("0", resets["formtimer_tab2"].Data["stt2-t2out"]);
        }
    }
}
