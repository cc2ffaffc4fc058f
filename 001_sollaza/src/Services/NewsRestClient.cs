/*
 * Fetches news items as JSON over HTTP and returns them as lists of NewsModel. getNews forwards to
 * the private getNewsWithParams with a fixed page of 30 items from offset 0 and the video flag
 * off. getNewsForConnectedUSer takes a caller-supplied URL and adds the user's security and
 * licence headers taken from the running App. Both paths send through HttpClientHelper and
 * deserialize into the private RequestResult. They return only its news list and give null rather
 * than an empty list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using sollaza.Models;
using sollaza.Util;
using Newtonsoft.Json;
using Xamarin.Forms;
using static sollaza.Util.UrlHelper;
using System.Net.Http;
using System.Net.Http.Headers;

namespace sollaza.Services
{
    public class NewsRestClient
    {


        readonly private string Url = sollaza.Util.UrlHelper.FormUrlWWW(sollaza.Util.UrlHelper.ACTION_NEWS);

        /// <summary>
        /// Only news is read from this shape; the paging and filter fields are filled by the
        /// deserializer but never used here.
        /// </summary>
        private class RequestResult
        {
            public int page { get; set; }

            public Double limit { get; set; }

            public bool onlyVideo { get; set; }
            public bool onlyPremium { get; set; }
            public int resultCount { get; set; }

            public List<NewsModel> news { get; set; }
        }

        public NewsRestClient()
        {
        }

        async Task<List<NewsModel>> getNewsWithParams(int limit, int offset, int isVideo, int isPremium)
        {

            // The unnamed timestamp at the end makes each request URL distinct down to the
            // millisecond; the flags go out as integers, so the caller decides the values, such as
            // 0 or 1.
            string url = this.Url + "?" + "limit=" + Convert.ToString(limit) + "&offset=" + Convert.ToString(offset) + "&isVideo=" + Convert.ToString(isVideo) 
                         + "&isPremium=" + Convert.ToString(isPremium) + "&" +DateTime.Now.ToString("yyyyMMddhhmmssfff");

            var request = new HttpRequestMessage(HttpMethod.Get, new Uri(url));
            request.Headers.Add("ff-key", "YOUR_FF_API_KEY");

            HttpResponseMessage response = await HttpClientHelper.sendRequestAsync(request);

            if (response != null)
            {
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    if (response.Content != null)
                    {
                        RequestResult requestResult = JsonConvert.DeserializeObject<RequestResult>(await response.Content.ReadAsStringAsync());

                        // An empty news array is reported as null, the same result as a failed
                        // request.
                        if (requestResult.news != null &&  requestResult.news.Count > 0) return requestResult.news;
                        else return null;
                    }
                   
                }
                else
                {
                    if (response.Content != null)
                    {
                        await response.Content.ReadAsStringAsync();
                    }
                    return null;
                }
            }
            return null;
        }


        public async Task<List<NewsModel>> getNews(int isPremium)
        {
            List<NewsModel> newsList = null;
            // Traced: getNews(1) requests the URL with limit=30&offset=0&isVideo=0&isPremium=1
            // followed by the timestamp.
            newsList = await getNewsWithParams(30, 0, 0, isPremium);
            return newsList;
        }

        public async Task<List<NewsModel>> getNewsForConnectedUSer(string _url)
        {
            // The URL passed in should carry no query string of its own, because the timestamp is
            // appended after a new question mark.
            var request = new HttpRequestMessage(HttpMethod.Get, new Uri(_url+"?"+DateTime.Now.ToString("yyyyMMddhhmmssfff")));
            request.Headers.Add("ff-key", "YOUR_FF_API_KEY");
            App app = Xamarin.Forms.Application.Current as App;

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

                        if (requestResult.news != null && requestResult.news.Count > 0) return requestResult.news;
                        else return null;

                    }
                }
                else
                {
                    // Unlike getNewsWithParams, the error body is not read before returning null.
                    return null;
                }
            }
            // Also reached when an OK response has no content.
            return null;
        }

    }
}
