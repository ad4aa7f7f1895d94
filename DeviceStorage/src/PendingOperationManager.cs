/*
 * Keeps PendingOperation rows in SQLite and creates their table on construction. Save inserts or
 * replaces a row, Update changes Finished only on a row that already exists for the device, and
 * Get and Exists look at the first stored row.
 */
using System.Linq;
using SQLite;

namespace DeviceStorage
{
	public class PendingOperationManager
	{
		private readonly IRepository<PendingOperation> repository;

		public PendingOperationManager(SQLiteConnection conn)
		{
			conn.CreateTable<PendingOperation>();
			repository = new Repository<PendingOperation>(conn);
		}

		public PendingOperation Get()
		{
			// Loads every row before taking the first one, and returns null when the table is
			// empty.
			return repository.Get<PendingOperation>().ToList().FirstOrDefault();
		}

		public void Save(int deviceId, int hwOperation, bool finished = false)
		{
			var pendingOperation = new PendingOperation
			{
				DeviceId = deviceId,
				HwOperation = hwOperation,
				Finished = finished
			};
			repository.InsertOrReplace(pendingOperation);
		}

		public void Update(int deviceId, bool finished)
		{
			var device = repository.Get(x => x.DeviceId.Equals(deviceId));
			if (device != null)
			{
				device.Finished = finished;
				repository.InsertOrReplace(device);
			}
		}

		public bool Exists()
		{
			return Get() != null;
		}
	}
}
