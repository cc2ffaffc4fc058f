/*
 * Three plain list-row models, for competitions, departures and results. Each carries display
 * strings, a detail_url and an isAdItem flag.
 */
using Xamarin.Forms;

namespace sollaza.Models
{
	public class MyCompetitionsListItem
	{
		public string cpt_name { get; set; }

		public string club_shortname { get; set; }
		public string cpt_date { get; set; }
		/// <summary>
		/// These are strings here, unlike the int gross and net in MyFriendlyGamesListItem.
		/// </summary>
		public string score_ehcp { get; set; }

		public string gross { get; set; }

		public string net { get; set; }

		public string detail_url { get; set; }

		public bool isAdItem { get; set; }
	}

	public class MyDeparturesListItem
	{
		public string cpt_name { get; set; }

		public string club_shortname { get; set; }
		public string cpt_date { get; set; }
		public string tee_time { get; set; }

		public string detail_url { get; set; }

		public bool isAdItem { get; set; }
	}

	public class MyResultsListItem
	{
		public string cpt_name { get; set; }

		public string club_shortname { get; set; }
		public string cpt_date { get; set; }

		public string gross { get; set; }

		public string net { get; set; }

		public string detail_url { get; set; }

		public bool isAdItem { get; set; }
	}
}
