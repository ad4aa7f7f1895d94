/*
 * Maps one timer slot: the timer number, a day id, a from and to time kept as strings, and a
 * position.
 */
using Newtonsoft.Json;

namespace ServerConector
{
	public class TimerJson : JsonData
	{
		/// <summary>
		/// TimerNo comes from the "timer" key and is separate from Position, so one timer can span
		/// several positioned rows.
		/// </summary>
		[JsonProperty(PropertyName = "timer")]
		public int TimerNo { get; set; }

		[JsonProperty(PropertyName = "day_id")]
		public int DayId { get; set; }

		[JsonProperty(PropertyName = "time_from")]
		public string TimeFrom { get; set; }

		[JsonProperty(PropertyName = "time_to")]
		public string TimeTo { get; set; }

		[JsonProperty(PropertyName = "position")]
		public int Position { get; set; }
	}
}
