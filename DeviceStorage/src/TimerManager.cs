/*
 * Stores device timers in SQLite and turns those flagged Changed into PUT operations on paths
 * under /rest/dev_timer/. UpdateTimers writes incoming TimerJson lists back without setting
 * Changed, and ResetAllChanged clears the flag for every timer of a device.
 */
using System.Linq;
using System.Collections.Generic;
using SQLite;
using ServerConector;

namespace DeviceStorage
{
	public class TimerManager : IDbManager, IDbTableManager
	{
		private readonly IRepository<Timer> repository;

		public TimerManager (SQLiteConnection conn) {
			conn.CreateTable<Timer> ();
			repository = new Repository<Timer> (conn);
		}

		public IEnumerable<PutRequestOperation> GetPutOperations (int deviceId) {
			var list = new List <PutRequestOperation> ();
			var dbTimers = repository.Get<Timer> (x => x.DeviceID.Equals (deviceId) &&
				x.Changed);
			foreach (var dbTimer in dbTimers) {
				// A timer that has a start time first gets a reset PUT with null times, followed
				// by its full PUT to the same path.
				if (!string.IsNullOrEmpty (dbTimer.TimerFrom)) {
					list.Add (new PutRequestOperation (
						string.Format ("/rest/dev_timer/{0}/", dbTimer.Id, dbTimer.DeviceID),
						GetResetJson (dbTimer)));
				} 

				list.Add (new PutRequestOperation (
					string.Format ("/rest/dev_timer/{0}/", dbTimer.Id, dbTimer.DeviceID), 
					GetJson (dbTimer)));
			}
			// OrderBy is stable and false sorts before true, so entries with a null or empty
			// TimeFrom (the resets and timers without a start) come first, which keeps each reset
			// ahead of its full PUT. The cast works because every entry here was built as a
			// TimerJson.
			return list.OrderBy (
				x => string.IsNullOrEmpty ((x.JsonData as TimerJson).TimeFrom) == false);
		}

		public IEnumerable<PutMultipleRequestOperation> GetPutMultipleOperations (int deviceId) {
			var list = new List <PutMultipleRequestOperation> ();
			var dbTimers = repository.Get<Timer> (x => x.DeviceID.Equals (deviceId) &&
				x.Changed);
			var jsonlist = new List <JsonData> ();
			foreach (var dbTimer in dbTimers) {
				jsonlist.Add (GetJson (dbTimer));
			}
			// One operation is always returned, and it carries every changed timer even when that
			// payload list is empty.
			list.Add (new PutMultipleRequestOperation (
				string.Format ("/rest/dev_timer/", deviceId),
				jsonlist));
			return list;
		}

		public bool IsDataChanged (int deviceId) {
			return repository.Get<Timer> (x => x.DeviceID.Equals (deviceId) &&
				x.Changed).FirstOrDefault () != null;
		}

		public void ResetAllChanged (int deviceId) {
			// GetAll returns a list, so the flags cleared in the loop stay on the same objects
			// that InsertOrReplaceAll saves.
			var dbTimers = GetAll (deviceId);
			foreach (var timer in dbTimers) {
				timer.Changed = false;
			}
			repository.InsertOrReplaceAll (dbTimers);
		}

		public void UpdateTimers (IEnumerable<TimerJson> timersJson) {
			var list = new List<Timer> ();
			foreach (var timerJson in timersJson) {
				var timer = new Timer {
					Id = timerJson.Id,
					DeviceID = timerJson.DeviceId,
					Position = timerJson.Position,
					DayId = timerJson.DayId,
					TimerNo = timerJson.TimerNo,
					TimerFrom = timerJson.TimeFrom,
					TimerTo = timerJson.TimeTo
				};
				list.Add (timer);
			}
			repository.InsertOrReplaceAll (list);
		}

		public Timer GetParameter (int position, int deviceId) {
			return repository.Get (x => x.Position.Equals (position) &&
				x.DeviceID.Equals (deviceId));
		}

		public IEnumerable<Timer> GetAll (int deviceId) {
			return new List<Timer> (repository.Get<Timer> (c => c.DeviceID.Equals (deviceId)));
		}

		public IEnumerable<Timer> GetTimersByDayId (int deviceId, int timerNo, int dayId) {
			// The query result is copied into a new list, so callers get a fully loaded
			// collection.
			return new List<Timer> (repository.Get<Timer> (c => c.DeviceID.Equals (deviceId) &&
				c.TimerNo.Equals (timerNo) && c.DayId.Equals (dayId)));
		}

		public void Update (Timer parameter) {
			repository.InsertOrReplace (parameter);
		}

		JsonData GetResetJson (Timer dbTimer) {
			// Has the same fields as GetJson but with both times null, and is sent ahead of a
			// timer's full PUT.
			return new TimerJson {
				Id = dbTimer.Id,
				DeviceId = dbTimer.DeviceID,
				TimeFrom = null,
				TimeTo = null,
				DayId = dbTimer.DayId,
				TimerNo = dbTimer.TimerNo
			};
		}

		JsonData GetJson (Timer dbTimer) {
			return new TimerJson {
				Id = dbTimer.Id,
				DeviceId = dbTimer.DeviceID,
				TimeFrom = dbTimer.TimerFrom,
				TimeTo = dbTimer.TimerTo,
				DayId = dbTimer.DayId,
				TimerNo = dbTimer.TimerNo
			};
		}
	}
}
