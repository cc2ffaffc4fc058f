/*
 * Fetches the current user's space record from the REST API. getMySpace sends a GET to the myspace
 * endpoint with the same three headers used by the other clients, filled from the running App's
 * user state. It then maps the JSON body onto RequestResult and returns only the first element of
 * results. Null comes back when there is no response, the status is not 200, or the list is
 * missing or empty.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Forms;
using sollaza.Models;
using sollaza.Util;
using Newtonsoft.Json;

namespace sollaza.Services
{
    public class MySpaceRestClient
    {
        /// <summary>
        /// Built once per instance when the field initializer runs.
        /// </summary>
        private readonly string Url = UrlHelper.FormUrlRestAPI(UrlHelper.ACTION_MYSPACE);

        public MySpaceRestClient()
        {
        }

        public async Task<Models.MySpace> getMySpace()
        {
            // The running Application must be App; otherwise the cast gives null and the header
            // lines below throw.
            App currentApp = (Application.Current as App);
            var request = new HttpRequestMessage(HttpMethod.Get, new Uri(Url));
            //Security On WebSite
            HeaderSecurity hs = new HeaderSecurity();
            request.Headers.Add("ff-pkey", currentApp.getSollazaPkey);
            request.Headers.Add("ff-security", hs.generateHeaderForApi(currentApp.currentUSerPwd));
            request.Headers.Add("ff-license", currentApp.currentUserLicence);

            var response = await HttpClientHelper.sendRequestAsync(request);

            if (response != null && response.StatusCode.CompareTo(System.Net.HttpStatusCode.OK) == 0
                && response.Content != null)
            {
                var responseContent = JsonConvert.DeserializeObject<RequestResult>(await response.Content.ReadAsStringAsync());
                if ((responseContent.results != null) &&
                    (responseContent.results.Count > 0))
                {
                    // With several entries, for example three, only index 0 is returned and the
                    // other two are dropped.
                    return responseContent.results[0];
                }
                else return null;
            } else if (response != null) {
                await response.Content.ReadAsStringAsync();
            }
            return null;
        }

        private class RequestResult
        {
            public int nbFound { get; set; }
            public double lastUpdate { get; set; }
            public List<Models.MySpace> results { get; set; }
        }

    }

}
