/*
 * Maps a direct-control entry for one output of a named device, with on/off button names, a
 * nullable LastCommand and a timestamp.
 */
using SQLite;

namespace DeviceStorage
{
  public class DirectControl
  {
    [PrimaryKey, AutoIncrement]
    public int? Id { get; set; }
    public int Output { get; set; }
    public string DeviceName { get; set; }
    public string Module { get; set; }
    public string ButtonONName { get; set; }
    public string ButtonOFFName { get; set; }
    public int? LastCommand { get; set; }

    public long LastCommandTimeStamp { get; set; }
  }
}
