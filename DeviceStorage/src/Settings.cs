/*
 * Maps text name/value settings linked to a device through DeviceID, keyed by a nullable
 * auto-incremented Id.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace DeviceStorage
{
  public class Settings
  {
    [PrimaryKey, AutoIncrement]
    public int? Id { set; get; }

    [ForeignKey(typeof(Device))]
    public int DeviceID { set; get; }

    public string Name { set; get; }
    public string Value { set; get; }
    public bool Changed { set; get; }
    public string UrlGroup { set; get; }
  }
}
