/*
 * Drives the golf screens of the shared phone: the installed list sorted by distance, the prompt
 * shown without a position, search, a reset refused offline, the golf card and its buttons, clubs
 * stored with missing data, and the course card under two locales. AroundToulouse gives the phone
 * a position through the SOLLAZA_GPS variable only while it opens the golf list, so later tests
 * start with no position. Button effects are checked in the text printed to Phone.Output, and
 * failures that do not stop a test are checked through Phone.Crashes.
 */
using System;
using System.Linq;
using Plugin.Connectivity;
using sollaza.Models;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using static sollaza.Tests.PhoneFixture;

namespace sollaza.Tests
{
	// Golfs: the installed list (around me, favourites, search, reset), the golf card, the course card.
	[Collection("phone")]
	public class GolfTests
	{
		readonly PhoneFixture phone;
		public GolfTests(PhoneFixture phone) { this.phone = phone; }

		static string AroundToulouse()
		{
			// The position is read when the list asks for the last known location; the finally
			// block clears it even when the command fails, so WithoutPosition_AsksForTheLocation
			// still sees none.
			Environment.SetEnvironmentVariable("SOLLAZA_GPS", "43.6,1.44");
			try { return Do("item HelpMenuListView 4"); }
			finally { Environment.SetEnvironmentVariable("SOLLAZA_GPS", null); }
		}

		[Fact]
		public void FirstOpen_InstallsTheList_AndSortsItByDistanceFromThePhone()
		{
			phone.Home();
			string screen = AroundToulouse();

			Assert.True(((App)Application.Current).isGolfListInstalled);
			Assert.Contains("1. Golf des Pins | 1 km", screen);
			Assert.Contains("2. Golf du Lac | 450 km", screen);
			Assert.Contains("3. Golf de la Forêt | 543 km", screen);
			// The list's fourth row is an ad placed after the three golfs.
			Assert.Contains("4. (ad)", screen);
		}

		[Fact]
		public void WithoutPosition_AsksForTheLocation()
		{
			phone.Home();
			Assert.Contains("[alert] Localisation requise - Veuillez activer le GPS", Do("item HelpMenuListView 4"));
			Do("answer OK");
			// Answering the alert sends the phone to the Android location settings, which shows up
			// in the printed output.
			Assert.Contains("opened android.settings.LOCATION_SOURCE_SETTINGS", Phone.Output);
		}

		[Fact]
		public void Search_FiltersByNameCityPostalCodeOrDepartment()
		{
			phone.Home();
			AroundToulouse();
			Assert.Contains("Golf de la Forêt", Do("tap searchBtn", "type searchBar Seine-et"));
			Assert.Contains("emptyLabel  label: Aucun élément trouvé", Do("type searchBar Bordeaux"));
		}

		[Fact]
		public void Reset_WithoutNetwork_IsRefused()
		{
			phone.Home();
			AroundToulouse();
			// The offline command forces the phone's connection state to offline before the reset
			// is tapped.
			Assert.Contains("Une connexion Internet est nécessaire", Do("offline", "tap " + Handle("Réinitialiser la liste des golfs")));
		}

		[Fact]
		public void GolfCard_ShowsTheClub_ItsCourses_AndItsButtons()
		{
			phone.Home();
			AroundToulouse();
			string card = Do("item golfsListView 1");

			Assert.Contains("golfBanner  image: (picture)", card);
			Assert.Contains("label: Golf des Pins", card);
			Assert.Contains("1. Les Pins - 18T.", card);
			Assert.Contains("2. Le Petit Bois - 9T.", card);
			Do("tap compassButton", "tap phoneButton", "tap webButton");
			// The map, dialer and web buttons are tapped in turn, and each prints what it would
			// open.
			Assert.Contains("opened map Golf des Pins (43.6045, 1.444)", Phone.Output);
			Assert.Contains("opened tel:0561000000", Phone.Output);
			Assert.Contains("opened " + phone.Server + "clubs/101", Phone.Output);
		}

		[Fact]
		public void ClubStoredWithoutCoursesPhotosOrGps_StillOpens()
		{
			phone.Home();
			AroundToulouse();
			// The string "null" is JSON null, so courses, photos and gps are all read back as
			// missing; the card and the compass button must still work without them.
			new sollaza.Persistence.GolfEntity().addGolf(new GolfTable { club_id = "9", club_name = "Golf sans fiche", courses = "null", photos = "null", gps = "null" });
			Phone.WaitIdle();

			string card = Do("tap searchBtn", "type searchBar sans fiche", "item golfsListView 2", "tap compassButton");

			Assert.Contains("label: Golf sans fiche", card);
			Assert.Empty(Phone.Crashes);
		}

