/*
 * Persists per-device settings rows in SQLite and builds the form posts sent from them. Models
 * read rows through GetParameter and save edits with Update after setting Changed. The two post
 * builders gather URL groups that contain changed rows into name-value dictionaries,
 * UpdateFromResponse merges values returned for those groups, and ResetAllChanged clears the
 * flags.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ServerConector;

namespace DeviceStorage
{
    public class SettingsManager : IDbManager
    {
        private IRepository<Settings> repository;

        public SettingsManager(SQLiteConnection conn)
        {
            // Creates the Settings table if it is missing, so the repository can be queried on a
            // fresh database.
            conn.CreateTable<Settings>();
            repository = new Repository<Settings>(conn);
        }

        public bool IsDataChanged(int deviceId)
        {
            return repository.Get<Settings>(x => x.DeviceID.Equals(deviceId) && x.Changed).FirstOrDefault() != null;
        }

        public void ResetAllChanged(int deviceId)
        {
            var unsavedSettings = repository.Get<Settings>(x => x.DeviceID.Equals(deviceId));

            foreach (var setting in unsavedSettings)
            {
                if (setting.Changed)
                {
                    setting.Changed = false;
                    repository.InsertOrReplace(setting);
                }
            }
            
        }

        public IEnumerable<PostSettingsOperation> GetPostResetTimerOperations(int deviceId)
        {
            var toPost = new List<PostSettingsOperation>();
            // This filter keeps only those of the two timer groups that contain at least one
            // changed row.
            var changedSettings = repository.Get<Settings>(x => x.DeviceID.Equals(deviceId)).GroupBy(y => y.UrlGroup)
                .Where(x => (x.Key == "formtimer_tab1" || x.Key == "formtimer_tab2")
                && x.Any(y => y.Changed));

            // Posts nothing unless both timer groups changed; if either group has no changes, the
            // result is empty.
            if (changedSettings.Count() == 2)
            {
                foreach (var group in changedSettings)
                {
                    var dict = new Dictionary<string, string>();

                    foreach (var setting in group)
                    {
                        // Output settings whose names contain "t1out" or "t2out" are posted as
                        // "0". No InsertOrReplace follows, so these objects are not written back
                        // here.
                        if (setting.Name.Contains("t1out") || setting.Name.Contains("t2out"))
                            setting.Value = "0";
                        dict.Add(setting.Name, setting.Value);
                    }
                    toPost.Add(new PostSettingsOperation(group.Key, dict));
                }
            }

            return toPost;
        }

        public IEnumerable<PostSettingsOperation> GetPostOperations(int deviceId)
        {
            var toPost = new List<PostSettingsOperation>();
            var changedSettings = repository.Get<Settings>(x => x.DeviceID.Equals(deviceId)).GroupBy(y => y.UrlGroup);

            foreach (var group in changedSettings)
            {
                // A group with one changed row is posted in full, unchanged rows included. A
                // duplicate name within a group would make Add throw.
                if (group.Any(x => x.Changed))
                {
                    var dict = new Dictionary<string, string>();

                    foreach (var setting in group)
                    {
                        // An empty value for this name is sent as "0" instead of as an empty
                        // field.
                        if(setting.Name == "sinl-wi2e" && setting.Value == "")
                            setting.Value = "0";

                        dict.Add(setting.Name, setting.Value);
                    }
                    toPost.Add(new PostSettingsOperation(group.First().UrlGroup, dict));
                }
            }

            return toPost;
        }
        
        public void Update(Settings settings)
        {
            repository.InsertOrReplace(settings);
        }

        public Settings GetParameter(string name, int deviceId)
        {
            return repository.Get(x => x.Name.Equals(name) && x.DeviceID.Equals(deviceId));
        }

        public void UpdateFromResponse(IEnumerable<PostSettingsResponse> response)
        {
            foreach (var r in response)
            {
                // Rows are matched by device and URL group, so rows with the same name in other
                // groups are left alone.
                var groupSettings = repository.Get<Settings>(x => x.DeviceID.Equals(r.DeviceId)
                                                      && x.UrlGroup.Equals(r.UrlGroup)).ToList();

                foreach (var kv in r.Data)
                {
                    var setting = groupSettings.Find(x => x.Name.Equals(kv.Key));

                    if (setting != null)
                    {
                        setting.Value = kv.Value.ToString();
                    }
                    else
                    {
                        // A name in the response that has no local row becomes a new row in that
                        // group. Changed is not set in either branch.
                        setting = new Settings();
                        setting.DeviceID = r.DeviceId;
                        setting.Name = kv.Key;
                        setting.Value = kv.Value.ToString();
                        setting.UrlGroup = r.UrlGroup;
                    }

                    repository.InsertOrReplace(setting);
                }
            }
        }
    }
}
