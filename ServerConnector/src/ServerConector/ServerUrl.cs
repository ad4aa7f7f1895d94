/*
 * Holds the server's paths. The base URL is read from the EASYSET_SERVER_URL environment variable
 * on every access, falling back to the local default. Settings is a format string filled with a
 * group name. GetURLSettingsSegments returns the fixed groups, adding formtorsaria_tab1 when
 * hasTorsaria is true.
 */
using System;
using System.Collections.Generic;

namespace ServerConector
{
    public static class ServerUrl
    {
        public static string BaseUrl
        {
            get { return Environment.GetEnvironmentVariable("EASYSET_SERVER_URL") ?? "http://127.0.0.1:8000"; }
        }

        public const string Login = "/rest-auth/login/";
        public const string Devices = "/rest/devices/";
        public const string Settings = "/rest/settings/{0}/";
        public const string ActiveTabs = "/rest/active_tabs/";
        public const string Apn = "/rest/apn/";

        static readonly string[] _segments =
        {
            "formadmin_tab1", "formusers_tab1", "formpin_tab1", "formtemppin_tab1", "formvideo_tab1", "formintercom_tab1",
            "formservice_tab1", "forminputs_tab1", "formoutputs_tab1", "formdigital_tab1", "formmisc_tab1", "formlog_tab1",
            "formtimer_tab1", "formtimer_tab2", "formtemp_tab1", "formgeneral_tab1", "formipalarm_tab1"
        };

        public static IEnumerable<string> GetURLSettingsSegments(bool hasTorsaria)
        {
            // A new list is built on each call, so adding to it leaves _segments unchanged.
            var segments = new List<string>(_segments);
            if (hasTorsaria)
                segments.Add("formtorsaria_tab1");
            return segments;
        }
    }
}
