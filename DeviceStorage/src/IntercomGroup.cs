/*
 * Maps intercom groups per device, each with three phone columns, an output, an Appartment number,
 * a delay and a name.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace DeviceStorage
{
  public class IntercomGroup
  {
    public bool Changed { get; set; }
    [PrimaryKey, AutoIncrement]
    public int Id { set; get; }
    /// <summary>
    /// Lower-case deviceId becomes the column name, unlike DeviceID elsewhere.
    /// </summary>
    [ForeignKey(typeof(Device))]
    public int deviceId { set; get; }
    public int Position { set; get; }
    public string Phone1 { set; get; }
    public string Phone2 { set; get; }
    public string Phone3 { set; get; }
    public int Output { set; get; }
    public int Appartment { set; get; }
    public int Delay { set; get; }
    public string Name { set; get; }
  }
}
