/*
 * SQLite row for a friendly game, keyed by the string friendlyGame_id, with the tees and per-hole
 * scores stored as JSON strings.
 */
using SQLite;

namespace sollaza.Models
{
    [Table("FriendlyGames")]
	public class FriendlyGamesTable
	{
		[PrimaryKey]
		public string friendlyGame_id { get; set; }
		public string club_id { get; set; }
		public string course_id { get; set; }
		public string party_dt { get; set; }
		public int calcul { get; set; }
		public int formula { get; set; }
		public int gameType { get; set; }
		public string teesJson { get; set; }
		public string holeScoreJsonArray { get; set; }
	}
}
