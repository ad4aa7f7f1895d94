/*
 * Keeps administrator rows for each device in a SQLite table and converts them to and from the
 * server's JSON form. Rows carry a Changed flag, and the JSON list and both put builders read only
 * the flagged rows of a device. ResetAllChanged clears the flag on every row of that device, so
 * put operations must be built before the reset or the pending changes are no longer found.
 * UpdateAdministrators works in the other direction, turning server JSON into rows and writing
 * them in one batch.
 */
using System.Collections.Generic;
using System.Linq;
using ServerConector;
using SQLite;

namespace DeviceStorage
{
    public class AdministratorManager : IDbManager, IDbTableManager
    {
        /// <summary>
        /// Every read and write goes through this repository, which is built over the connection
        /// given to the constructor.
        /// </summary>
        private readonly IRepository<Administrator> repository;
        #region Json
        public IEnumerable<JsonData> GetJsonObjList(int deviceId)
        {
            var jsonAdmins = new List<JsonData>();
            // Only flagged rows of this device are exported, so after ResetAllChanged the list
            // stays empty until a row is flagged again.
            foreach (var admin in repository.Get<Administrator>(x => x.DeviceId.Equals(deviceId) && x.Changed))
            {
                // Same mapping as GetJson. SystemArmDisarm becomes SystemOnOff and ControlMode
                // becomes Control, so a new field must be added here, in GetJson and in
                // UpdateAdministrators.
                var adminJson = new AdminJson
                {
                    Id = admin.Id,
                    DeviceId = admin.DeviceId,
                    Position = admin.Position,
                    UserName = admin.UserName,
                    PhoneNumber = admin.PhoneNumber,
                    Input1 = admin.Input1,
                    Input2 = admin.Input2, 
                    Input3 = admin.Input3,
                    Input4 = admin.Input4,
                    SystemOnOff = admin.SystemArmDisarm,
                    TamperSwitch = admin.TamperSwitch,
                    BatteryLow = admin.BatteryLow,
                    PowerDown = admin.PowerDown,
                    Control = admin.ControlMode,
                    LogFull = admin.LogFull, 
                    LowCreditAlert = admin.LowCreditAlert, 
                    PeriodicTest = admin.PeriodicTest, 
                    UnauthorizedCall = admin.UnauthorizedCall, 
                    Notify = admin.Notify, 
                    Temperature = admin.Temperature,
                };
                jsonAdmins.Add(adminJson);
            }
            return jsonAdmins;
        }

        /// <summary>
        /// Builds the payload for one row, and both put builders use it.
        /// </summary>
        private JsonData GetJson(Administrator dbAdmin)
        {
            var adminJson = new AdminJson
            {
                Id = dbAdmin.Id,
                DeviceId = dbAdmin.DeviceId,
                Position = dbAdmin.Position,
                UserName = dbAdmin.UserName,
                PhoneNumber = dbAdmin.PhoneNumber,
                Input1 = dbAdmin.Input1,
                Input2 = dbAdmin.Input2, 
                Input3 = dbAdmin.Input3, 
                Input4 = dbAdmin.Input4, 
                SystemOnOff = dbAdmin.SystemArmDisarm, 
                TamperSwitch = dbAdmin.TamperSwitch, 
                BatteryLow = dbAdmin.BatteryLow, 
                PowerDown = dbAdmin.PowerDown, 
                Control = dbAdmin.ControlMode,
                LogFull = dbAdmin.LogFull,
                LowCreditAlert = dbAdmin.LowCreditAlert,
                PeriodicTest = dbAdmin.PeriodicTest,
                UnauthorizedCall = dbAdmin.UnauthorizedCall,
                Notify = dbAdmin.Notify,
                Temperature = dbAdmin.Temperature
            };
            return adminJson;
        }
        #endregion
        public IEnumerable<Administrator> GetAll(int deviceId)
        {
            // The results are copied into a list, which gives ResetAllChanged a fixed set of
            // instances to edit and then write back.
            return new List<Administrator>(repository.Get<Administrator>(c => c.DeviceId.Equals(deviceId)));
        }

