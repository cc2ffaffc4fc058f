/*
 * List-row model for one friendly game, with integer gross and net and a long friendlygame_id,
 * unlike the string key in FriendlyGamesTable.
 */
using Xamarin.Forms;

namespace sollaza.Models
{
	public class MyFriendlyGamesListItem
	{

		public string course_name { get; set; }
		public string club_shortname { get; set; }
		public string game_date { get; set; }
		public string idxLabel { get; set; }
		public string ehcp { get; set; }
		public int gross { get; set; }
		public int net { get; set; }
		public long friendlygame_id { get; set; }
		public string club_id { get; set; }
		public string course_id { get; set; }

		public bool isAdItem { get; set; }
	}
}
