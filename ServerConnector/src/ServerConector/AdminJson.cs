/*
 * Maps one admin entry of a device to and from JSON. It holds a slot position, a phone number, a
 * name, one string Control field and a row of boolean flags. Each property is tied to the
 * snake_case key in its attribute.
 */
using Newtonsoft.Json;

namespace ServerConector
{
	/// <summary>
	/// Inherits Id and DeviceId from JsonData, so the "id" and "device" keys are mapped here as
	/// well.
	/// </summary>
	public class AdminJson : JsonData
	{
		[JsonProperty(PropertyName = "position")]
		public int Position { get; set; }

		[JsonProperty(PropertyName = "phone_number")]
		public string PhoneNumber { get; set; }

		[JsonProperty(PropertyName = "user_name")]
		public string UserName { get; set; }

		/// <summary>
		/// The flags are plain bool, so a key missing from the JSON leaves the property false on
		/// read.
		/// </summary>
		[JsonProperty(PropertyName = "input1")]
		public bool Input1 { get; set; }

		[JsonProperty(PropertyName = "input2")]
		public bool Input2 { get; set; }

		[JsonProperty(PropertyName = "input3")]
		public bool Input3 { get; set; }

		[JsonProperty(PropertyName = "input4")]
		public bool Input4 { get; set; }

		[JsonProperty(PropertyName = "mainpower_down")]
		public bool PowerDown { get; set; }

		[JsonProperty(PropertyName = "low_bat")]
		public bool BatteryLow { get; set; }

		[JsonProperty(PropertyName = "tamper")]
		public bool TamperSwitch { get; set; }

		[JsonProperty(PropertyName = "sysarm_notf")]
		public bool SystemOnOff { get; set; }

		/// <summary>
		/// Control is the one string among the flags, and this class sets no format for it.
		/// </summary>
		[JsonProperty(PropertyName = "control")]
		public string Control { get; set; }

		[JsonProperty(PropertyName = "periodic_test")]
		public bool PeriodicTest { get; set; }

		[JsonProperty(PropertyName = "low_credit_alert")]
		public bool LowCreditAlert { get; set; }

		[JsonProperty(PropertyName = "unauthorised_call")]
		public bool UnauthorizedCall { get; set; }

		[JsonProperty(PropertyName = "log_full")]
		public bool LogFull { get; set; }

		[JsonProperty(PropertyName = "notify")]
		public bool Notify { get; set; }

		[JsonProperty(PropertyName = "temperature")]
		public bool Temperature { get; set; }
	}
}
