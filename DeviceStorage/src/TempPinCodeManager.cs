/*
 * Keeps a device's temporary pin codes in a SQLite table and converts them to and from the
 * server's JSON. UpdatePinCodes imports server rows and records, per row, whether the device uses
 * the extended pin structure. Each row's Changed flag drives the upload side: IsDataChanged,
 * GetPutOperations and GetPutMultipleOperations read only rows with Changed set, and
 * ResetAllChanged clears the flag for a whole device. Which JSON fields are read on import and
 * written on export depends on the stored ExtendedCode flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ServerConector;
using SQLite;

namespace DeviceStorage
{
    public class TempPinCodeManager: IDbManager, IDbTableManager
    {
        private readonly IRepository<TemporaryPinCode> repository;

        /// <summary>
        /// CreateTable creates the table when it is absent and must run before the repository
        /// issues its first query.
        /// </summary>
        public TempPinCodeManager(SQLiteConnection conn)
        {
            conn.CreateTable<TemporaryPinCode>();
            repository = new Repository<TemporaryPinCode>(conn);
        }

        public void UpdatePinCodes(IEnumerable<TempPincodeJson> codesJson, Device device)
        {
            // Decided once per call from the device, so every row written by one import gets the
            // same ExtendedCode value; later, the first changed row's flag picks the batch
            // endpoint.
            bool isExtended = FWUtils.HasExtendedPinsVpinsStructure(device);
            var codes = new List<TemporaryPinCode>();
            foreach (TempPincodeJson json in codesJson)
            {
                var code = new TemporaryPinCode();
                code.Id = json.Id;
                code.DeviceID = json.DeviceId;
                code.Name = json.Name;
                long pin;
                // A pin that does not parse (empty, non-numeric or outside the long range) leaves
                // pin at 0, which GetFirstEmpty treats as a free slot.
                long.TryParse(json.Pin, out pin);
                code.Pin = pin;
                code.Counter = json.Counter;
                code.Position = json.Position;
				code.TimerMode = json.TimerMode;
                code.Enabled = json.Enabled;
                code.Notify = json.Notify;
				code.RulesWeekend = json.RulesWeekend;
                code.CounterLimit = json.CounterLimit;
                code.TimerLimit = json.TimerLimit;
                // Extended firmware sends the times in StartTime/EndTime and older firmware in
                // TimerStart/TimerEnd; both land in the same columns, and GetJson splits them back
                // out the same way.
                code.TimerStart = isExtended ? json.StartTime : json.TimerStart;
                code.TimerEnd = isExtended ? json.EndTime : json.TimerEnd;
                code.DateStart = json.StartDate;
                code.DateEnd = json.EndDate;
                code.SelectedDays = json.SelectedDays;
                code.Username = json.UserName;
                code.Outputs = json.Outputs;
                code.Antipass = json.AntiPass;
                code.Latch = json.Latch;
                code.MasterCode = json.MasterCode;
                code.FWVersion = device.FirmWare;
                code.ExtendedCode = isExtended;
                codes.Add(code);
            }
            // Written in one call after the whole list is built.
            repository.InsertOrReplaceAll(codes);
        }

        public TemporaryPinCode GetCode(int codeId)
        {
            return repository.Get(x => x.Id.Equals(codeId));
        }

        /// <summary>
        /// Pin 0 marks an unused slot; returns null when every code for the device has a pin.
        /// </summary>
        public TemporaryPinCode GetFirstEmpty(int deviceId)
        {
            return GetAll(deviceId).FirstOrDefault(x => x.Pin == 0);
        }

        public IEnumerable<TemporaryPinCode> GetAll(int deviceId)
        {
            // Copied into a list so callers can change the objects and enumerate them more than
            // once, as ResetAllChanged does.
            return new List<TemporaryPinCode>(repository.Get<TemporaryPinCode>(x => x.DeviceID.Equals(deviceId)));
        }

        public IEnumerable<PutRequestOperation> GetPutOperations(int deviceId)
        {
            var operations = new List<PutRequestOperation>();
            // Builds one request per changed code, addressed by its Id: Id 42 gives
            // "/rest/dev_pin_temp/42/".
            foreach (TemporaryPinCode code in repository.Get<TemporaryPinCode>(x => x.DeviceID.Equals(deviceId) && x.Changed))
            {
                operations.Add(new PutRequestOperation(string.Format("/rest/dev_pin_temp/{0}/", code.Id, code.DeviceID), GetJson(code)));
            }
            return operations;
        }

        /// <summary>
        /// Batches every changed code of the device into at most one request; when nothing has
        /// changed, the returned list is empty.
        /// </summary>
        public IEnumerable<PutMultipleRequestOperation> GetPutMultipleOperations(int deviceId)
        {
            var operations = new List<PutMultipleRequestOperation>();

            var pinCodes = repository.Get<TemporaryPinCode>(x => x.DeviceID.Equals(deviceId) && x.Changed);

            var pinJson = new List<JsonData>();

            if (pinCodes.Count() > 0)
            {
                var extended = pinCodes.ToList()[0];
                // The endpoint follows the first changed row's ExtendedCode: true sends to the pin
                // endpoint, false to the temporary-pin endpoint.
                string endpoint = extended.ExtendedCode ? "/rest/dev_pin/" : string.Format("/rest/dev_pin_temp/", deviceId);

                foreach (var code in pinCodes)
                {
                    pinJson.Add(GetJson(code));
                }

                operations.Add(new PutMultipleRequestOperation(endpoint, pinJson));
            }
            return operations;
        }

        /// <summary>
        /// Mirrors UpdatePinCodes: extended rows send start and end times, dates, anti-pass, latch,
        /// selected days and master code, while other rows send only TimerStart and TimerEnd and
        /// leave the extended fields at their defaults.
        /// </summary>
        private JsonData GetJson(TemporaryPinCode code)
        {
            bool extended = code.ExtendedCode;

            var json = new TempPincodeJson();
            json.Id = code.Id;
            json.DeviceId = code.DeviceID;
            json.Name = code.Name;
            json.Pin = code.Pin.ToString();
            json.Position = code.Position;
            json.Counter = code.Counter;
            json.Enabled = code.Enabled;
            json.Outputs = code.Outputs;
            json.Notify = code.Notify;
            json.CounterLimit = code.CounterLimit;
            json.TimerLimit = code.TimerLimit;
            json.TimerMode = code.TimerMode;
            json.RulesWeekend = code.RulesWeekend;

            if (extended)
            {
                json.StartTime = code.TimerStart;
                json.EndTime = code.TimerEnd;
                json.StartDate = code.DateStart;
                json.EndDate = code.DateEnd;
                json.AntiPass = code.Antipass;
                json.Latch = code.Latch;
                json.SelectedDays = code.SelectedDays;
                json.MasterCode = code.MasterCode;
            }
            else
            {
                json.TimerStart = code.TimerStart;
                json.TimerEnd = code.TimerEnd;
            }

            return json;
        }

        public bool IsDataChanged(int deviceId)
        {
            // True as soon as one changed row exists for the device.
            return repository.Get<TemporaryPinCode>(x => x.DeviceID.Equals(deviceId) && x.Changed).FirstOrDefault() != null;
        }

        /// <summary>
        /// Clears Changed on every row of the device and writes them all back in one call, so
        /// IsDataChanged returns false until a row is marked again.
        /// </summary>
        public void ResetAllChanged(int deviceId)
        {
            var pinCodes = GetAll(deviceId);
            foreach (TemporaryPinCode pinCode in pinCodes)
            {
                pinCode.Changed = false;
            }
            repository.InsertOrReplaceAll(pinCodes);
        }

        /// <summary>
        /// Stores the row as given and does not set Changed itself, so the flag the caller leaves
        /// decides whether the row is uploaded.
        /// </summary>
        public void Update(TemporaryPinCode parameter)
        {
            repository.InsertOrReplace(parameter);
        }
    }
}
