/*
 * Maps one intercom button entry. It holds a position, five numbered phone and name slots, and
 * integer timing and working-hours fields, each tied to the key in its attribute.
 */
using Newtonsoft.Json;

namespace ServerConector
{
	public class IntercomButtonJson : JsonData
	{
		[JsonProperty(PropertyName = "position")]
		public int Position { get; set; }

		/// <summary>
		/// The five slots are flat properties, not an array. The digit in each key matches the
		/// suffix of its property, so "phone_number3" is PhoneNumber3.
		/// </summary>
		[JsonProperty(PropertyName = "phone_number1")]
		public string PhoneNumber1 { get; set; }

		[JsonProperty(PropertyName = "phone_number2")]
		public string PhoneNumber2 { get; set; }

		[JsonProperty(PropertyName = "phone_number3")]
		public string PhoneNumber3 { get; set; }

		[JsonProperty(PropertyName = "phone_number4")]
		public string PhoneNumber4 { get; set; }

		[JsonProperty(PropertyName = "phone_number5")]
		public string PhoneNumber5 { get; set; }

		[JsonProperty(PropertyName = "user_name1")]
		public string UserName1 { get; set; }

		[JsonProperty(PropertyName = "user_name2")]
		public string UserName2 { get; set; }

		[JsonProperty(PropertyName = "user_name3")]
		public string UserName3 { get; set; }

		[JsonProperty(PropertyName = "user_name4")]
		public string UserName4 { get; set; }

		[JsonProperty(PropertyName = "user_name5")]
		public string UserName5 { get; set; }

		/// <summary>
		/// The delay, extension and working-time fields are plain int, so a missing key reads as 0.
		/// No unit or range is set in this class.
		/// </summary>
		[JsonProperty(PropertyName = "delay_between_calls")]
		public int DelayBetweenCalls { get; set; }

		[JsonProperty(PropertyName = "extension_no")]
		public int ExtensionNo { get; set; }

		[JsonProperty(PropertyName = "extension_no_delay")]
		public int ExtensionNoDelay { get; set; }

		[JsonProperty(PropertyName = "work_time_start")]
		public int WorkTimeStart { get; set; }

		[JsonProperty(PropertyName = "work_time_end")]
		public int WorkTimeEnd { get; set; }
	}
}
