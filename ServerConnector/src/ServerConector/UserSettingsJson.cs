/*
 * Holds two string settings under hyphenated "suf-" keys. The attributes map them because C# names
 * cannot contain a hyphen.
 */
using Newtonsoft.Json;

namespace ServerConector
{
	public class UserSettingsJson : JsonData
	{
		[JsonProperty(PropertyName = "suf-clpou")]
		public string Clpou { get; set; }

		[JsonProperty(PropertyName = "suf-clpen")]
		public string Clpen { get; set; }
	}
}
