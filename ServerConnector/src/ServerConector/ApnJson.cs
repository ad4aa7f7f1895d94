/*
 * Maps an entry holding a name and a "domain" key that carries a JSON array of strings.
 */
using Newtonsoft.Json;

namespace ServerConector
{
	public class ApnJson : JsonData
	{
		[JsonProperty(PropertyName = "name")]
		public string Name { get; set; }

		[JsonProperty(PropertyName = "domain")]
		public string[] Domains { get; set; }
	}
}
