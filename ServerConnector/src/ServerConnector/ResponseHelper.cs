/*
 * Turns the raw text of an account reply into a LoginJson, covering both a success body with a
 * token and an error body with per-field messages.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using ServerConector;

namespace ServerConnector
{
	public class ResponseHelper
	{
		public static LoginJson ConvertToLoginJson(string content)
		{
			// JObject.Parse throws if the content is not a JSON object, and this method does not
			// catch it.
			var jObject = JObject.Parse(content);
			var result = new LoginJson();
			// A success body such as {"key":"abc"} has a string under "key", so the method returns
			// at once with only Token set.
			result.Token = (jObject["key"] as JValue)?.Value<string>();
			if (result.Token != null)
				return result;

			JToken value;
			// Error bodies carry each field as an array of messages, so only the first one is
			// kept. For example, {"email":["Enter a valid email."]} sets Email to that text, and
			// an empty array gives null.
			if ((value = jObject["key"]) != null)
				result.Token = value.FirstOrDefault()?.Value<string>();
			if ((value = jObject["username"]) != null)
				result.UserName = value.FirstOrDefault()?.Value<string>();
			if ((value = jObject["email"]) != null)
				result.Email = value.FirstOrDefault()?.Value<string>();
			if ((value = jObject["password"]) != null)
				result.Password = value.FirstOrDefault()?.Value<string>();
			if ((value = jObject["password1"]) != null)
				result.Password1 = value.FirstOrDefault()?.Value<string>();
			if ((value = jObject["password2"]) != null)
				result.Password2 = value.FirstOrDefault()?.Value<string>();
			if ((value = jObject["non_field_errors"]) != null)
				result.NonFieldErrors = value.FirstOrDefault()?.Value<string>();
			// "detail" is read as a single value rather than through FirstOrDefault like the other
			// keys.
			if ((value = jObject["detail"]) != null)
				result.Detail = value?.Value<string>();
			return result;
		}
	}
}
