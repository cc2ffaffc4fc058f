using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace sollaza.Util
{
    public class HttpClientHelper
    {
        static public HttpClient httpClient;

        /// <summary>
        /// Adds source and platform headers, then sends the request. Returns null on any exception,
        /// including the 8-second timeout. Error status codes still come back as responses. The
        /// client and the response are this call's own, and the response body is already read.
        /// </summary>
        public static async Task<HttpResponseMessage> sendRequestAsync(HttpRequestMessage httpRequest)
        {
            using var httpClient = new HttpClient();
            httpClient.Timeout = TimeSpan.FromSeconds(8);

            HttpResponseMessage response = new HttpResponseMessage();

            App _application = Application.Current as App;
            httpRequest.Headers.Add("ff-source", _application.getSollazaAppSource);

            // Every platform other than Android is reported as "ios".
            string _platform = Device.RuntimePlatform == Device.Android ? "android" : "ios";
            httpRequest.Headers.Add("ff-plateform", _platform);

            try
            {
                response = await httpClient.SendAsync(httpRequest);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
                response = null;
            }

            return response;
        }

        /// <summary>
        /// Returns null on any failure or after 4 seconds. The caller owns the returned stream and
        /// must dispose it.
        /// </summary>
        public static async Task<Stream> GetStreamAsync(Uri imageUrl)
        {
            httpClient = new HttpClient();
            httpClient.Timeout = TimeSpan.FromSeconds(4);

            try
            {
                return await httpClient.GetStreamAsync(imageUrl);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns null on any failure or after 4 seconds.
        /// </summary>
        public static async Task<byte[]> GetByteArrayAsync(Uri imageUrl)
        {
            using var httpClient = new HttpClient();
            httpClient.Timeout = TimeSpan.FromSeconds(4);

            try
            {
                return await httpClient.GetByteArrayAsync(imageUrl);
            }
            catch
            {
                return null;
            }
        }
    }
}
