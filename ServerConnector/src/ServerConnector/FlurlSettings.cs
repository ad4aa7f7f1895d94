/*
 * Sets Flurl's global configuration so that, after each call, every request header is written to
 * the debug output as "name:value". Debug.WriteLine only emits in builds that define DEBUG.
 */
using System.Diagnostics;
using Flurl.Http;
using Flurl.Http.Configuration;

namespace ServerConnector
{
    public class FlurlSettings
    {
		public FlurlSettings()
		{
			FlurlHttp.Configure(settings => {
			    // The handler is attached with +=, so each FlurlSettings constructed adds one more
			    // handler, and each header line then prints that many times.
			    settings.AfterCall += (call) => {
					var headers = call.FlurlRequest.Headers;
					foreach (var header in headers)
						Debug.WriteLine("{0}:{1}", header.Key, header.Value);
			    };
		    });
		}
    }
}
