/*
 * Four access modes, from disabled through counter, time, and combined.
 */
namespace DeviceStorage
{
    public enum SpinAccessMode
    {
        Disabled=0,
        Counter=1,
        Time=2,
        CounterTime=3
    }
}
