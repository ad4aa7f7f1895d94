/*
 * Keeps a local SQLite table of APN providers that can be listed by name, looked up by id, or
 * replaced wholesale from server JSON records. The constructor creates the table before any query
 * runs. UpdateApns empties the table before it inserts the newly parsed set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ServerConector;
using SQLite;

namespace DeviceStorage
{
    public class ApnManager
    {
        private readonly IRepository<ApnProvider> repository;

        public ApnManager(SQLiteConnection conn)
        {
            conn.CreateTable<ApnProvider>();
            repository = new Repository<ApnProvider>(conn);
        }

        public IList<ApnProvider> GetApns()
        {
            return new List<ApnProvider>(repository.GetAll()).OrderBy(x => x.Name).ToList();
        }

        public ApnProvider GetApn(int id)
        {
            return repository.Get(x => x.Id.Equals(id));
        }

        public void UpdateApns(IEnumerable<ApnJson> apnsJson)
        {
            repository.DeleteAll<ApnProvider>();
            List<ApnProvider> newApns = new List<ApnProvider>();

            foreach (var apnJson in apnsJson)
            {
                ApnProvider apn = new ApnProvider();
                try
                {
                    apn.Id = apnJson.Id;
                    apn.Name = apnJson.Name;
                    // Each Domains string must parse as a byte. A value outside 0–255, a
                    // non-numeric text or a null Domains list throws, and the catch drops only
                    // that provider. For example, ["10","300"] skips that provider while the rest
                    // are still stored.
                    apn.Domains = apnJson.Domains.Select(byte.Parse).ToArray();
                    newApns.Add(apn);
                }
                catch (Exception ex) when (ex is ArgumentNullException || ex is FormatException || ex is OverflowException)
                {
                    continue;
                }
            }

            repository.InsertOrReplaceAll(newApns);
        }
    }
}
