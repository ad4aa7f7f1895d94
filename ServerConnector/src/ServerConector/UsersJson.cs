/*
 * Maps one device user entry: position, phone number, name, outputs, and notify, SMS-control and
 * enabled flags.
 */
using Newtonsoft.Json;

namespace ServerConector
{
	public class UsersJson : JsonData
	{
		[JsonProperty(PropertyName = "position")]
		public int Position { get; set; }

		[JsonProperty(PropertyName = "phone_number")]
		public string PhoneNumber { get; set; }

		/// <summary>
		/// The key "user_name" maps to Name, and further down "notify" maps to Notification and
		/// "sms_control" to SmsPermission.
		/// </summary>
		[JsonProperty(PropertyName = "user_name")]
		public string Name { get; set; }

		[JsonProperty(PropertyName = "outputs")]
		public string Outputs { get; set; }

		[JsonProperty(PropertyName = "notify")]
		public bool Notification { get; set; }

		[JsonProperty(PropertyName = "sms_control")]
		public bool SmsPermission { get; set; }

		[JsonProperty(PropertyName = "enabled")]
		public bool Enabled { get; set; }
	}
}
