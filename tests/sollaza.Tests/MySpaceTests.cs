/*
 * Checks the member space reached from the second home entry: the hub's member labels, what it
 * shows when signed out, restricted or offline, and the competitions, tee times, results and
 * rankings lists it opens. Tests sign in through the fixture, tap the hub's buttons and match rows
 * and labels in the screen text that Do returns.
 */
using System.Linq;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using static sollaza.Tests.PhoneFixture;

namespace sollaza.Tests
{
	// The member space hub and its four pages: results, competitions, tee times, rankings.
	[Collection("phone")]
	public class MySpaceTests
	{
		readonly PhoneFixture phone;
		public MySpaceTests(PhoneFixture phone) { this.phone = phone; }

		[Fact]
		public void Hub_ShowsTheMember_AndTheHistory()
		{
			phone.SignIn("123456", "Birdie2026");
			string screen = Do("item HelpMenuListView 2");

			Assert.Contains("nameLabel  label: Mme Julie MARTIN", screen);
			// Only the start of the label is matched; more text follows the index inside the
			// parentheses.
			Assert.Contains("indexLabel  label: 18.4 (", screen);
			Assert.Contains("levelLabel  label: 12.4", screen);
			Assert.Contains("label: 19.8", screen);
			Assert.Contains("resultsBtn  button: Mes résultats", screen);
		}

		[Fact]
		public void Hub_SignedOut_Offline_OrWithoutValidAccess_ShowsItsArea()
		{
			phone.Home();
			// Signed out, the hub shows the not-connected area instead of the member data.
			Assert.Contains("label: Vous n'êtes pas connecté", Do("item HelpMenuListView 2"));

			phone.SignIn("345678", "Bogey2026");
			// The account with an ended service raises the tolerance alert at sign-in, so it is
			// answered before the entry opens.
			string restricted = Do("answer OK", "item HelpMenuListView 2");
			Assert.Contains("Une licence valide est nécessaire", restricted);
			Assert.DoesNotContain("resultsBtn", restricted);

			phone.SignIn("123456", "Birdie2026");
			// Going offline while the hub opens shows the no-connection area.
			Assert.Contains("Aucune connexion Internet", Do("offline", "item HelpMenuListView 2"));
			// The connection comes back: the missing profile is fetched, then the page refreshes itself.
			((App)Application.Current).myProfil = null;
			// With the profile cleared, the return of the network alone must fetch it and redraw
			// the hub with the member's name.
			Assert.Contains("nameLabel", Do("online"));
		}

		[Fact]
		public void Competitions_ListTheFinishedOnes_WithTheAdRow_AndOpenTheirDetail()
		{
			phone.SignIn("123456", "Birdie2026");
			string screen = Do("item HelpMenuListView 2", "tap competitionsBtn");

			// The list puts the ad row first, so the first competition is row 2.
			Assert.Contains("1. (ad)", screen);
			Assert.Contains("2. Coupe d'automne | Les Pins", screen);
			Assert.Contains("Index de jeu | 18.4 | Score brut | 94 | Score net / Stb | 35", screen);
			// Row 2 is the first competition, and selecting it opens its detail page under the
			// server address.
			Do("item myResultsListView 2");
			Assert.Contains("opened " + phone.Server + "competitions/501", Phone.Output);
		}

		[Fact]
		public void TeeTimes_RefreshReloadsThem()
		{
			phone.SignIn("123456", "Birdie2026");
			Do("item HelpMenuListView 2", "tap departuresBtn");
			var app = (App)Application.Current;
			// Clearing the loaded tee times makes the refresh fetch them again; without it, the
			// old data already on screen would satisfy the assertions.
			app.myProfil.myTeeTimes = null;

			string screen = Do("refresh myResultsListView");

			Assert.Contains("Trophée de Noël | Les Pins", screen);
			Assert.Contains("09:40", screen);
		}

		[Fact]
		public void Results_ShowGrossAndNet()
		{
			phone.SignIn("123456", "Birdie2026");
			string screen = Do("item HelpMenuListView 2", "tap resultsBtn");
			Assert.Contains("Grand Prix du Lac | Le Lac", screen);
			Assert.Contains("Score brut | 97 | Score net / Stb | 78", screen);
		}

		[Fact]
		public void Ranking_HidesRanksOfZero_AndPlacesTheAdRowFourth()
		{
			phone.SignIn("123456", "Birdie2026");
			string screen = Do("item HelpMenuListView 2", "tap ranksBtn");

			// A rank row shows the category, the position and the number of entrants.
			Assert.Contains("1. NATIONAL | 2 | / | 4", screen);
			Assert.Contains("4. (ad)", screen);
			Assert.Contains("MID-AMATEURS | 1 | / | 1", screen);
			// A category whose rank is zero is left out of the list.
			Assert.DoesNotContain("JEUNES", screen);
			// Nine rows counts the ad row along with the ranks that remain.
			Assert.Contains("myResultsListView: list, 9 rows", screen);
		}
	}
}
