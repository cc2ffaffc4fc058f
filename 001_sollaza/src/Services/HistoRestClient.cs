using sollaza.Models;
using System;
using System.Threading.Tasks;
using sollaza.Util;
using System.Net.Http;
using Xamarin.Forms;
using Newtonsoft.Json;

namespace sollaza.Services
{
	/// <summary>
	/// HistoRestClient is the REST client for the Historical thresholds in New utilization levels.
	/// Both calls get the information on the last 3 years for the current license
	/// </summary>
	public class HistoRestClient
	{
		// Two urls from helper, one for each call going to the API.
		readonly string UrlIndex = UrlHelper.FormUrlRestAPI (UrlHelper.ACTION_HISTOINDEX);
        /// <summary>
        /// Both URLs are built once per client instance, when the fields are initialised.
        /// </summary>
        readonly string UrlLevel = UrlHelper.FormUrlRestAPI (UrlHelper.ACTION_HISTOLEVEL);

        //---------------------------------------------------------------------------
        /// <summary>
        /// constructor of HistoRestClient;
        /// </summary>
        public HistoRestClient ()
		{
		}

        //---------------------------------------------------------------------------
        /// <summary>
        /// <c>Get the historical data for the utilization levels.</c> 
        /// </summary>
        /// <returns>
        /// returns the level object containing the returned data
        /// </returns>
        public async Task<HistoLevel> GetHistoLevel()
        {
            // Application.Current is cast to App; if it is another type the cast gives null and
            // the header lines below throw.
            var _app = Xamarin.Forms.Application.Current as App;

            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Get,
                RequestUri = new Uri(UrlLevel),
            };
            // The key, security and licence headers go on every call; these header names must
            // match what the service expects.
            request.Headers.Add("ff-pkey", _app.getSollazaPkey);

            // Add the security header to your request.
            HeaderSecurity security = new HeaderSecurity();
            // The token is built again for every request from the stored password, so a password
            // change applies to the next call.
            request.Headers.Add("ff-security", security.generateHeaderForApi(_app.currentUSerPwd));

            // Add the License header to your request.
            request.Headers.Add("ff-license", _app.currentUserLicence);

            // A null response is treated below as a failed call and turns into a null result.
            var response = await HttpClientHelper.sendRequestAsync(request);

            if (response != null)
            {
                // Only a 200 reply with a body is read; any other status, including other 2xx
                // codes, ends in null so callers cannot tell an error from an empty history.
                if (response.StatusCode == System.Net.HttpStatusCode.OK && response.Content != null)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    // If the body is empty or the JSON literal null, DeserializeObject returns
                    // null and the results check below throws a NullReferenceException instead of
                    // returning null.
                    HistoLevel levelObject = JsonConvert.DeserializeObject<HistoLevel>(content);

                    // Return the levels. Success.
                    if (levelObject.results != null && levelObject.results.Count > 0)
                    {
                        return levelObject;
                    }

                    // A reply with no results list or an empty one counts as no data, the same as
                    // a failed call.
                    return null;

                }
                else
                {
                    // something wrong. Dealing with errors
                    var errors = await response.Content.ReadAsStringAsync();
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        //---------------------------------------------------------------------------
        /// <summary>
        /// <c>Get a historical index variation.</c> 
        /// this is the variation of the Index in the previous 3 years
        /// </summary>
        /// <returns>
        /// returns the index object containing the returned data
        /// </returns>
        public async Task<HistoIndex> GetHistoIndex()
        {
            // As in the level call, App must be the running application type or the header lines
            // throw.
            var _app = Xamarin.Forms.Application.Current as App;

            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Get,
                RequestUri = new Uri(UrlIndex),
            };
            request.Headers.Add("ff-pkey", _app.getSollazaPkey);

            // Add the security header to your request.
            HeaderSecurity security = new HeaderSecurity();
            request.Headers.Add("ff-security", security.generateHeaderForApi(_app.currentUSerPwd));

            // Add the License header to your request.
            request.Headers.Add("ff-license", _app.currentUserLicence);

            var response = await HttpClientHelper.sendRequestAsync(request);

            if (response != null)
            {
                if (response.StatusCode == System.Net.HttpStatusCode.OK && response.Content != null)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    // Same rules as the level call: a null or empty body throws at the results
                    // check, and an empty results list gives null.
                    HistoIndex indexObject = JsonConvert.DeserializeObject<HistoIndex>(content);

                    // Return the index variations. Success.
                    if (indexObject.results != null && indexObject.results.Count > 0)
                    {
                        return indexObject;
                    }

                    return null;

                }
                else
                {
                    // something wrong. Dealing with errors
                    var errors = await response.Content.ReadAsStringAsync();
                    return null;
                }
            }
            else
            {
                return null;
            }
        }
    }
}
