/*
 * Plain holder for one log entry with no SQLite attributes; OutputState may be true, false or
 * null.
 */
namespace DeviceStorage
{
  public class DeviceLogEvent
  {
    public string Output { get; set; }
    public string EventName { get; set; }
    public string Time { get; set; }
    public string User { get; set; }
    public string ExtraInfo { get; set; }
    public bool? OutputState { get; set; }
  }
}
