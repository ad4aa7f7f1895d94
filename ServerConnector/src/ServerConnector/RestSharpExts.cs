/*
 * Extension helpers that start a Flurl request from a URL and add a token Authorization header.
 */
using Flurl.Http;

namespace ServerConnector
{
	public static class RestSharpExts
	{
		public static IFlurlRequest WithStandardSettings(this Flurl.Url url, string allowedHttpCodesPattern = null)
		{
			// With no pattern, the request keeps Flurl's default status handling, which throws on
			// non-success codes. Given a pattern such as "4xx", those codes are returned instead
			// of thrown.
			if (allowedHttpCodesPattern == null)
				return new FlurlRequest(url);
			return new FlurlRequest(url).AllowHttpStatus(allowedHttpCodesPattern);
		}


		public static IFlurlRequest WithAuthToken(this IFlurlRequest req, string token)
		{
			// For token "abc" the header becomes "Authorization: Token abc", and a null token
			// leaves just "Token ".
			return req.WithHeader("Authorization", ("Token " + token));
		}
	}
}
