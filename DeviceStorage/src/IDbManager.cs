/*
 * Reports and clears the per-device changed state of stored records.
 */
namespace DeviceStorage
{
    public interface IDbManager{
        void ResetAllChanged(int deviceId);
        bool IsDataChanged(int deviceId);
    }
}
