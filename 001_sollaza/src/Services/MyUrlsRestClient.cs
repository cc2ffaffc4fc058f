/*
 * Fetches the current user's URL profile from the parameters REST endpoint. getMyUrls builds a GET
 * with the same three headers as the other REST clients: the key, a security value from the
 * password, and the licence, all read from the current App. It sends the request through
 * HttpClientHelper and reads the JSON envelope into RequestResult. It keeps only the first entry
 * of results.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

using Newtonsoft.Json;

using sollaza.Models;
using sollaza.Util;
using sollaza.Services;

namespace sollaza.Services
{
    public class MyUrlsRestClient
    {
        /// <summary>
        /// Computed once per instance from UrlHelper's parameters action.
        /// </summary>
        private readonly string Url = UrlHelper.FormUrlRestAPI(UrlHelper.ACTION_PARAMETERS);

        private class RequestResult
        {
            public int nbFound { get; set; }
            public double lastUpdate { get; set; }
            public List<ProfilUrls> results { get; set; }
        }

        /// <summary>
        /// Returns a ProfilUrls only on 200 OK with at least one result. A missing or empty list,
        /// another status, or no response all give null.
        /// </summary>
        public async Task<ProfilUrls> getMyUrls()
        {
            // Url Appel
            var App = Xamarin.Forms.Application.Current as App;

            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, new Uri(Url));
            // Header
            request.Headers.Add("ff-pkey", App.getSollazaPkey);
            // Header security
            HeaderSecurity hs = new HeaderSecurity();
            request.Headers.Add("ff-security", hs.generateHeaderForApi(App.currentUSerPwd));

            // Header license
            request.Headers.Add("ff-license", App.currentUserLicence); // Habilitation Usager

            // Appel asynchrone
            var response = await HttpClientHelper.sendRequestAsync(request);
            if (response != null)
            {
                if ((response.StatusCode == HttpStatusCode.OK) && (response.Content != null))
                {
                    RequestResult result = JsonConvert.DeserializeObject<RequestResult>(await response.Content.ReadAsStringAsync());
                    if (result.results != null && result.results.Count > 0)
                    {
                        // With three entries in results, only the one at index 0 is returned and
                        // the others are dropped.
                        return result.results[0];
                    }

                    return null;
                }
                else
                {
                    await response.Content.ReadAsStringAsync();
                    return null;
                }
            }
            return null;
        }
    }
}
