/*
 * Maps user rows per device, each holding a phone number, a name, an Outputs string and the flags
 * Enabled, Notify, Changed and SmsPermission, keyed by auto-incremented Id.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace DeviceStorage
{
  public class Userclip
  {
    [PrimaryKey, AutoIncrement]
    public int Id { set; get; }

    [ForeignKey(typeof(Device))]
    public int DeviceID { set; get; }

    public int Position { set; get; }
    public string PhoneNumber { get; set; }
    public string Name { get; set; }
    public string Outputs { get; set; }
    public bool Enabled { get; set; }
    public bool Changed { get; set; }
    public bool Notify { get; set; }
    public bool SmsPermission { get; set; }
  }
}
