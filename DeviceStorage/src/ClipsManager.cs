/*
 * Maps per-device user clip rows between a SQLite table and the server's UsersJson shape. Server
 * data comes in through UpdateClips, and local edits go in through Update with the Changed flag
 * set by the caller. IsDataChanged and the GetPut builders turn the flagged rows into single or
 * batched PUT requests. ResetAllChanged then clears the flags for the whole device, so later
 * checks report no pending changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ServerConector;
using SQLite;

namespace DeviceStorage
{
    public class ClipsManager : IDbManager, IDbTableManager
    {
        private readonly IRepository<Userclip> repository;

        public Userclip GetClip(int id)
        {
            return repository.Get(x => x.Id.Equals(id));
        }

        public Userclip GetParameter(int position, int deviceId)
        {
            return repository.Get(x => x.Position.Equals(position) && x.DeviceID.Equals(deviceId));
        }

        /// <summary>
        /// A slot counts as free when its phone number is null, empty or the literal "0". Returns
        /// null when every clip of the device has a number.
        /// </summary>
        public Userclip GetFirstEmpty(int deviceId)
        {
            return GetAll(deviceId).FirstOrDefault(x => string.IsNullOrEmpty(x.PhoneNumber) || x.PhoneNumber == "0");
        }

        public IEnumerable<Userclip> GetAll(int deviceId)
        {
            // Copies the query result into a list so that callers, and ResetAllChanged, can
            // enumerate and modify the same objects more than once.
            return new List<Userclip>(repository.Get<Userclip>(c => c.DeviceID.Equals(deviceId)));
        }

        public IEnumerable<PutRequestOperation> GetPutOperations(int deviceId)
        {
            List<PutRequestOperation> output = new List<PutRequestOperation>();
            IEnumerable<Userclip> changedClips = repository.Get<Userclip>(x => x.DeviceID == deviceId && x.Changed);

            foreach (Userclip dbClip in changedClips)
            {
                // Builds one PUT per changed clip, addressed by clip id with the device id as a
                // query string. For example, clip 7 on device 3 goes to
                // /rest/dev_users/7/?device=3.
                output.Add(new PutRequestOperation(String.Format("/rest/dev_users/{0}/?device={1}", dbClip.Id, dbClip.DeviceID),
                                                    GetJson(dbClip)));
            }

            return output;
        }

        public IEnumerable<PutMultipleRequestOperation> GetPutMultipleOperations(int deviceId)
        {
            List<PutMultipleRequestOperation> output = new List<PutMultipleRequestOperation>();
            IEnumerable<Userclip> changedClips = repository.Get<Userclip>(x => x.DeviceID == deviceId && x.Changed);

            var clipsJson = new List<JsonData>();
            foreach (Userclip dbClip in changedClips)
            {
                 clipsJson.Add(GetJson(dbClip));
            }
            // Always yields exactly one batched operation, even when no clip is changed; in that
            // case its body list is empty.
            output.Add(new PutMultipleRequestOperation(String.Format("/rest/dev_users/", deviceId),clipsJson));

            return output;
        }

        private JsonData GetJson(Userclip dbClip)
        {
            UsersJson clipJson = new UsersJson
            {
                Id = dbClip.Id,
                DeviceId = dbClip.DeviceID,
                Position = dbClip.Position,
                Name = dbClip.Name,
                PhoneNumber = dbClip.PhoneNumber,
                Enabled = dbClip.Enabled,
                SmsPermission = dbClip.SmsPermission,
                Notification = dbClip.Notify,
                Outputs = dbClip.Outputs
            };

            return clipJson;
        }

        public bool IsDataChanged(int deviceId)
        {
            return repository.Get<Userclip>(x => x.DeviceID.Equals(deviceId) && x.Changed).FirstOrDefault() != null;
        }

        public void ResetAllChanged(int deviceId)
        {
            // Takes every clip of the device, not only the changed ones, so all of its rows are
            // rewritten with Changed cleared.
            IEnumerable<Userclip> changedClips = GetAll(deviceId);

            foreach (var clip in changedClips)
            {
                clip.Changed = false;
            }
            repository.InsertOrReplaceAll(changedClips);
        }

        public void Update(Userclip parameter)
        {
            // Stores the object as given. Changed is not touched here, so the caller decides
            // whether the clip will be pushed.
            repository.InsertOrReplace(parameter);
        }

        public ClipsManager(SQLiteConnection conn)
        {
            conn.CreateTable<Userclip>();
            repository = new Repository<Userclip>(conn);
        }

        public void UpdateClips(IEnumerable<UsersJson> usersJson)
        {
            List<Userclip> clips = new List<Userclip>();

            foreach (UsersJson cJson in usersJson)
            {
                // Changed is not assigned, so clips built from server data carry whatever initial
                // value Userclip gives it.
                Userclip c = new Userclip
                    {
                        Id = cJson.Id,
                        DeviceID = cJson.DeviceId,
                        Position = cJson.Position,
                        Name = cJson.Name,
                        PhoneNumber = cJson.PhoneNumber,
                        Outputs = cJson.Outputs,
                        Enabled = cJson.Enabled,
                        SmsPermission = cJson.SmsPermission,
                        Notify = cJson.Notification
                    };

                clips.Add(c);
            }

            repository.InsertOrReplaceAll(clips);
        }
    }
}
