/*
 * Maps intercom buttons per device: five phone number and user name pairs in fixed numbered
 * columns, plus delay, extension and work-time integers.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace DeviceStorage
{
  public class IntercomButton
  {
    [PrimaryKey, AutoIncrement]
    public int Id { set; get; }
    [ForeignKey(typeof(Device))]
    public int DeviceID { set; get; }
    public int Position { set; get; }
    /// <summary>
    /// Each of the five slots is its own column, so a sixth slot needs a new column pair.
    /// </summary>
    public string PhoneNumber1 { set; get; }
    public string PhoneNumber2 { set; get; }
    public string PhoneNumber3 { set; get; }
    public string PhoneNumber4 { set; get; }
    public string PhoneNumber5 { set; get; }
    public string UserName1 { set; get; }
    public string UserName2 { set; get; }
    public string UserName3 { set; get; }
    public string UserName4 { set; get; }
    public string UserName5 { set; get; }
    public int DelayBetweenCalls { set; get; }
    public int ExtensionNo { set; get; }
    public int ExtensionNoDelay { set; get; }
    public int WorkTimeStart { set; get; }
    public int WorkTimeEnd { set; get; }
    public bool Changed { set; get; }
  }
}