        public bool IsDataChanged(int deviceId)
        {
            // Stops at the first flagged row instead of reading them all.
            return repository.Get<Administrator>(x => x.DeviceId.Equals(deviceId) && x.Changed).FirstOrDefault() != null;
        }

        public void ResetAllChanged(int deviceId)
        {
            var admins = GetAll(deviceId);
            foreach (var admin in admins)
            {
                admin.Changed = false;
            }
            // Unflagged rows are written back too, so every row of the device ends with Changed
            // false.
            repository.InsertOrReplaceAll(admins);
        }

        public AdministratorManager(SQLiteConnection conn)
        {
            // The table is created before the repository is built, so later queries on a new
            // database find it.
            conn.CreateTable<Administrator>();
            repository = new Repository<Administrator>(conn);
        }

        #region DbSyncher specific
        public IEnumerable<PutRequestOperation> GetPutOperations(int deviceId)
        {
            var putOperations = new List<PutRequestOperation>();

            foreach (var admin in repository.Get<Administrator>(x => x.DeviceId.Equals(deviceId) && x.Changed))
            {
                // Builds one put for each changed row. For an admin with Id 5 on device 2 the path
                // is /rest/dev_admin/5/?device=2.
                putOperations.Add(new PutRequestOperation(string.Format("/rest/dev_admin/{0}/?device={1}", admin.Id, admin.DeviceId),
                    GetJson(admin)));
            }

            return putOperations;
        }

        public IEnumerable<PutMultipleRequestOperation> GetPutMultipleOperations(int deviceId)
        {
            var putOperations = new List<PutMultipleRequestOperation>();
            var changedAdmins = repository.Get<Administrator>(x => x.DeviceId.Equals(deviceId) && x.Changed);
            var jsonAdmins = new List<JsonData>();
            foreach (var admin in changedAdmins)
            {
                jsonAdmins.Add(GetJson(admin));
            }
            // Exactly one operation is returned, with every changed row as its payload. If nothing
            // is flagged, the payload is empty but the operation is still added.
            putOperations.Add(new PutMultipleRequestOperation(string.Format("/rest/dev_admin/", deviceId), jsonAdmins));
            return putOperations;
        }
        #endregion

        public Administrator GetParameter(int position, int deviceId)
        {
            // Selects the row by its Position within the device, not by Id.
            return repository.Get(x => x.Position.Equals(position) && x.DeviceId.Equals(deviceId));
        }

        public void Update(Administrator parameter)
        {
            // The row is stored as given, Changed flag included, so the caller decides whether the
            // put builders will pick it up.
            repository.InsertOrReplace(parameter);
        }

        public void UpdateAdministrators(IEnumerable<AdminJson> adminsJson)
        {
            var admins = new List<Administrator>();
            foreach (var adminJson in adminsJson)
            {
                // Changed is not taken from the JSON.
                var admin = new Administrator
                {
                    Id = adminJson.Id,
                    DeviceId = adminJson.DeviceId,
                    Position = adminJson.Position,
                    UserName = adminJson.UserName,
                    PhoneNumber = adminJson.PhoneNumber,
                    Input1 = adminJson.Input1,
                    Input2 = adminJson.Input2,
                    Input3 = adminJson.Input3,
                    Input4 = adminJson.Input4,
                    ControlMode = adminJson.Control, 
                    PowerDown = adminJson.PowerDown, 
                    BatteryLow = adminJson.BatteryLow, 
                    SystemArmDisarm = adminJson.SystemOnOff, 
                    TamperSwitch = adminJson.TamperSwitch,
                    LogFull = adminJson.LogFull,
                    LowCreditAlert = adminJson.LowCreditAlert,
                    PeriodicTest = adminJson.PeriodicTest,
                    UnauthorizedCall = adminJson.UnauthorizedCall,
                    Notify = adminJson.Notify,
                    Temperature = adminJson.Temperature,
                };
                admins.Add(admin);
            }
            repository.InsertOrReplaceAll(admins);
        }
    }
}
