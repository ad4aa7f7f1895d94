/*
 * Maps one video PIN code entry, with the same keys as TempPincodeJson except "master_code", which
 * it lacks. Counters and timer mode are ints, times and dates are strings, and the rules are
 * bools, all tied to the keys in the attributes.
 */
using Newtonsoft.Json;

namespace ServerConector
{
	public class VideoPincodeJson : JsonData
	{
		[JsonProperty(PropertyName = "position")]
		public int Position { get; set; }

		[JsonProperty(PropertyName = "counter")]
		public int Counter { get; set; }

		[JsonProperty(PropertyName = "timer_mode")]
		public int TimerMode { get; set; }

		[JsonProperty(PropertyName = "pin")]
		public string Pin { get; set; }

		[JsonProperty(PropertyName = "name")]
		public string Name { get; set; }

		[JsonProperty(PropertyName = "notify")]
		public bool Notify { get; set; }

		[JsonProperty(PropertyName = "enabled")]
		public bool Enabled { get; set; }

		[JsonProperty(PropertyName = "outputs")]
		public string Outputs { get; set; }

		[JsonProperty(PropertyName = "counter_limit")]
		public bool CounterLimit { get; set; }

		[JsonProperty(PropertyName = "timer_limit")]
		public bool TimerLimit { get; set; }

		[JsonProperty(PropertyName = "rules_weekend")]
		public bool RulesWeekend { get; set; }

		[JsonProperty(PropertyName = "timer_start")]
		public string TimerStart { get; set; }

		[JsonProperty(PropertyName = "timer_end")]
		public string TimerEnd { get; set; }

		[JsonProperty(PropertyName = "start_time")]
		public string StartTime { get; set; }

		[JsonProperty(PropertyName = "end_time")]
		public string EndTime { get; set; }

		/// <summary>
		/// The keys "start_date" and "end_date" match TempPincodeJson, but the properties here are
		/// DateStart and DateEnd, not StartDate and EndDate.
		/// </summary>
		[JsonProperty(PropertyName = "start_date")]
		public string DateStart { get; set; }

		[JsonProperty(PropertyName = "end_date")]
		public string DateEnd { get; set; }

		[JsonProperty(PropertyName = "selected_days")]
		public string SelectedDays { get; set; }

		/// <summary>
		/// The property casing differs from TempPincodeJson here (Username and, below, Antipass),
		/// but the JSON keys are the same.
		/// </summary>
		[JsonProperty(PropertyName = "username")]
		public string Username { get; set; }

		[JsonProperty(PropertyName = "antipass")]
		public bool Antipass { get; set; }

		[JsonProperty(PropertyName = "latch")]
		public bool Latch { get; set; }
	}
}
