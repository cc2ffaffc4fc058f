/*
 * Wraps one REST endpoint for friendly games with three calls: list (all games or one by id),
 * create and delete. Each method builds an HttpRequestMessage against the same base Url and adds
 * three headers taken from the current Xamarin.Forms App: the key, a security value that
 * HeaderSecurity builds from the user's password, and the user's licence. It then sends the
 * request through HttpClientHelper.sendRequestAsync and maps the response. Only a 200 OK with
 * non-null content counts as success, and JSON bodies are read with Newtonsoft.Json. The calls
 * share no state apart from the readonly Url.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

using Newtonsoft.Json;

using sollaza.Models;
using sollaza.Util;

namespace sollaza.Services
{
    public class FriendlyGamesRestClient
    {
        /// <summary>
        /// Built once per instance from UrlHelper; the get-by-id and delete calls append "/" plus
        /// the id to it.
        /// </summary>
        private readonly string Url = UrlHelper.FormUrlRestAPI(UrlHelper.ACTION_FRIENDLY_GAMES);

        /// <summary>
        /// Mirrors the list response envelope; the property names are the JSON keys, since nothing
        /// renames them.
        /// </summary>
        private class RequestResult
        {
            public int nbFound { get; set; }
            public double lastUpdate { get; set; }
            public List<FriendlyGames> results { get; set; }
        }

        /// <summary>
        /// Public because postFriendlyGame hands it back to callers; its fields are filled by name
        /// from the POST response JSON.
        /// </summary>
        public class RequestResultPost
        {
            public string result { get; set; }
            public double ehcp { get; set; }
            public int friendlygame_id { get; set; }
        }

        /// <summary>
        /// The default id of 0 requests the whole list, and any other value, say 42, requests Url +
        /// "/42".
        /// </summary>
        public async Task<List<FriendlyGames>> getMyFriendlyGames(long friendlyGameId = 0)
        {
            // Url Appel
            var app = Xamarin.Forms.Application.Current as App;

            var url = friendlyGameId == 0 ? Url : Url + "/" + friendlyGameId;

            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, new Uri(url));
            // Header
            request.Headers.Add("ff-pkey", app.getSollazaPkey);
            // Header security
            HeaderSecurity hs = new HeaderSecurity();
            // The security header is derived from the stored password on every call, so each
            // request carries a freshly generated value.
            request.Headers.Add("ff-security", hs.generateHeaderForApi(app.currentUSerPwd));

            // Header license
            request.Headers.Add("ff-license", app.currentUserLicence); // Habilitation Usager
            // Appel asynchrone
            var response = await HttpClientHelper.sendRequestAsync(request);
            if (response != null)
            {
                if ((response.StatusCode == HttpStatusCode.OK) && (response.Content != null))
                {
                    RequestResult result = JsonConvert.DeserializeObject<RequestResult>(await response.Content.ReadAsStringAsync());

                    // A successful call with a missing or empty results array returns null, not an
                    // empty list.
                    return (result.results != null) && (result.results.Count > 0) ? result.results : null;
                }
                else
                {
                    await response.Content.ReadAsStringAsync();
                    // Any status other than OK returns an empty list, so callers must handle both
                    // null and empty.
                    return new List<FriendlyGames>();
                }
            }
            // Reached when sendRequestAsync gives no response at all.
            return new List<FriendlyGames>();
        }

        /*
         * Creer une partie
         */
        public async Task<RequestResultPost> postFriendlyGame(FriendlyGamesPost fgp)
        {
            // Url Appel
            var app = Xamarin.Forms.Application.Current as App;

            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, new Uri(Url));
            // Header
            request.Headers.Add("ff-pkey", app.getSollazaPkey);
            // Header security
            HeaderSecurity hs = new HeaderSecurity();
            request.Headers.Add("ff-security", hs.generateHeaderForApi(app.currentUSerPwd));

            // Header license
            request.Headers.Add("ff-license", app.currentUserLicence); // Habilitation Usager

            // The body is fgp serialized to JSON, UTF-8 encoded, sent under the media type given
            // here.
            request.Content = (new StringContent(JsonConvert.SerializeObject(fgp), Encoding.UTF8, "application/x-www-form-urlencoded"));

            // Appel asynchrone
            var response = await HttpClientHelper.sendRequestAsync(request);
            if (response != null)
            {
                if ((response.StatusCode == HttpStatusCode.OK) && (response.Content != null))
                {
                    RequestResultPost result = JsonConvert.DeserializeObject<RequestResultPost>(await response.Content.ReadAsStringAsync());

                    return result;
                }
            }
            // Null covers both a missing response and any non-OK status, so callers cannot tell
            // these cases apart.
            return null;
        }

        /*
         * Delete a friendly game
         */
        public async Task<bool> removeFriendlyGame(long friendlyGameId)
        {
            // Url Appel
            var app = Xamarin.Forms.Application.Current as App;

            var url = Url + "/" + friendlyGameId;

            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Delete, new Uri(url));
            // Header
            request.Headers.Add("ff-pkey", app.getSollazaPkey);
            // Header security
            HeaderSecurity hs = new HeaderSecurity();
            request.Headers.Add("ff-security", hs.generateHeaderForApi(app.currentUSerPwd));
            // Header license
            request.Headers.Add("ff-license", app.currentUserLicence); // Habilitation Usager


            // Appel asynchrone
            var response = await HttpClientHelper.sendRequestAsync(request);
            if (response != null)
            {
                // Only 200 counts as deleted; another success code such as 204 No Content would
                // return false.
                if ((response.StatusCode == HttpStatusCode.OK) && (response.Content != null))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
