/*
 * Drives the friendly-game screens of one shared phone with text commands and checks the screen
 * text each command returns. A test signs a member in, then NewCard, Settings and Scores, called
 * in that order, take it from the games list to a chosen course, through every game setting, to
 * strokes entered and validated. Row cuts one numbered row out of a screen dump for cell-by-cell
 * checks. The server-side case first posts a game directly to the server with an hourly signature,
 * then opens and deletes it in the app.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using static sollaza.Tests.PhoneFixture;

namespace sollaza.Tests
{
	// Friendly games: the list, a new scorecard (settings, scores, totals), saves, reset, resume, reopen, delete.
	[Collection("phone")]
	public class FriendlyGameTests
	{
		readonly PhoneFixture phone;
		/// <summary>
		/// xUnit gives every class in the "phone" collection the same PhoneFixture instance and
		/// runs those classes one after another rather than in parallel, which the single phone
		/// they share depends on.
		/// </summary>
		public FriendlyGameTests(PhoneFixture phone) { this.phone = phone; }

		/// <summary>From the friendly games list to the scorecard of a course of Golf des Pins.</summary>
		static string NewCard(int course)
		{
			Do("item HelpMenuListView 3");
			// Two prompts are answered before the golf list appears; list items are numbered from
			// 1, so item 1 is the first golf listed.
			Do("tap " + Handle("Nouvelle carte de score"), "answer Nouvelle carte de score", "answer OK", "item golfsListView 1");
			return Do("item CoursesListView " + course);
		}

		static string Settings(string formula, string type, string tee)
		{
			// The formula and game type are element names and the tee is a label found through
			// Handle; Start_IsRefusedUntilEverySettingIsChosen shows that starting with none of
			// these chosen raises an alert instead.
			Do("tap btnSettingsCalculIndex", "tap " + formula, "tap " + type, "tap btnSettingsDate", "pick datePicker 11/12/2026", "pick timePicker 10:00");
			Do("tap " + Handle(tee));
			return Do("tap " + Handle("Commencer la partie"));
		}

		/// <summary>Strokes hole by hole, entered in the score popup, then validated.</summary>
		static string Scores(params int[] strokes)
		{
			Do("tap score1Layout");
			for (int h = 0; h < strokes.Length; h++)
			{
				// Each hole takes one more tap than its stroke count: Scores(4, ...) taps five
				// times on hole 1, and the card then shows 4 for that hole.
				for (int i = 0; i <= strokes[h]; i++) Phone.Run("tap plusScoreButton");
				// The hole is advanced after every hole but the last, so no empty hole is left
				// open before validating.
				if (h < strokes.Length - 1) Phone.Run("tap plusHoleButton");
			}
			return Do("tap updateScore");
		}

		/// <summary>
		/// The rest of the line after "row N: " is captured; "row 1" cannot match "row 10" because
		/// ": " must follow the number, and a missing row gives an empty string.
		/// </summary>
		static string Row(string screen, int row) => System.Text.RegularExpressions.Regex.Match(screen, @"(?m)row " + row + @": (.*)$").Groups[1].Value;

		[Fact]
		public void MyGames_ShowsNoGameArea_ForAMemberWithoutGames()
		{
			phone.SignIn("234567", "Eagle2026");
			string screen = Do("answer Ignorer", "item HelpMenuListView 3");
			Assert.Contains("label: Aucune partie amicale", screen);
			Assert.Contains("myResultsListView: list, 1 rows", screen);
		}

		[Fact]
		public void Start_IsRefusedUntilEverySettingIsChosen()
		{
			phone.SignIn("123456", "Birdie2026");
			NewCard(2);
			// Start is tapped straight after the course is chosen, with no formula, type, date or
			// tee set.
			Assert.Contains("[alert] Attention - Veuillez choisir tous les paramètres", Do("tap " + Handle("Commencer la partie")));
		}

		[Fact]
		public void NineHoleStableford_CountsReceivedStrokesAndPoints_AndIsSavedToTheServer()
		{
			phone.SignIn("123456", "Birdie2026");
			NewCard(2);
			Settings("btnSettingsFormulaStableford", "btnSettingsGameTypeOut", "R");
			string card = Scores(4, 5, 4, 5, 4, 5, 4, 5, 4);

			// Received: index x slope / 113 + SSS - par, spread by handicap (hole 2 is handicap 1).
			Assert.Equal(9 + 1, Row(card, 1).Split(" | ").Length);
			// Par is the first token of each cell: five 3s and four 4s make the total of 31.
			Assert.Equal("3 4 3 4 3 4 3 4 3 31", string.Join(" ", Row(card, 0).Split(" | ").Select(c => c.Split(' ')[0])));
			// The stroke value is the token just before the last one in each cell; five 4s and
			// four 5s make 40.
			Assert.Equal(new[] { "4", "5", "4", "5", "4", "5", "4", "5", "4", "40" }, Row(card, 2).Split(" | ").Select(c => c.Split(' ').Reverse().Skip(1).First()));
			// Stableford points: 2 + par - (strokes - received).
			var par = new[] { 3, 4, 3, 4, 3, 4, 3, 4, 3 };
			var strokes = new[] { 4, 5, 4, 5, 4, 5, 4, 5, 4 };
			var received = Row(card, 1).Split(" | ").Take(9).Select(int.Parse).ToArray();
			// For example, hole 1 has par 3 and 4 strokes, so with 1 stroke received it scores 2 +
			// 3 - (4 - 1) = 2; a result below zero counts as 0.
			var points = Enumerable.Range(0, 9).Select(h => Math.Max(0, 2 + par[h] - (strokes[h] - received[h]))).ToArray();
			Assert.Equal(string.Join(" | ", points) + " | " + points.Sum(), Row(card, 3));
			// One over par: a bogey's box colour (BogeyScoreColor).
			Assert.StartsWith("[score1Layout] (box #FF1E88E5) 4", Row(card, 2));

			Assert.Contains("[alert] Partie enregistrée - Votre partie a été enregistrée. Votre nouvel index est", Do("tap " + Handle("check")));
			string list = Do("answer OK");
			Assert.StartsWith("=== Mes parties amicales ===", list);
			Assert.Contains("Le Petit Bois | Les Pins | 11/12/2026 | Nouvel index", list);
		}

		[Fact]
		public void LocalGame_IsResumed_WithItsScores()
		{
			phone.SignIn("123456", "Birdie2026");
			NewCard(1);
			Settings("btnSettingsFormulaStrokePlay", "btnSettingsGameTypeTotal", "J");
			Scores(5, 4);

			// Leaving the card and answering the prompt keeps the game on the phone; reopening the
			// same golf and course and answering yes brings it back.
			Do("back", "back", "answer OK");
			string resumed = Do("item golfsListView 1", "item CoursesListView 1", "answer Oui");
			Assert.StartsWith("[score1Layout] (box", Row(resumed, 2));
			// Out, In and Total of the par row and of the strokes entered (5 + 4 on holes 1 and 2).
			var par = Row(resumed, 0).Split(" | ").Select(c => c.Split(' ')[0]).ToArray();
			Assert.Equal(new[] { "36", "36", "72" }, new[] { par[9], par[19], par[20] });
			Assert.StartsWith("9 ", Row(resumed, 2).Split(" | ")[9]);
			Assert.StartsWith("9 ", Row(resumed, 2).Split(" | ")[20]);
			Assert.Contains("gameDataLabel  label: 11/12/2026 - 10h00 - SP - 18 trous", resumed);

			Assert.Contains("row 10: [", Do("tap " + Handle("reset"), "answer Oui"));
		}

		[Fact]
		public void ServerGame_Reopens_WithItsNineAndFormula_AndCanBeDeleted()
		{
			// A back-nine stroke-play game saved on the server for Pierre.
			PostGame("000234567", "Eagle2026", "9R");
			phone.SignIn("234567", "Eagle2026");
			string list = Do("answer Ignorer", "item HelpMenuListView 3");
			Assert.Contains("2. Les Pins | Les Pins | 01/12/2026", list);

			string card = Do("item myResultsListView 2");
			Assert.Contains("gameDataLabel  label: 01/12/2026 - 09h00 - SP - 9 trous retour", card);

			Do("back");
			// After the delete, the list has a single row, the same count as for a member with no
			// games.
			Assert.Contains("myResultsListView: list, 1 rows", Do("context myResultsListView 2 Supprimer", "answer Oui"));
		}

		void PostGame(string licence, string password, string played)
		{
			string hour = DateTime.UtcNow.ToString("yyyyMMddHH");
			// The signature is the lowercase hex MD5 of password, passphrase and the current UTC
			// hour as yyyyMMddHH, so its value changes every hour.
			string security = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(password + "YOUR_API_PASSPHRASE" + hour))).ToLowerInvariant();
			// Holes 10 to 18 get 5 gross strokes each and holes 1 to 9 get none, which matches the
			// back nine named by played and the gross of 45.
			var holes = string.Join(",", Enumerable.Range(1, 18).Select(i => $"\"t{i}\":{{\"gross\":{(i > 9 ? 5 : 0)},\"putt\":2,\"net\":4,\"cps\":1}}"));
			string body = "{\"friendlygame_id\":0,\"game_date\":\"01/12/2026\",\"game_hour\":\"09:00\",\"game_formula_code\":\"1\",\"game_holes\":9,"
				+ "\"hole_played\":\"" + played + "\",\"club_id\":\"101\",\"course_id\":\"1011\",\"tee_number\":\"3\",\"slope\":128.0,\"sss\":35.6,"
				+ "\"ehcp_type\":0,\"ehcp\":\"0.0\",\"ehcp_old\":\"0.0\",\"opt_putt\":1,\"gross\":45,\"net\":36," + holes + "}";
			using (var http = new HttpClient())
			{
				// The body is JSON, though it is sent with the form-urlencoded content type.
				var request = new HttpRequestMessage(HttpMethod.Post, phone.Server + "api/friendlygames") { Content = new StringContent(body, Encoding.UTF8, "application/x-www-form-urlencoded") };
				request.Headers.Add("ff-pkey", "YOUR_API_PKEY");
				request.Headers.Add("ff-security", security);
				request.Headers.Add("ff-license", licence);
				// The call blocks on Result, and any status other than success fails the test.
				Assert.True(http.SendAsync(request).Result.IsSuccessStatusCode);
			}
		}
	}
}
