/*
 * Maps a device record to and from JSON. It holds identity text, status and firmware strings,
 * hardware counts and capability flags, all tied to the snake_case keys in the attributes. Strings
 * such as the status time and firmware date stay as text and are never parsed here. Counts use
 * int?, while capabilities use plain bool.
 */
using Newtonsoft.Json;

namespace ServerConector
{
	/// <summary>
	/// Gets its own "id" and the "device" key from JsonData, like the other record types.
	/// </summary>
	public class DeviceJson : JsonData
	{
		[JsonProperty(PropertyName = "name")]
		public string Name { get; set; }

		[JsonProperty(PropertyName = "imei")]
		public string Imei { get; set; }

		/// <summary>
		/// "psw_type" goes to the string TypeName, while the separate "type" key below goes to the
		/// int? Type. These are two distinct fields.
		/// </summary>
		[JsonProperty(PropertyName = "psw_type")]
		public string TypeName { get; set; }

		[JsonProperty(PropertyName = "phone_number")]
		public string PhoneNumber { get; set; }

		[JsonProperty(PropertyName = "description")]
		public string Description { get; set; }

		[JsonProperty(PropertyName = "status_time")]
		public string StatusTime { get; set; }

		[JsonProperty(PropertyName = "psw_fw")]
		public string FirmWare { get; set; }

		[JsonProperty(PropertyName = "psw_fw_date")]
		public string FwDate { get; set; }

		[JsonProperty(PropertyName = "psq_net_id")]
		public string NetworkId { get; set; }

		[JsonProperty(PropertyName = "hw_torsaria")]
		public string TorsariaModules { get; set; }

		/// <summary>
		/// The counts and codes are int?, so a null or missing key stays null instead of becoming
		/// 0. This lets a caller tell "not reported" apart from zero.
		/// </summary>
		[JsonProperty(PropertyName = "type")]
		public int? Type { get; set; }

		[JsonProperty(PropertyName = "psq_signal_strength")]
		public int? SignalStrength { get; set; }

		[JsonProperty(PropertyName = "psq_signal_dbm")]
		public int? SignalStrengthDbm { get; set; }

		[JsonProperty(PropertyName = "hw_users")]
		public int? UsersCount { get; set; }

		[JsonProperty(PropertyName = "hw_pin_codes")]
		public int? PinCodesCount { get; set; }

		[JsonProperty(PropertyName = "hw_temp_pin_codes")]
		public int? TempPinCodesCount { get; set; }

		[JsonProperty(PropertyName = "hw_video_pin")]
		public int? VideoCodesCount { get; set; }

		[JsonProperty(PropertyName = "apn")]
		public int? Apn { get; set; }

		[JsonProperty(PropertyName = "hw_buttons")]
		public int? ButtonsCount { get; set; }

		/// <summary>
		/// The key "hw_intercoms" maps to GroupsCount, so the key and the property name differ
		/// here.
		/// </summary>
		[JsonProperty(PropertyName = "hw_intercoms")]
		public int? GroupsCount { get; set; }

		/// <summary>
		/// The hw_ capability flags are plain bool, unlike the counts, so a missing key reads as
		/// false.
		/// </summary>
		[JsonProperty(PropertyName = "hw_tmp")]
		public bool SupportsTmp { get; set; }

		[JsonProperty(PropertyName = "hw_lcd")]
		public bool SupportsLcd { get; set; }

		[JsonProperty(PropertyName = "hw_timer")]
		public bool SupportsTimer { get; set; }

		[JsonProperty(PropertyName = "hw_scs")]
		public bool SupportsScs { get; set; }

		[JsonProperty(PropertyName = "hw_temp")]
		public bool SupportsTemperature { get; set; }

		[JsonProperty(PropertyName = "hw_pall")]
		public bool HwPall { get; set; }

		[JsonProperty(PropertyName = "hw_domain")]
		public int? HwDomain { get; set; }

		[JsonProperty(PropertyName = "has_new_solo_spin")]
		public bool HasNewSoloPin { get; set; }

		[JsonProperty(PropertyName = "has_holidays")]
		public bool HasHolidays { get; set; }
	}
}
