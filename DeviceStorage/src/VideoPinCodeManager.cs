/*
 * Keeps a device's video pin codes in a local SQLite table and converts them to and from the
 * server's JSON form. UpdatePinCodes stores codes received from the server, recording whether the
 * device firmware uses the extended layout; GetJson later reads that stored flag to decide which
 * fields to send back. Edited codes are saved through Update, collected by their Changed flag into
 * PUT operations, and then cleared by ResetAllChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ServerConector;
using SQLite;

namespace DeviceStorage
{
    public class VideoPinCodeManager : IDbManager, IDbTableManager
    {
        private readonly IRepository<VideoPinCode> repository;

        public VideoPinCodeManager(SQLiteConnection conn)
        {
            // Creating the table in the constructor ensures every repository query in this class
            // runs against an existing table.
            conn.CreateTable<VideoPinCode>();
            repository = new Repository<VideoPinCode>(conn);
        }

        public void UpdatePinCodes(IEnumerable<VideoPincodeJson> codesJson, Device device)
        {
            var codes = new List<VideoPinCode>();
            // The firmware check runs once per call, so all codes in one batch get the same layout
            // flag.
            bool isFWWithExtended = FWUtils.HasExtendedPinsVpinsStructure(device);
            foreach (var json in codesJson)
            {
                var code = new VideoPinCode
                {
                    Id = json.Id,
                    DeviceID = json.DeviceId,
                    Name = json.Name,
                    Username = json.Username,
                    Pin = json.Pin,
                    Counter = json.Counter,
                    Position = json.Position,
                    TimerMode = json.TimerMode,
                    Enabled = json.Enabled,
                    Outputs = json.Outputs,
                    Notify = json.Notify,
                    RulesWeekend = json.RulesWeekend,
                    CounterLimit = json.CounterLimit,
                    TimerLimit = json.TimerLimit,
                    TimerStart = isFWWithExtended ? json.StartTime : json.TimerStart,
                    TimerEnd = isFWWithExtended ? json.EndTime : json.TimerEnd,

                    DateStart = (json.DateStart),
                    DateEnd = (json.DateEnd),
                    Antipass = json.Antipass,
                    Latch = json.Latch,
                    SelectedDays = json.SelectedDays,

                    FWVersion = device.FirmWare,
                    ExtendedCode = isFWWithExtended
                };
                codes.Add(code);
            }
            // Codes already stored with the same key are overwritten, so a repeated download
            // replaces older rows instead of adding duplicates.
            repository.InsertOrReplaceAll(codes);
        }

        public VideoPinCode GetCode(int codeId)
        {
            return repository.Get(x => x.Id.Equals(codeId));
        }

        public VideoPinCode GetFirstEmpty(int deviceId)
        {
            // A slot counts as empty when its Pin is null, the empty string or "0"; the first such
            // code in repository order is returned, or null if none.
            return GetAll(deviceId).FirstOrDefault(x => string.IsNullOrEmpty(x.Pin) || x.Pin.Equals("0"));
        }

        public IEnumerable<VideoPinCode> GetAll(int deviceId)
        {
            // Copying the results into a List runs the query at once, so callers can enumerate the
            // result more than once.
            return new List<VideoPinCode>(repository.Get<VideoPinCode>(c => c.DeviceID.Equals(deviceId)));
        }

        public IEnumerable<PutRequestOperation> GetPutOperations(int deviceId)
        {
            var operations = new List<PutRequestOperation>();
            foreach (var code in repository.Get<VideoPinCode>(x => x.DeviceID.Equals(deviceId) && x.Changed))
            {
                // The path uses only the code's Id, so Id 7 becomes "/rest/dev_video_pin/7/"; one
                // operation is made for each changed code.
                operations.Add(new PutRequestOperation(string.Format("/rest/dev_video_pin/{0}/", code.Id, code.DeviceID),
                    GetJson(code)));
            }
            return operations;
        }

        public IEnumerable<PutMultipleRequestOperation> GetPutMultipleOperations(int deviceId)
        {
            var operations = new List<PutMultipleRequestOperation>();
            var affectedCodes = repository.Get<VideoPinCode>(x => x.DeviceID.Equals(deviceId) && x.Changed);
            var jsonCodes = new List<JsonData>();
            foreach (var code in affectedCodes)
            {
                jsonCodes.Add(GetJson(code));
            }
            // Exactly one operation is added even when no code has changed, and in that case its
            // list of codes is empty.
            operations.Add(new PutMultipleRequestOperation($"/rest/dev_video_pin/",jsonCodes));            
            return operations;
        }
             
        private JsonData GetJson(VideoPinCode code)
        {
            // Uses the flag saved at download time, not the current firmware, so the code is sent
            // back in the layout it was received in.
            bool isFWWithExtended = code.ExtendedCode;

            var json = new VideoPincodeJson
            {
                Id = code.Id,
                DeviceId = code.DeviceID,
                Name = code.Name,
                Pin = code.Pin,
                Position = code.Position,
                Counter = code.Counter,
                Enabled = code.Enabled,
                Outputs = code.Outputs,
                Notify = code.Notify,
                CounterLimit = code.CounterLimit,
                TimerLimit = code.TimerLimit,
                TimerMode = code.TimerMode,
                RulesWeekend = code.RulesWeekend
            };
            // Extended codes carry the date range, antipass, latch and selected days; for other
            // codes these fields are never set on the JSON.
            if (isFWWithExtended)
            {
                json.StartTime = code.TimerStart;
                json.EndTime = code.TimerEnd;

                json.DateStart = (code.DateStart);
                json.DateEnd = (code.DateEnd);
                json.Antipass = code.Antipass;
                json.Latch = code.Latch;
                json.SelectedDays = code.SelectedDays;
            }
            else
            {
                json.TimerStart = code.TimerStart;
                json.TimerEnd = code.TimerEnd;
            }

            return json;
        }

        #region Implementation of IDbManager

        public bool IsDataChanged(int deviceId)
        {
            // FirstOrDefault stops at the first changed code, so the result is true as soon as one
            // code of the device is marked.
            return repository.Get<VideoPinCode>(x => x.DeviceID.Equals(deviceId) && x.Changed).FirstOrDefault() != null;
        }

        public void ResetAllChanged(int deviceId)
        {
            // Loads every code of the device, not only changed ones, and writes them all back
            // after clearing the flag.
            IEnumerable<VideoPinCode> codes = GetAll(deviceId);
            foreach (var code in codes)
            {
                code.Changed = false;
            }

            repository.InsertOrReplaceAll(codes);
        }

        #endregion

        public void Update(VideoPinCode parameter)
        {
            // Saves the given code as it stands, so any Changed flag the caller set is stored with
            // it.
            repository.InsertOrReplace(parameter);
        }
    }
}
