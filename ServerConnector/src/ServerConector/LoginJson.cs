/*
 * Adds a single "password" key to the AccountJson fields. ResponseHelper builds this type from
 * reply text.
 */
using Newtonsoft.Json;

namespace ServerConector
{
	public class LoginJson : AccountJson
	{
		[JsonProperty(PropertyName = "password")]
		public string Password { get; set; }
	}
}
