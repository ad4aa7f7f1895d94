/*
 * Stores device pin codes in a SQLite table and moves them between that table and server JSON.
 * Incoming server data enters through UpdatePinCodes, which parses each pin string and tags every
 * row with the given table number. Local edits are marked by the Changed flag on each row, and the
 * outgoing methods read only flagged rows for a device and turn them into JSON, either as one PUT
 * per code or as one bulk operation per table. ResetAllChanged clears the flags for a device,
 * after which the outgoing methods yield nothing for it until rows are flagged again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using DeviceStorage;
using ServerConector;

namespace DeviceStorage
{
    public class PinCodeManager : IDbManager, IDbTableManager
    {
        /// <summary>
        /// Built in the constructor over the same connection the table was created on; every query
        /// and write of this class goes through it.
        /// </summary>
        private readonly IRepository<PinCode> repository;

        /// <summary>
        /// Builds the same JSON as GetJson for each Changed row of the device, across all table
        /// numbers; returns an empty list when nothing is flagged.
        /// </summary>
        public IEnumerable<JsonData> GetJsonObjList(int deviceId)
        {
            var changedParameters = new List<JsonData>();
            var dbParameters = repository.Get<PinCode>(x => (x.DeviceID.Equals(deviceId)) && x.Changed);

            foreach (var dbPin in dbParameters)
            {
                var pinJson = new ServerConector.PinCodeJson();
                pinJson.Id = dbPin.Id;
                pinJson.DeviceId = dbPin.DeviceID;
                pinJson.Name = dbPin.Name;
                pinJson.Outputs = dbPin.Outputs;
                // The pin is held as a number in the database but sent as text, so 1234 becomes
                // "1234".
                pinJson.Pin = dbPin.Pin.ToString();
                pinJson.Notify = dbPin.Notify;
                pinJson.Enabled = dbPin.Enabled;
                pinJson.Position = dbPin.Position;

                changedParameters.Add(pinJson);
            }
            return changedParameters;
        }

        public IEnumerable<PinCode> GetAll(int deviceId)
        {
            // All rows of the device, whatever their Changed flag or table number.
            return new List<PinCode>(repository.Get<PinCode>(c => c.DeviceID.Equals(deviceId)));
        }

        public bool IsDataChanged(int deviceId)
        {
            // True when at least one row of the device has Changed set, the same filter
            // GetPutOperations uses.
            var firstParam = repository.Get<PinCode>(x => (x.DeviceID.Equals(deviceId)) && x.Changed).FirstOrDefault();
            return firstParam != null ? true : false;
        }

        public PinCode GetFirstEmpty(int deviceId)
        {
            // A pin of 0 marks a free slot; the result is null when every row of the device holds
            // a nonzero pin.
            return GetAll(deviceId).FirstOrDefault(x => x.Pin == 0);
        }

        public void ResetAllChanged(int deviceId)
        {
            // Every row of the device is written back, not only those that were flagged, in one
            // InsertOrReplaceAll call.
            var allParameters = GetAll(deviceId);
            foreach (var parameter in allParameters)
            {
                parameter.Changed = false;
            }
            repository.InsertOrReplaceAll(allParameters);
        }

        /// <summary>
        /// CreateTable runs before the repository is built so the table exists before any query;
        /// sqlite-net leaves an existing table in place.
        /// </summary>
        public PinCodeManager(SQLiteConnection conn)
        {
            conn.CreateTable<PinCode>();
            repository = new Repository<PinCode> (conn);
        }

        public IList<PinCode> GetPinCodes(int[] range)
        {
            // range[0] and range[1] are inclusive bounds on Position, so {1, 10} returns positions
            // 1 through 10; rows of every device and table match, and an array shorter than two
            // throws.
            return new List<PinCode>(repository.Get<PinCode>(c => c.Position >= range[0] && c.Position <= range[1]));
        }

        public PinCode GetCode(int codeId)
        {
            // Looks up by Id through a predicate; sqlite-net returns null when no row matches.
            return repository.Get(x => x.Id.Equals(codeId));
        }

        public void Update(PinCode parameter)
        {
            // Replaces the row with the same primary key or inserts it; the caller decides whether
            // Changed is set.
            repository.InsertOrReplace(parameter);
        }

        public IEnumerable<JsonData> GetChangedCodes(int tableNo, int deviceId)
        {
            var changedParameters = new List<JsonData>();
            // Unlike GetJsonObjList this also filters by TableNo, so each result feeds one bulk
            // request for that table.
            var dbPins = repository.Get<PinCode>(x => (x.DeviceID.Equals(deviceId)) && x.Changed && x.TableNo == tableNo);

            foreach (var dbPin in dbPins)
            {
                changedParameters.Add(GetJson(dbPin));
            }            
            return changedParameters;
        }

        public IEnumerable<PutRequestOperation> GetPutOperations(int deviceId)
        {
            var putOperations = new List<PutRequestOperation>();
            foreach (var dbParameter in repository.Get<PinCode>(x => (x.DeviceID.Equals(deviceId)) && x.Changed))
            {
                var tableNo = dbParameter.TableNo;                
                // The table number picks the endpoint, so TableNo 2 and Id 7 give
                // "/rest/dev_pin2/7/", one PUT per changed code.
                putOperations.Add(new PutRequestOperation($"/rest/dev_pin{tableNo}/{dbParameter.Id}/", GetJson(dbParameter)));
            }
            return putOperations;
        }

        public IEnumerable<PutMultipleRequestOperation> GetPutMultipleOperations(int deviceId)
        {
            var putOperations = new List<PutMultipleRequestOperation>();            
            // Always yields exactly two operations, for tables 1 and 2, even when a table has no
            // changed codes and its list is empty.
            putOperations.Add(new PutMultipleRequestOperation($"/rest/dev_pin{1}/", GetChangedCodes(1, deviceId)));
            putOperations.Add(new PutMultipleRequestOperation($"/rest/dev_pin{2}/", GetChangedCodes(2, deviceId)));
            return putOperations;
        }

        private ServerConector.JsonData GetJson(PinCode dbPin)
        {
            var pinJson = new ServerConector.PinCodeJson();
            pinJson.Id = dbPin.Id;
            pinJson.DeviceId = dbPin.DeviceID;
            pinJson.Name = dbPin.Name;
            pinJson.Outputs = dbPin.Outputs;
            pinJson.Pin = dbPin.Pin.ToString();
            pinJson.Notify = dbPin.Notify;
            pinJson.Enabled = dbPin.Enabled;
            pinJson.Position = dbPin.Position;
            return pinJson;
        }

        public void UpdatePinCodes(IEnumerable<PinCodeJson> codesJson, int tableNum)
        {
            var pinCodes = new List<PinCode>();
            foreach (var pinJson in codesJson)
            {
                long pinValue;
                // When the text is null or not a number, TryParse leaves pinValue at 0, which
                // GetFirstEmpty then treats as a free slot.
                Int64.TryParse(pinJson.Pin, out pinValue);
                // TableNo comes from tableNum, so every code passed in one call lands in the same
                // table.
                var pin = new PinCode
                {
                    Id = pinJson.Id,
                    DeviceID = pinJson.DeviceId,
                    Name = pinJson.Name,
                    Outputs = pinJson.Outputs,
                    Pin = pinValue, 
                    Notify = pinJson.Notify,
                    Enabled = pinJson.Enabled,
                    Position = pinJson.Position,
                    TableNo = tableNum
                };
                pinCodes.Add (pin);
            }
            // All codes are saved in one InsertOrReplaceAll call, which commits them together or
            // rolls back on failure.
            repository.InsertOrReplaceAll(pinCodes);
        }
    }
}
