/*
 * Maps a SQLite table of administrator entries, each with a phone number, a name, a control mode
 * and boolean columns, keyed by an auto-incremented Id.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace DeviceStorage
{
  public class Administrator
  {
    [PrimaryKey, AutoIncrement]
    public int Id { set; get; }
    /// <summary>
    /// DeviceId refers to Device's primary key; Device has no property that lists these rows, so
    /// they are found through this column.
    /// </summary>
    [ForeignKey(typeof(Device))]
    public int DeviceId { set; get; }
    public int Position { set; get; }
    public string PhoneNumber { set; get; }
    public string UserName { set; get; }
    public string ControlMode { set; get; }
    public bool Input1 { set; get; }
    public bool Input2 { set; get; }
    public bool Input3 { set; get; }
    public bool Input4 { set; get; }
    public bool PeriodicTest { set; get; }
    public bool LowCreditAlert { set; get; }
    public bool UnauthorizedCall { set; get; }
    public bool PowerDown { set; get; }
    public bool BatteryLow { set; get; }
    public bool TamperSwitch { set; get; }
    public bool SystemArmDisarm { set; get; }
    public bool LogFull { set; get; }
    public bool Changed { set; get; }
    public bool Notify { set; get; }
    public bool Temperature { set; get; }
  }
}
