/*
 * Integer codes for a timer's date or time mode, an SPIN time range kind and an SPass code's
 * access rule.
 */
namespace DeviceStorage
{
    public enum TimerMode
    {
        Date = 0,
        Time = 1
    }

    public enum SPinTimeRangeModes
    {
        Calendar = 0,
        Daily = 1
    }

    public enum SPassCodeAccessModes
    {
        NoAccess = 0,
        OpTimes = 1,
        Timer = 2,
        Timer_And_Counter = 3
    }
}