		[Fact]
		public void ClubWhoseBannerCannotBeFetched_StillOpens()
		{
			phone.Home();
			AroundToulouse();
			var closed = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			closed.Start();
			// Binding port 0 lets the system choose a free port, and stopping the listener right
			// away leaves nothing listening there, so the banner request is refused.
			int port = ((System.Net.IPEndPoint)closed.LocalEndpoint).Port;
			closed.Stop();
			string photos = "{\"vignette\":\"http://127.0.0.1:" + port + "/vignette.png\"}";
			new sollaza.Persistence.GolfEntity().addGolf(new GolfTable { club_id = "8", club_name = "Golf sans image", courses = "null", photos = photos, gps = "null" });
			Phone.WaitIdle();
			// Crashes gathered while the row was stored are cleared, so only those raised by
			// opening the card count.
			Phone.Crashes.Clear();

			Assert.Contains("label: Golf sans image", Do("tap searchBtn", "type searchBar sans image", "item golfsListView 2"));
			Assert.Empty(Phone.Crashes);
		}

		[Fact]
		public void GolfCard_OpenedOffline_CalculateWaitsForTheCourses()
		{
			phone.Home();
			AroundToulouse();
			Phone.Crashes.Clear();

			// The phone goes offline before the card opens, and calculate is tapped while the card
			// has no courses to work from.
			Do("offline", "item golfsListView 1", "tap calculateButton");
			Assert.Empty(Phone.Crashes);
		}

		[Theory]
		[InlineData("fr_FR")]
		[InlineData("en_US")]
		public void CourseCard_SwitchesTees_AndSpreadsTheStrokesReceived(string locale)
		{
			// On a phone whose decimal mark is a point the ratings and the index read the same.
			Environment.SetEnvironmentVariable("SOLLAZA_LOCALE", locale);
			// The locale variable is set only for the sign-in and cleared in finally, even if the
			// sign-in fails.
			try { phone.SignIn("123456", "Birdie2026"); }
			finally { Environment.SetEnvironmentVariable("SOLLAZA_LOCALE", null); }
			Do("item HelpMenuListView 4", "answer OK", "item golfsListView 1");
			string card = Do("item CoursesListView 1");

			// Julie plays the red tee (preconized 5), women's ratings SSS 70.0 and slope 126.8, par 72.
			double index = double.Parse(((App)Application.Current).myProfil.mySpace.ehcp, System.Globalization.CultureInfo.InvariantCulture);
			// For example, an index of 20.0 gives 20 × 126.8 / 113 + 70.0 - 72 ≈ 20.44, which
			// rounds to 20; Math.Round rounds halves to even.
			int received = (int)Math.Round(index * 126.8 / 113 + 70.0 - 72);
			Assert.Contains("departureLabel  label: PAR 72 - 5290m", card);
			var strokes = System.Text.RegularExpressions.Regex.Match(card, @"(?m)row 3: (.*)$").Groups[1].Value.Split(" | ");
			// Cell 20 is the card's total column.
			Assert.Equal(received.ToString(), strokes[20]);
			// Hole 2 has handicap 1: it gets the first stroke, and never fewer than another hole.
			Assert.All(strokes.Take(9), s => Assert.True(int.Parse(strokes[1]) >= int.Parse(s)));

			// sortRight moves to the next tee, one with a longer length, and sortLeft returns to
			// the first one.
			Assert.Contains("departureLabel  label: PAR 72 - 6492m", Do("tap sortRight"));
			Assert.Contains("departureLabel  label: PAR 72 - 5290m", Do("tap sortLeft"));
		}

		[Fact]
		public void NineHoleCourse_ShowsTheFrontNineAndTotalOnly()
		{
			phone.Home();
			AroundToulouse();
			string card = Do("item golfsListView 1", "item CoursesListView 2");

			Assert.Contains("row 1: 3 | 4 | 3 | 4 | 3 | 4 | 3 | 4 | 3 | 31", card);
			// A nine-hole card has no Out or In cells, only nine hole times in h:mm followed by
			// the total.
			Assert.Matches(@"row 5: (\d:\d\d \| ){9}1:46\n", card);
		}

		[Fact]
		public void FavouriteStar_LikesAndUnlikes_TheCourse()
		{
			phone.SignIn("123456", "Birdie2026");
			Do("item HelpMenuListView 4", "answer OK", "item golfsListView 1", "item CoursesListView 1");

			Assert.Contains("ImageLike  image: favon.png", Do("tap ImageLike"));
			Assert.True(MyFavoriteCoursesList.isCourseFavorite("101", "1011"));
			// Tapping the star a second time clears the favourite that the first tap set, for club
			// 101 and course 1011.
			Assert.Contains("ImageLike  image: favoff.png", Do("tap ImageLike"));
			Assert.False(MyFavoriteCoursesList.isCourseFavorite("101", "1011"));
		}
	}
}
