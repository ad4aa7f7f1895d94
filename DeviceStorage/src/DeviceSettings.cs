/*
 * Table rows for per-device settings stored with SQLite. Each row has an auto-increment Id, a
 * foreign key to its Device and a Changed flag, and the subclasses add their own string columns.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace DeviceStorage
{
    public class DeviceSettings
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [ForeignKey(typeof(Device))]
        public int DeviceID { get; set; }

        public bool Changed { get; set; }
    }

    public class UsersSettings : DeviceSettings
    {
        public string Clpou { get; set; }
        public string Clpen { get; set; }
    }

    public class AdminSettings : DeviceSettings
    {
        public string Sl { get; set; }
        public string Tstt { get; set; }
        public string Tst { get; set; }
        public string Adf { get; set; }
    }
}
