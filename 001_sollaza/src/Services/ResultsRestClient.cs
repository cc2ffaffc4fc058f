/*
 * Retrieves the user's golf results from the results REST endpoint. getMyResults sends a GET with
 * the key, password-derived security and licence headers from the current App, using
 * HttpClientHelper. It deserializes the JSON envelope and returns its results list. No state is
 * kept apart from the readonly Url.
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

namespace sollaza.Services
{
    public class ResultsRestClient
    {
        /// <summary>
        /// Computed once per instance from UrlHelper's results action.
        /// </summary>
        private readonly string Url = UrlHelper.FormUrlRestAPI(UrlHelper.ACTION_RESULTS);

        private class RequestResult
        {
            public int nbFound { get; set; }
            public double lastUpdate { get; set; }
            public List<GolfResult> results { get; set; }
        }

        /// <summary>
        /// Returns the full list on 200 OK with at least one entry. Null comes back for an empty or
        /// missing list, another status, or no response, so null does not tell "no results" apart
        /// from a failed call.
        /// </summary>
        public async Task<List<GolfResult>> getMyResults()
        {
            // Url Appel
            var App = Xamarin.Forms.Application.Current as App;

            HttpRequestMessage request = new HttpRequestMessage( HttpMethod.Get, new Uri(Url));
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
                    if ((result.results != null) && (result.results.Count > 0))
                    {
                        return result.results;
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
