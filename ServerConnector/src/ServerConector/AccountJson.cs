/*
 * Maps account JSON between the snake_case wire names and C# properties. One object can carry
 * outgoing credentials, or the token, "detail" and "non_field_errors" text read back from a reply.
 */
using Newtonsoft.Json;

namespace ServerConector
{
	public class AccountJson
	{
		[JsonProperty(PropertyName = "key")]
		public string Token { get; set; }

		[JsonProperty(PropertyName = "username")]
		public string UserName { get; set; }

		[JsonProperty(PropertyName = "email")]
		public string Email { get; set; }

		[JsonProperty(PropertyName = "password1")]
		public string Password1 { get; set; }

		[JsonProperty(PropertyName = "password2")]
		public string Password2 { get; set; }

		[JsonProperty(PropertyName = "non_field_errors")]
		public string NonFieldErrors { get; set; }

		[JsonProperty(PropertyName = "detail")]
		public string Detail { get; set; }
	}
}
