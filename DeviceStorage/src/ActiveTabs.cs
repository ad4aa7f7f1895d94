/*
 * Maps one SQLite row of tab on/off flags for a device. Every flag column is NOT NULL, and
 * DeviceManager fills all of them from a tab string or sets them all true, then links the row from
 * Device.ActiveTabsID.
 */
using SQLite;

namespace DeviceStorage
{
  public class ActiveTabs
  {
    /// <summary>
    /// ID is not auto-incremented; DeviceManager sets it to the owning device's ID, so each device
    /// has at most one row, which InsertOrReplace overwrites.
    /// </summary>
    [PrimaryKey]
    public int ID { set; get; }
    [NotNull]
    public bool Admins { set; get; }
    [NotNull]
    public bool Intercom { set; get; }
    [NotNull]
    public bool ServiceButton { set; get; }
    [NotNull]
    public bool PinAccess { set; get; }
    [NotNull]
    public bool TempPinAccess { set; get; }
    [NotNull]
    public bool VideoPinAccess { set; get; }
    [NotNull]
    public bool Users { set; get; }
    [NotNull]
    public bool Outputs { set; get; }
    [NotNull]
    public bool Inputs { set; get; }
    [NotNull]
    public bool DigitInterface { set; get; }
    [NotNull]
    public bool Torsaria { set; get; }
    [NotNull]
    public bool Misc { set; get; }
    [NotNull]
    public bool IpConfig { set; get; }
    [NotNull]
    public bool TempManagement { set; get; }
    [NotNull]
    public bool Timer { set; get; }
    [NotNull]
    public bool General { set; get; }
    [NotNull]
    public bool EventLog { set; get; }
    [NotNull]
    public bool SysManagement { set; get; }
    [NotNull]
    public bool CommsLog { set; get; }
  }
}
