/*
 * Calls an SMS web service with an HTTP GET, appending the caller's data to a fixed base address,
 * and returns the response body parsed as a JSON object.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;

namespace jallelix.lib
{
    class REST
    {
        private string Uri = "http://kaviyansms.com/webservice/rest/";
        public JObject sentSms(string method, string data)
        {
            string result = null;
            string _url = Uri + data;
            using (var wb = new WebClient())
            {
                result = wb.DownloadString(_url);
            }

            return JObject.Parse(result);
        }
    }
}
