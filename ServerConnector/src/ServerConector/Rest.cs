/*
 * Wraps the server's REST API with Flurl. Every call goes through Request, which joins the base
 * URL and path, adds a device query parameter when one is given and attaches the auth token if one
 * was supplied. Many failures come back as return values: list reads give null, settings calls
 * give a result with no Data, and PostActiveTabs gives an error text. Login, Put, PutDevice and
 * PutMultiple catch nothing, so their exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Flurl;
using Flurl.Http;
using Newtonsoft.Json.Linq;
using ServerConnector;

namespace ServerConector
{
    public class Rest
    {
        private readonly string _authToken;

        public Rest(string authToken)
        {
            _authToken = authToken;
        }

        /// <summary>
        /// The allowed-codes pattern goes to WithStandardSettings. Login passes "4xx", the writes
        /// and settings calls pass "*", and the reads pass none.
        /// </summary>
        IFlurlRequest Request(string path, int? deviceId = null, string allowedHttpCodesPattern = null)
        {
            var url = new Url(ServerUrl.BaseUrl + path);
            if (deviceId != null)
                url.SetQueryParam("device", deviceId);
            var request = url.WithStandardSettings(allowedHttpCodesPattern);
            return _authToken == null ? request : request.WithAuthToken(_authToken);
        }

        public async Task<LoginJson> Login(string userName, string password)
        {
            var response = await Request(ServerUrl.Login, null, "4xx")
                .PostJsonAsync(new { username = userName, password = password }).ConfigureAwait(false);
            // The body of an allowed 4xx answer is read as well and handed to ConvertToLoginJson.
            return ResponseHelper.ConvertToLoginJson(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
        }

        public Task<IEnumerable<DeviceJson>> GetDevices()
        {
            return GetList<DeviceJson>(ServerUrl.Devices, null);
        }

        public async Task<IEnumerable<PostSettingsResponse>> GetAllSettings(int deviceId, IEnumerable<string> segments)
        {
            var result = new List<PostSettingsResponse>();
            // Groups are fetched one after another in the given order, so the result has one entry
            // per segment, in the same order.
            foreach (var segment in segments)
                result.Add(await SettingsCall(deviceId, segment, request => request.GetAsync()).ConfigureAwait(false));
            return result;
        }

        public Task<PostSettingsResponse> PostSettings(int deviceId, PostSettingsOperation operation)
        {
            return SettingsCall(deviceId, operation.UrlGroup, request => request.PostJsonAsync(operation.Data));
        }

        // One settings group's answer; a server that can't be reached answers with ResponseCode 0.
        async Task<PostSettingsResponse> SettingsCall(int deviceId, string urlGroup, Func<IFlurlRequest, Task<HttpResponseMessage>> call)
        {
            var result = new PostSettingsResponse { DeviceId = deviceId, UrlGroup = urlGroup };
            try
            {
                var response = await call(Request(string.Format(ServerUrl.Settings, urlGroup), deviceId, "*")).ConfigureAwait(false);
                // Any status that comes back is recorded, but Data stays null unless the status is
                // 2xx.
                result.ResponseCode = (int)response.StatusCode;
                if (response.IsSuccessStatusCode)
                    result.Data = JObject.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false))
                        .Properties().ToDictionary(p => p.Name, p => (object)p.Value.ToString());
            }
            catch (FlurlHttpException)
            {
            }
            return result;
        }

        public Task<IEnumerable<T>> GetTableParameters<T>(string path, int deviceId)
        {
            return GetList<T>(path, deviceId);
        }

        public Task<IEnumerable<PinCodeJson>> GetPincodes(int deviceId, int type = 1)
        {
            // Type 1 reads "/rest/dev_pin1/" and type 2 reads "/rest/dev_pin2/".
            return GetList<PinCodeJson>(string.Format("/rest/dev_pin{0}/", type), deviceId);
        }

        public Task<IEnumerable<VideoPincodeJson>> GetVideoCodes(int deviceId)
        {
            return GetList<VideoPincodeJson>("/rest/dev_video_pin/", deviceId);
        }

        public Task<IEnumerable<ApnJson>> GetApns()
        {
            return GetList<ApnJson>(ServerUrl.Apn, null);
        }

        /// <summary>
        /// Shared by every list read. An HTTP failure gives null instead of throwing, so callers
        /// must check for null.
        /// </summary>
        async Task<IEnumerable<T>> GetList<T>(string path, int? deviceId)
        {
            try
            {
                return await Request(path, deviceId).GetJsonAsync<List<T>>().ConfigureAwait(false);
            }
            catch (FlurlHttpException)
            {
                return null;
            }
        }

        public async Task<string> GetActiveTabs(int deviceId)
        {
            try
            {
                return await Request(ServerUrl.ActiveTabs, deviceId).GetStringAsync().ConfigureAwait(false);
            }
            catch (FlurlHttpException)
            {
                return null;
            }
        }

        public async Task<string> PostActiveTabs(string activeTabs, int deviceId)
        {
            try
            {
                var response = await Request(ServerUrl.ActiveTabs, deviceId, "*")
                    .PostJsonAsync(new { active_tabs = activeTabs }).ConfigureAwait(false);
                // Null means success; otherwise the server's error body comes back, or the
                // exception message below.
                return response.IsSuccessStatusCode ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
            catch (FlurlHttpException e)
            {
                return e.Message;
            }
        }

        public async Task<bool> Put(PutRequestOperation operation)
        {
            var response = await Request(operation.Url, null, "*").PutJsonAsync(operation.JsonData).ConfigureAwait(false);
            // True only for a 2xx status.
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> PutDevice(int deviceId, JObject device)
        {
            // Device 42 gives "/rest/devices/42/"; the id goes in the path, not the query.
            var response = await Request(ServerUrl.Devices + deviceId + "/", null, "*").PutJsonAsync(device).ConfigureAwait(false);
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> PutMultiple(PutMultipleRequestOperation operation)
        {
            // All items go in one request body as a JSON array.
            var response = await Request(operation.Url, null, "*").PutJsonAsync(operation.Items).ConfigureAwait(false);
            return response.IsSuccessStatusCode;
        }
    }
}
