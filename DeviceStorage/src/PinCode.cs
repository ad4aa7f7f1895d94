/*
 * Maps PIN codes per device, each with a Position, a numeric Pin, an Outputs string and Enabled,
 * Notify and Changed flags.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace DeviceStorage
{
  public class PinCode
  {
    [PrimaryKey, AutoIncrement]
    public int Id { set; get; }

    [ForeignKey(typeof(Device))]
    public int DeviceID { set; get; }
    public int Position { set; get; }

    /// <summary>
    /// A long here, while VideoPinCode keeps Pin as text.
    /// </summary>
    public long Pin { set; get; }
    public string Name { set; get; }
    public string Outputs { set; get; }
    public bool Notify { set; get; }
    public bool Enabled { set; get; }
    public bool Changed { set; get; }
    public int TableNo { set; get; }
  }
}
