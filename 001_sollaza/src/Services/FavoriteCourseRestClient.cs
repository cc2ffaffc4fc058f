/*
 * Lists, adds and deletes the current user's favorite courses on one REST endpoint, sharing no
 * state but the base Url. Each method builds its request against that Url and adds the pkey,
 * security and license headers taken from the current App. It sends the request through
 * HttpClientHelper and reduces the reply to a value, null or false. Listing and deleting need 200
 * OK, while adding needs 202 Accepted.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using sollaza.Models;
using sollaza.Util;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Xamarin.Forms;

namespace sollaza.Services
{
	public class FavoriteCourseRestClient {

		readonly string Url = UrlHelper.FormUrlRestAPI(UrlHelper.ACTION_FAVORITES_COURSES);

		class RequestResult
		{
			public int nbFound { get; set; }
			public double lastUpdate { get; set; }
			public List<FavoriteCourse> results { get; set; }
		}
		/// <summary>
		/// Reply to an add: the new favorite's id arrives as a string and is parsed into a long
		/// before being stored on the returned object.
		/// </summary>
		public class RequestResponse
		{
			public string favoritecourse_id { get; set; }
		}

		public FavoriteCourseRestClient()
		{
		}


		/// <summary>
		/// Returns null both on failure and when the server reports no favorites, so callers cannot
		/// tell the two apart.
		/// </summary>
		public async Task<List<FavoriteCourse>> getFavoriteCourses()
		{
			Uri uri = new Uri(Url);

			App currentApp = (Application.Current as App);

			// ************************
			// Request settings
			// ************************
			HttpRequestMessage request;

			HeaderSecurity _secu = new HeaderSecurity();
			request = new HttpRequestMessage(HttpMethod.Get, uri);
			request.Headers.Add("ff-pkey", currentApp.getSollazaPkey);
			request.Headers.Add("ff-security", _secu.generateHeaderForApi(currentApp.currentUSerPwd));
			request.Headers.Add("ff-license", currentApp.currentUserLicence);

			var response = await HttpClientHelper.sendRequestAsync(request);

			if (response != null && response.StatusCode == System.Net.HttpStatusCode.OK && response.Content != null)
			{
				var requestResult = JsonConvert.DeserializeObject<RequestResult>(await response.Content.ReadAsStringAsync());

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


		public async Task<FavoriteCourse> addFavoriteCourse(string _club_id, string _course_id)
		{
			Uri uri = new Uri(Url);

			App currentApp = (Application.Current as App);

			// ************************
			// Request body
			// ************************

			FavoriteCourse favorite = new FavoriteCourse();
			favorite.club_id = _club_id;
			favorite.course_id = _course_id;

			// ************************
			// Request settings
			// ************************
			HttpRequestMessage request;

			HeaderSecurity _secu = new HeaderSecurity();
			request = new HttpRequestMessage(HttpMethod.Post, uri);
			request.Headers.Add("ff-pkey", currentApp.getSollazaPkey);
			request.Headers.Add("ff-security", _secu.generateHeaderForApi(currentApp.currentUSerPwd));
			request.Headers.Add("ff-license", currentApp.currentUserLicence);

			// The body is favorite serialized as JSON, with only club_id and course_id set, sent
			// under the media type application/x-www-form-urlencoded.
			request.Content = new StringContent(JsonConvert.SerializeObject(favorite), Encoding.UTF8, "application/x-www-form-urlencoded");

			var response = await HttpClientHelper.sendRequestAsync(request);

			// Only 202 Accepted counts as success here; any other status, including 200, yields
			// null.
			if (response != null && response.StatusCode == System.Net.HttpStatusCode.Accepted && response.Content != null)
			{
				var _result = JsonConvert.DeserializeObject<RequestResponse>(await response.Content.ReadAsStringAsync());
				try
				{
					if (_result.favoritecourse_id != null)
					{
						// Convert throws on a non-numeric id, and the catch below turns that into
						// null. An id of zero or less is not stored, but favorite is still returned
						// with favoritecourse_id left at its default.
						var _convert = Convert.ToInt64(_result.favoritecourse_id);
						if (_convert > 0)
						{
							favorite.favoritecourse_id = _convert;
						}
						return favorite;
					}
					else
					{
						return null;
					}
				}
				catch (Exception ex)
				{
					return null;
				}
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Returns true for a 200 reply with content without reading the body; any other outcome,
		/// including a null response, gives false.
		/// </summary>
		public async Task<bool> removeFavoriteCourse(long course_id)
		{
			// The id goes into the path, so 42 sends DELETE to Url + "/42".
			Uri uri = new Uri(Url + "/" + course_id);
			App currentApp = (Application.Current as App);

			// ************************
			// Request settings
			// ************************
			HttpRequestMessage request;

			HeaderSecurity _secu = new HeaderSecurity();
			request = new HttpRequestMessage(HttpMethod.Delete, uri);
			request.Headers.Add("ff-pkey", currentApp.getSollazaPkey);
			request.Headers.Add("ff-security", _secu.generateHeaderForApi(currentApp.currentUSerPwd));
			request.Headers.Add("ff-license", currentApp.currentUserLicence);

			var response = await HttpClientHelper.sendRequestAsync(request);

			if (response != null && response.StatusCode == System.Net.HttpStatusCode.OK && response.Content != null)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
	}
}
