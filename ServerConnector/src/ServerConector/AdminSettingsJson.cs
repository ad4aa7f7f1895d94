/*
 * Holds four string settings whose keys start with "saf-" and contain hyphens. The attributes are
 * what map those keys, since C# property names cannot contain a hyphen.
 */
using Newtonsoft.Json;

namespace ServerConector
{
	public class AdminSettingsJson : JsonData
	{
		[JsonProperty(PropertyName = "saf-tstt")]
		public string Tstt { get; set; }

		[JsonProperty(PropertyName = "saf-tst")]
		public string Tst { get; set; }

		[JsonProperty(PropertyName = "saf-adf")]
		public string Adf { get; set; }

		[JsonProperty(PropertyName = "saf-sl")]
		public string Sl { get; set; }
	}
}
