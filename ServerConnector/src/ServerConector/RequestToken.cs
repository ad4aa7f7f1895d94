/*
 * Holds one token. With no JsonProperty attribute, Newtonsoft uses the property name "Token" as
 * the key.
 */
using Newtonsoft.Json;

namespace ServerConector
{
	public class RequestToken
	{
		public string Token { get; set; }
	}
}
