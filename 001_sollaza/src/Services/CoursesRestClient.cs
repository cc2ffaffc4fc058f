/*
 * Fetches the courses of one club from the REST API with a GET request that carries two custom
 * headers built from the current App's key and stored password. It deserializes the JSON envelope
 * and hands back only its results list. Null stands for every unsuccessful outcome: no response, a
 * status other than 200, missing content, or an empty list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using sollaza.Models;
using sollaza.Util;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Forms;

namespace sollaza.Services
{
	public class CoursesRestClient {

		readonly string Url = UrlHelper.FormUrlRestAPI(UrlHelper.ACTION_COURSES);

		/// <summary>
		/// Shape of the JSON reply; only results is read, and nbFound and lastUpdate are parsed but
		/// ignored.
		/// </summary>
		class RequestResult
		{
			public int nbFound { get; set; }
			public double lastUpdate { get; set; }
			public List<Course> results { get; set; }
		}

		public CoursesRestClient()
		{
		}


		public async Task<List<Course>> getCoursesByClubId(string club_id)
		{
			// The club id is appended as a path segment, so "12" targets Url + "/12".
			Uri uri = new Uri(Url + "/" + club_id);

			App currentApp = (Application.Current as App);

			// ************************
			// Request settings
			// ************************
			HttpRequestMessage request;

			HeaderSecurity _secu = new HeaderSecurity();
			request = new HttpRequestMessage(HttpMethod.Get, uri);

			request.Headers.Add("ff-pkey", currentApp.getSollazaPkey);
			request.Headers.Add("ff-security", _secu.generateHeaderForApi(currentApp.currentUSerPwd));

			var response = await HttpClientHelper.sendRequestAsync(request);

			if (response != null && response.StatusCode == System.Net.HttpStatusCode.OK && response.Content != null)
			{
				// The body is read by blocking on .Result instead of awaiting it.
				var requestResult = JsonConvert.DeserializeObject<RequestResult>(response.Content.ReadAsStringAsync().Result);

				if (requestResult.results != null && requestResult.results.Count > 0)
				{
					return requestResult.results;
				}
				else
				{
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
