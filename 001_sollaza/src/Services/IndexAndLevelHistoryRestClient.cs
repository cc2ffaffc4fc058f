/*
 * Fetches the signed-in user's index and level history from the REST API and turns the JSON reply
 * into an IndexAndLevelHistory. getMyHisto reads credentials from the running App and sends them
 * as three custom headers through HttpClientHelper. It then deserializes the body into the private
 * RequestResult shape and copies its lists across. A missing response, a non-OK status, missing
 * content or a body that deserializes to null all yield null, so callers must check the result.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using sollaza.Models;
using Newtonsoft.Json;
using Xamarin.Forms;
using System.Net.Http;
using System.Net.Http.Headers;
using sollaza.Util;
using static sollaza.Util.UrlHelper;

namespace sollaza.Services
{
    public class IndexAndLevelHistoryRestClient
    {
        /// <summary>
        /// Built once per instance from the history action constant; the request is sent to this
        /// exact URI with no query string added.
        /// </summary>
        readonly private string Url = sollaza.Util.UrlHelper.FormUrlRestAPI(sollaza.Util.UrlHelper.ACTION_HISTO_INDEX);

        /// <summary>
        /// Mirrors the JSON reply: the property names ehcp and level must match the payload keys
        /// for the deserializer to fill them.
        /// </summary>
        private class RequestResult
        {
            public List<EhcpEntry> ehcp { get; set; }
            public List<LevelEntry> level { get; set; }
        }

        public async Task<IndexAndLevelHistory> getMyHisto()
        {
            App app = Xamarin.Forms.Application.Current as App;
            
            var request = new HttpRequestMessage(HttpMethod.Get, new Uri(this.Url));
            request.Headers.Add("ff-pkey", app.getSollazaPkey);
            HeaderSecurity hs = new HeaderSecurity();
            request.Headers.Add("ff-security", hs.generateHeaderForApi(app.currentUSerPwd));
            request.Headers.Add("ff-license", app.currentUserLicence);

            HttpResponseMessage response = await HttpClientHelper.sendRequestAsync(request);

            if (response != null)
            {
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    if (response.Content != null)
                    {
                        RequestResult requestResult = JsonConvert.DeserializeObject<RequestResult>(await response.Content.ReadAsStringAsync());
                        IndexAndLevelHistory indexAndLevelHistory = new IndexAndLevelHistory();
                        // Both lists start empty, so a reply lacking either key still gives
                        // non-null lists; only keys that are present and non-null replace them.
                        indexAndLevelHistory.ehcpList = new List<EhcpEntry>();
                        indexAndLevelHistory.levelList = new List<LevelEntry>();
                          
                        if(requestResult != null)
                        {
                            if (requestResult.ehcp != null ) indexAndLevelHistory.ehcpList = requestResult.ehcp;
                            if (requestResult.level != null) indexAndLevelHistory.levelList = requestResult.level;
                            return indexAndLevelHistory;
                        }
                        else return null;

                    }
                   
                }
                else
                {
                    if (response.Content != null)
                    {
                        // The error body is read and thrown away; the caller only ever sees null.
                        await response.Content.ReadAsStringAsync();
                    }
                    return null;

                }
            }
            return null;
        }


    }
}
