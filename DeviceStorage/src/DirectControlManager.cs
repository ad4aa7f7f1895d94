/*
 * Keeps one DirectControl row per device name, module and output in SQLite, reading it by those
 * three fields and saving it by insert-or-replace through a generic repository.
 */
using SQLite;

namespace DeviceStorage
{
    public class DirectControlManager
    {
        private readonly IRepository<DirectControl> repository;

        public DirectControlManager(SQLiteConnection conn)
        {
            // The table is created before the repository is built, so the first Get or Update
            // finds it.
            conn.CreateTable<DirectControl>();
            repository = new Repository<DirectControl>(conn);
        }

        public DirectControl Get(string deviceName, string module, int output)
        {
            return repository.Get(x => x.DeviceName == deviceName && x.Module == module && x.Output == output);
        }

        public void Update(DirectControl control)
        {
            repository.InsertOrReplace(control);
        }
    }
}
