/*
 * Checks the news entry, the fifth on the home menu: the public list when signed out, the member
 * feed with its extra article when signed in, offline and refresh behaviour, and opening an
 * article. It also sends push messages to the app and reads its SQLite database to check that only
 * the newest ten are kept.
 */
using System;
using System.IO;
using SQLite;
using Xamarin.Forms.Platform.Android;
using Xunit;
using static sollaza.Tests.PhoneFixture;

namespace sollaza.Tests
{
	// News: the public list or the member feed, refresh, opening an article; push messages kept on the phone.
	[Collection("phone")]
	public class NewsTests
	{
		readonly PhoneFixture phone;
		public NewsTests(PhoneFixture phone) { this.phone = phone; }

		[Fact]
		public void SignedOut_ShowsThePublicNews_DecodedAndDated_WithTheAdRowFourth()
		{
			phone.Home();
			string screen = Do("item HelpMenuListView 5");

			// Four rows are three articles plus the ad row placed fourth.
			Assert.Contains("NewsListView: list, 4 rows", screen);
			Assert.Contains("1. [" + phone.Server + "img/news_n1.png?w=320&h=180] | L'Open de France approche | Samedi 28 novembre 2026, 09:30:00", screen);
			Assert.Contains("3. [" + phone.Server + "img/news_n6.png?w=320&h=180] | Golf & environnement", screen);
			Assert.Contains("4. (ad)", screen);
			// That article appears only in the signed-in feed.
			Assert.DoesNotContain("Équipe de France", screen);
		}

		[Fact]
		public void SignedIn_ShowsTheMemberFeed_WithThePremiumNews()
		{
			phone.SignIn("123456", "Birdie2026");
			string screen = Do("item HelpMenuListView 5");
			Assert.Contains("NewsListView: list, 6 rows", screen);
			Assert.Contains("3. [" + phone.Server + "img/news_n3.png?w=320&h=180] | Équipe de France : le stage d'hiver", screen);
		}

		[Fact]
		public void Refresh_Offline_AndOpeningAnArticle()
		{
			phone.Home();
			Do("item HelpMenuListView 5");
			// Going offline while on the list replaces it with the no-connection label, and going
			// back online reloads the same four rows.
			Assert.Contains("label: Aucune connexion Internet", Do("offline"));
			Assert.Contains("NewsListView: list, 4 rows", Do("online"));
			Assert.Contains("NewsListView: list, 4 rows", Do("refresh NewsListView"));

			// Row 2 is an article, so its page opens.
			Do("item NewsListView 2");
			Assert.Contains("opened " + phone.Server + "actualites/n2", Phone.Output);
		}

		[Fact]
		public void PushMessages_AreStored_KeepingTheNewestTen()
		{
			phone.Home();
			// Eleven messages are pushed, one more than the store keeps.
			for (int i = 1; i <= 11; i++) Phone.Run("push Message " + i + " | Texte " + i);

			// The app's database is opened directly so the stored rows are read without any page.
			var db = new SQLiteConnection(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "SollaZaDb.db3"));
			var titles = db.QueryScalars<string>("select title from Notifications order by id");
			Assert.Equal(10, titles.Count);
			// Ordered by id, the first kept row is message 2: message 1, the oldest, was dropped.
			Assert.Equal("Message 2", titles[0]);
			Assert.Equal("Message 11", titles[9]);
		}
	}
}
