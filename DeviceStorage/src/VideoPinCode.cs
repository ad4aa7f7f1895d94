/*
 * Maps video PIN codes per device. The counter, timer, date, day and flag columns match
 * TemporaryPinCode, but Pin is text and there is no MasterCode column.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace DeviceStorage
{
  public class VideoPinCode
  {
    [PrimaryKey, AutoIncrement]
    public int Id { set; get; }
    [ForeignKey(typeof(Device))]
    public int DeviceID { set; get; }
    public int Position { set; get; }
    public int Counter { set; get; }
    public int TimerMode { set; get; }
    /// <summary>
    /// As a string, Pin keeps leading zeros and any non-digit characters exactly as given.
    /// </summary>
    public string Pin { set; get; }
    public string Name { set; get; }
    public string Outputs { set; get; }
    public string TimerStart { set; get; }
    public string TimerEnd { set; get; }
    public string DateStart { set; get; }
    public string DateEnd { set; get; }
    public string SelectedDays { set; get; }
    public string Username { set; get; }
    public bool Changed { set; get; }
    public bool Notify { set; get; }
    public bool Enabled { set; get; }
    public bool CounterLimit { set; get; }
    public bool TimerLimit { set; get; }
    public bool RulesWeekend { set; get; }
    public bool Antipass { get; set; }
    public bool Latch { get; set; }
    public string FWVersion { get; set; }
    public bool ExtendedCode { get; set; }
  }
}
