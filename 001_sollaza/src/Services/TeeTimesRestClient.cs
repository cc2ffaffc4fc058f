/*
 * Fetches the current user's tee times from the REST API. getMyTeeTime sends a GET to the teetimes
 * endpoint, adding three headers filled from the running App's user state. It maps the JSON body
 * onto RequestResult and returns the whole results list. Null comes back when there is no
 * response, the status is not 200, or the list is missing or empty, so callers never see an empty
 * list.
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
    public class TeeTimesRestClient
    {
        /// <summary>
        /// Built once per instance when the field initializer runs.
        /// </summary>
        private readonly string Url = UrlHelper.FormUrlRestAPI(UrlHelper.ACTION_TEETIMES);

        public TeeTimesRestClient()
        {
        }

        public async Task<List<TeeTime>> getMyTeeTime()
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

            // Only an exact 200 OK counts as success.
            if (response != null && response.StatusCode.CompareTo(System.Net.HttpStatusCode.OK) == 0
                && response.Content != null)
            {
                var responseContent = JsonConvert.DeserializeObject<RequestResult>(await response.Content.ReadAsStringAsync());
                if ((responseContent.results != null) &&
                    (responseContent.results.Count > 0))
                {
                    return responseContent.results;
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
            public List<TeeTime> results { get; set; }
        }

    }
}
