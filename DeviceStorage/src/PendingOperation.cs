/*
 * Holds at most one pending operation per device, since DeviceId is the primary key.
 */
using SQLite;

namespace DeviceStorage
{
  public class PendingOperation
  {
    [PrimaryKey]
    public int DeviceId { get; set; }
    public int HwOperation { get; set; }
    public bool Finished { get; set; }
  }
}
