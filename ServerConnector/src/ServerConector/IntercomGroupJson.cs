/*
 * Maps one intercom group entry: a position, an optional apartment number, three phone numbers, a
 * name, a drive output and a call delay.
 */
using Newtonsoft.Json;

namespace ServerConector
{
	public class IntercomGroupJson : JsonData
	{
		[JsonProperty(PropertyName = "position")]
		public int Position { get; set; }

		/// <summary>
		/// This is the only nullable field here, so a null apartment number stays null instead of
		/// 0.
		/// </summary>
		[JsonProperty(PropertyName = "apartment_number")]
		public int? AppartmentNumber { get; set; }

		[JsonProperty(PropertyName = "phone_number1")]
		public string PhoneNumber1 { get; set; }

		[JsonProperty(PropertyName = "phone_number2")]
		public string PhoneNumber2 { get; set; }

		[JsonProperty(PropertyName = "phone_number3")]
		public string PhoneNumber3 { get; set; }

		[JsonProperty(PropertyName = "user_name")]
		public string UserName { get; set; }

		[JsonProperty(PropertyName = "drive_output")]
		public int DriveOutput { get; set; }

		/// <summary>
		/// The key "delay_between_calls" maps to Delay here, while IntercomButtonJson maps the same
		/// key to DelayBetweenCalls.
		/// </summary>
		[JsonProperty(PropertyName = "delay_between_calls")]
		public int Delay { get; set; }
	}
}
