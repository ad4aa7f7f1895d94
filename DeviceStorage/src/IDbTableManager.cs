/*
 * Builds the PUT requests that send a device's stored records to the server.
 */
using System.Collections.Generic;

using ServerConector;

namespace DeviceStorage
{
    public interface IDbTableManager
    {
        IEnumerable<PutRequestOperation> GetPutOperations(int deviceId);
        IEnumerable<PutMultipleRequestOperation>GetPutMultipleOperations(int deviceId);
    }
}
