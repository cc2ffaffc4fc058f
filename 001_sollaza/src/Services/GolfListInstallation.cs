/*
 * Downloads the golf list from the REST endpoint and writes it into local storage through a
 * GolfEntity. storeAllGolfs first gets the server's total from getNbGolfs, then calls
 * storeGolfsByPage with a growing offset until the stored count reaches that total or two fetches
 * have failed, reporting progress through the callback. getAllGolfs instead makes one unpaged
 * request and adds each golf separately. Every request sends the app's key in the "ff-pkey"
 * header.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Forms;
using Newtonsoft.Json;
using System.Threading.Tasks;
using sollaza.Models;
using sollaza.Util;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;

namespace sollaza.Services
{
    public class GolfListInstallation
    {
        private Persistence.GolfEntity entity;
        private Position savedPosition;
        /// <summary>
        /// Sent as the limit of each page request and also added to the offset after each stored
        /// page.
        /// </summary>
        private const int PageSize = 100;
        /// <summary>
        /// Returned by storeAllGolfs on success.
        /// </summary>
        private const int limit = 100;
        private readonly string Url = UrlHelper.FormUrlRestAPI(UrlHelper.ACTION_GOLFS);
        
        public GolfListInstallation()
        {
            entity = new Persistence.GolfEntity();
        }

        /// <summary>
        /// Returns the server's nbFound from an unpaged request, or 0 when there is no response,
        /// the status is not OK or there is no content.
        /// </summary>
        private async Task<int> getNbGolfs(){
            var app = Application.Current as App;

            var request = new HttpRequestMessage(HttpMethod.Get, new Uri(this.Url));
            request.Headers.Add("ff-pkey", app.getSollazaPkey);

            var response = await HttpClientHelper.sendRequestAsync(request);
            if (response != null && response.StatusCode == System.Net.HttpStatusCode.OK && response.Content != null)
            {
                RequestResult r = JsonConvert.DeserializeObject<RequestResult>(await response.Content.ReadAsStringAsync());
                // If the body deserializes to null, reading nbFound throws and the catch turns
                // that into 0.
                try
                {
                    return r.nbFound;
                }catch {
                    return 0;
                }
            }
            return 0;
        }

        private async Task<int> checkPosition()
        {
            // Keeps the last known location in savedPosition; the method always returns 0.
            savedPosition = await CrossGeolocator.Current.GetLastKnownLocationAsync();

            return 0;
        }

        /// <summary>
        /// Matches the JSON body: the total count, the paging values echoed by the server and one
        /// page of golfs.
        /// </summary>
        private class RequestResult
        {
            public int nbFound { get; set; }
            public int offset { get; set; }
            public int limit { get; set; }
            public double lastUpdate { get; set; }
            public List<Golf> results {get;set;}
        }

        private async Task<int> storeGolfsByPage(int page, int nb)
        {
            var app = Application.Current as App;
            
            // The page argument is a record offset, not a page index: 0, 100, 200 and so on.
            var finalUrl = Url + "?offset=" + page.ToString();
            finalUrl += "&limit=" + PageSize;

            var request = new HttpRequestMessage(HttpMethod.Get, new Uri(finalUrl));
            request.Headers.Add("ff-pkey", app.getSollazaPkey);

            var response = await HttpClientHelper.sendRequestAsync(request);
            if (response != null && response.StatusCode == System.Net.HttpStatusCode.OK && response.Content != null)
            {
                string responseStr = await response.Content.ReadAsStringAsync();
                RequestResult r = JsonConvert.DeserializeObject<RequestResult>(responseStr);
                if(r.results != null && r.results.Count > 0)
                {
                    List<GolfTable> listOfEntityGolfs = new List<GolfTable>();
                    for(int i = 0; i < r.results.Count; i++)
                    {
                        GolfTable gt = GolfTable.fromJsonObj(r.results[i]);
                        listOfEntityGolfs.Add(gt);
                    }
                    // The whole page is inserted in one call, after all results have been
                    // converted.
                    await entity.insertListOfGolfs(listOfEntityGolfs);

                    return r.limit + nb;
                }
            }
            return 0;
        }

        public async Task<int> getAllGolfs()
        {
            // Replaces the entity, so each call works with a new GolfEntity.
            entity = new Persistence.GolfEntity();
            var app = Application.Current as App;

            var request = new HttpRequestMessage(HttpMethod.Get, new Uri(this.Url));
            request.Headers.Add("ff-pkey", app.getSollazaPkey);

            var response = await HttpClientHelper.sendRequestAsync(request);
            if (response != null && response.StatusCode == System.Net.HttpStatusCode.OK && response.Content != null)
            {
                RequestResult r = JsonConvert.DeserializeObject<RequestResult>(await response.Content.ReadAsStringAsync());
                if(r.results != null && r.results.Count > 0)
                {
                    for(int i = 0; i < r.results.Count; i++)
                    {
                        GolfTable gt = GolfTable.fromJsonObj(r.results[i]);
                        entity.addGolf(gt);
                    }
                }else
                {
                    return 0;
                }
            }

            // Every path returns 0, whether or not golfs were added.
            return 0;
        }

        public async Task<int> storeAllGolfs(golfOnePageInstalled callback)
        {
            int nb = await this.getNbGolfs();

            int nbGolfCurrent = 0;
            int page = 0,compteurFails = 0;

            // When the total is 0 the loop never runs and the method returns 0.
            while(nbGolfCurrent< nb){
                // storeGolfsByPage returns the previous count plus the server's limit, or 0 when
                // the request fails or the page is empty; a failed page keeps the count and the
                // offset, so the same page is asked again.
                int stored = await this.storeGolfsByPage(page, nbGolfCurrent);

                if (stored > 0)
                {
                    nbGolfCurrent = stored;
                    page += PageSize;
                }
                // Progress is offset over total; with 250 golfs the calls get 0.4, 0.8 and then
                // 300/250 = 1.2, so the value can pass 1.
                callback((double)(page)/(double)nb);

                if (stored == 0)
                    compteurFails++;

                // Failures are counted over the whole download, not in a row; the second one sets
                // the count to -1 so the method returns 0.
                if (compteurFails == 2)
                {
                    nbGolfCurrent = -1;
                    break;
                }
            }
            if (nbGolfCurrent <= 0)
            {
                return 0;
            }
            return limit;
        }
    }
}
