/*
 * Maps timer entries per device, each with a TimerNo, a DayId and from/to times stored as text.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace DeviceStorage
{
  public class Timer
  {
    [PrimaryKey, AutoIncrement]
    public int Id { set; get; }

    [ForeignKey(typeof(Device))]
    public int DeviceID { set; get; }
    public int Position { set; get; }
    public int TimerNo { set; get; }
    public int DayId { set; get; }
    public string TimerFrom { set; get; }
    public string TimerTo { set; get; }
    public bool Changed { set; get; }
  }
}
