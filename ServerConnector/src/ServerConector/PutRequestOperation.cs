/*
 * Plain data holders passed to Rest. They carry a URL with one JSON body to PUT, or a URL with a
 * list of bodies to PUT in one request. They also carry a settings group with the key/value pairs
 * to POST, and the result of a settings call.
 */
using System.Collections.Generic;

namespace ServerConector
{
    public class PutRequestOperation
    {
        public string Url { get; }
        public JsonData JsonData { get; }

        public PutRequestOperation(string url, JsonData jsonData)
        {
            Url = url;
            JsonData = jsonData;
        }
    }

    public class PutMultipleRequestOperation
    {
        public string Url { get; }
        public List<JsonData> Items { get; }

        public PutMultipleRequestOperation(string url, IEnumerable<JsonData> items)
        {
            Url = url;
            // Copies the items into a new list, so later changes to the caller's sequence don't
            // reach the request.
            Items = new List<JsonData>(items);
        }
    }

    public class PostSettingsOperation
    {
        public string UrlGroup { get; }
        public Dictionary<string, string> Data { get; }

        public PostSettingsOperation(string urlGroup, Dictionary<string, string> data)
        {
            UrlGroup = urlGroup;
            Data = data;
        }
    }

    public class PostSettingsResponse
    {
        public int DeviceId { get; set; }
        public string UrlGroup { get; set; }
        public Dictionary<string, object> Data { get; set; }
        public int ResponseCode { get; set; }
    }
}
