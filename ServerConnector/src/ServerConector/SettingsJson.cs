/*
 * A generic name/value setting, both strings, tied to a device through the inherited JsonData
 * fields.
 */
using Newtonsoft.Json;

namespace ServerConector
{
	public class SettingsJson : JsonData
	{
		[JsonProperty(PropertyName = "name")]
		public string Name { get; set; }

		[JsonProperty(PropertyName = "value")]
		public string Value { get; set; }
	}
}
