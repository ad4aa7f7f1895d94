/*
 * Mirrors per-device intercom groups between a SQLite table and IntercomGroupJson records.
 * UpdateGroups loads server records, and Update stores local edits. IsDataChanged checks the
 * Changed flag on those edits, and the GetPut builders turn flagged rows into PUT requests.
 * ResetAllChanged clears the flags for a device. GetJsonObjList serializes every group of a device
 * regardless of the flag, using the same field mapping as GetJson.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ServerConector;
using SQLite;

namespace DeviceStorage
{
    public class IntercomGroupManager : IDbManager, IDbTableManager
    {
        private readonly IRepository<IntercomGroup> repository;

        public IEnumerable<IntercomGroup> GetAll(int deviceId)
        {
            // Materialized into a list so ResetAllChanged can modify these same instances and then
            // write them back.
            return new List<IntercomGroup>(repository.Get<IntercomGroup>(d => d.deviceId.Equals(deviceId)));
        }

        public IEnumerable<JsonData> GetJsonObjList(int deviceId)
        {
            // Unlike the PUT builders, this takes all groups of the device, whether changed or
            // not.
            IEnumerable<IntercomGroup> groupsDb = repository.Get<IntercomGroup>(x => x.deviceId.Equals(deviceId));
            List<JsonData> output = new List<JsonData>();

            foreach (IntercomGroup dbG in groupsDb)
            {
                IntercomGroupJson gJson = new IntercomGroupJson
                    {
                        Id = dbG.Id,
                        DeviceId = dbG.deviceId,
                        Position = dbG.Position,
                        UserName = dbG.Name,
                        AppartmentNumber = dbG.Appartment,
                        Delay = dbG.Delay,
                        PhoneNumber1 = dbG.Phone1,
                        PhoneNumber2 = dbG.Phone2,
                        PhoneNumber3 = dbG.Phone3,
                        DriveOutput = dbG.Output
                    };
                output.Add(gJson);
            }

            return output;
        }

        public bool IsDataChanged(int deviceId)
        {
            // True as soon as at least one flagged group exists for the device.
            return repository.Get<IntercomGroup>(x => x.deviceId.Equals(deviceId) && x.Changed).FirstOrDefault() != null;
        }

        public void ResetAllChanged(int deviceId)
        {
            IEnumerable<IntercomGroup> groupsDb = GetAll(deviceId);

            foreach (var g in groupsDb)
            {
                g.Changed = false;
            }
            // Writes back every group of the device, so the flag is cleared even on rows that were
            // already unchanged.
            repository.InsertOrReplaceAll(groupsDb);
        }

        public void Update(IntercomGroup parameter)
        {
            // The object is stored as passed; setting Changed is up to the caller.
            repository.InsertOrReplace(parameter);
        }

        public IntercomGroupManager(SQLiteConnection conn)
        {
            conn.CreateTable<IntercomGroup>();
            repository = new Repository<IntercomGroup>(conn);
        }

        public IEnumerable<PutRequestOperation> GetPutOperations(int deviceId)
        {
            // Builds one PUT per changed group, keyed only by group id with no device query. For
            // example, group 12 goes to /rest/dev_intercom_lcd/12/.
            return repository.Get<IntercomGroup>(x => x.deviceId == deviceId && x.Changed)
                .Select(g => new PutRequestOperation(String.Format("/rest/dev_intercom_lcd/{0}/", g.Id), GetJson(g))).ToList();
        }

        public IEnumerable<PutMultipleRequestOperation> GetPutMultipleOperations(int deviceId)
        {
            List<PutMultipleRequestOperation> output = new List<PutMultipleRequestOperation>();
            IEnumerable<IntercomGroup> changedGroups = repository.Get<IntercomGroup>(x => x.deviceId == deviceId && x.Changed);
            var groupsJson = new List<JsonData>();
            foreach (IntercomGroup dbG in changedGroups)
            {
                groupsJson.Add(GetJson(dbG));
            }
            // Exactly one batched operation is returned even when nothing is flagged; it then
            // carries an empty list.
            output.Add(new PutMultipleRequestOperation("/rest/dev_intercom_lcd/",groupsJson ));

            return output;
        }

        private JsonData GetJson(IntercomGroup dbG)
        {
            IntercomGroupJson gJson = new IntercomGroupJson
            {
                Id = dbG.Id,
                DeviceId = dbG.deviceId,
                Position = dbG.Position,
                UserName = dbG.Name,
                AppartmentNumber = dbG.Appartment,
                Delay = dbG.Delay,
                PhoneNumber1 = dbG.Phone1,
                PhoneNumber2 = dbG.Phone2,
                PhoneNumber3 = dbG.Phone3,
                DriveOutput = dbG.Output
            };
            return gJson;
        }

        public void UpdateGroups(IEnumerable<IntercomGroupJson> groupsJson)
        {
            List<IntercomGroup> groups = new List<IntercomGroup>();

            foreach (var gJson in groupsJson)
            {
                // Changed is not set, so groups loaded from the server keep the initial value
                // IntercomGroup gives it.
                var g = new IntercomGroup
                    {
                        Id = gJson.Id,
                        deviceId = gJson.DeviceId,
                        Position = gJson.Position,
                        Name = gJson.UserName,
                        Appartment = gJson.AppartmentNumber ?? gJson.Position,
                        Delay = gJson.Delay,
                        Phone1 = gJson.PhoneNumber1,
                        Phone2 = gJson.PhoneNumber2,
                        Phone3 = gJson.PhoneNumber3,
                        Output = gJson.DriveOutput
                    };

                groups.Add(g);
            }

            repository.InsertOrReplaceAll(groups);
        }
    }
}
