/*
 * Checks the app around its sections: the consent choice kept across restarts, the side menu and
 * its header, the kiosk reserved to members, sign-out from the menu with its push topics, the
 * settings actions and the rules links. Tests reach each screen through home and side-menu items
 * by number, then check the screen text, Phone.Output, the push topics or the app's state.
 */
using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using static sollaza.Tests.PhoneFixture;

namespace sollaza.Tests
{
	// The app shell: consent and ads at start, the guide, home and side menus, kiosk, settings, rules.
	[Collection("phone")]
	public class ShellTests
	{
		readonly PhoneFixture phone;
		public ShellTests(PhoneFixture phone) { this.phone = phone; }

		[Fact]
		public void Consent_IsShownUntilAccepted_ThenTheInterstitialClosesByItself()
		{
			// A bare start, so the consent page is still showing and this test answers it itself.
			phone.StartPhone();
			// Option 2 answers the consent and back closes the first-launch guide.
			Do("tap 2", "back");

			// Same phone, started again: the choice was kept (Application.Properties).
			Phone.Start(typeof(sollaza.Droid.MainActivity).Assembly);
			string screen = Phone.Screen();

			Assert.Contains("HelpMenuListView: list, 6 rows", screen);
			Assert.DoesNotContain("ConsentPage", screen);
			// An empty modal stack shows the interstitial shown at start has already closed by
			// itself.
			Assert.Empty(Application.Current.MainPage.Navigation.ModalStack);
		}

		[Fact]
		public void SideMenu_ListsNineEntries_WithSignInOrSignOutLast_AndTheMemberInItsHeader()
		{
			phone.Home();
			// The rules entry is opened first so the side menu is reached from a section page.
			string signedOut = Do("item HelpMenuListView 6", "menu");
			Assert.Contains("menuList: list, 9 rows", signedOut);
			Assert.Contains("9. S'IDENTIFIER", signedOut);

			phone.SignIn("123456", "Birdie2026");
			string signedIn = Do("item HelpMenuListView 6", "menu");
			Assert.Contains("9. SE DÉCONNECTER", signedIn);
			Assert.Contains("userName  label: Julie MARTIN", signedIn);
			Assert.Contains("connectedStatus  label: Connectée", signedIn);
			Assert.Contains("logo  image: (picture)", signedIn);
		}

		[Fact]
		public void Kiosk_IsReservedToSignedInMembers()
		{
			phone.Home();
			// Signed out, the kiosk item only raises a warning alert.
			Assert.Contains("[alert] Attention - Ce service est réservé", Do("item HelpMenuListView 6", "menu", "item menuList 7"));

			phone.SignIn("123456", "Birdie2026");
			Do("item HelpMenuListView 6", "menu", "item menuList 7");
			Assert.Contains("opened " + phone.Server + "kiosque", Phone.Output);
		}

		[Fact]
		public void SignOut_FromTheSideMenu_LeavesTheLicenceTopic_AndReturnsToTheHomeMenu()
		{
			var push = Plugin.FirebasePushNotification.CrossFirebasePushNotification.Current;
			phone.SignIn("123456", "Birdie2026");
			// Signing in subscribes the licence-number topic next to the app-wide one.
			Assert.Equal(new[] { "000123456", "sollaza" }, push.SubscribedTopics);

			// Item 9 is the sign-out entry once signed in, and Oui confirms it.
			string screen = Do("item HelpMenuListView 6", "menu", "item menuList 9", "answer Oui");

			Assert.Contains("HelpMenuListView: list, 6 rows", screen);
			Assert.Empty(Application.Current.MainPage.Navigation.ModalStack);
			// Only the app-wide topic is left after signing out.
			Assert.Equal(new[] { "sollaza" }, push.SubscribedTopics);
			Assert.False(((App)Application.Current).isUserConnected);
		}

		[Fact]
		public void Settings_DeleteData_EmptiesTheGolfListAndFiles_AndGreysTheButtons()
		{
			phone.SignIn("123456", "Birdie2026");
			// Opening the golfs entry installs the golf list, and the licence entry writes the
			// card files, so there is data to delete.
			Do("item HelpMenuListView 4", "answer OK", "back", "item HelpMenuListView 1", "answer OK", "answer Annuler");
			var app = (App)Application.Current;
			Assert.True(app.isGolfListInstalled);
			string files = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "SollaZa_Files");
			Assert.NotEmpty(Directory.GetFiles(files));

			// Item 8 is the settings page; the two answers confirm the deletion and dismiss its
			// result.
			Do("menu", "item menuList 8", "tap deleteDataBtn", "answer Oui", "answer OK");

			Assert.False(app.isGolfListInstalled);
			Assert.False(Directory.Exists(files));
			// Leaving and reopening settings redraws the page, where the delete button must no
			// longer be tappable.
			Assert.DoesNotContain("deleteDataBtn  tap:", Do("menu", "item menuList 6", "menu", "item menuList 8"));
		}

		[Fact]
		public void Settings_SuggestionMail_AndAbout()
		{
			phone.SignIn("123456", "Birdie2026");
			Do("item HelpMenuListView 6", "menu", "item menuList 8", "tap suggestionBtn");
			// The suggestion opens a mail whose text includes the padded licence number.
			Assert.Contains("opened mailto:support@federation.example", Phone.Output);
			Assert.Contains("Licence : 000123456", Phone.Output);

			string about = Do("tap aboutBtn");
			Assert.Contains("label: Version ", about);
			// The legal notice link is found by its text and must open a page showing it.
			Assert.Contains("Mentions légales", Do("tap " + Handle("Mentions légales")));
		}

		[Fact]
		public void Rules_OpenTheEmbeddedBook_TheStorePage_AndTheHardCard()
		{
			phone.Home();
			Do("item HelpMenuListView 6");
			Do("tap " + Handle("Règles intégrées (e-book)"));
			Do("tap " + Handle("Application officielle des règles"));
			Do("tap " + Handle("Hard card de la saison"));

			// The embedded book opens as a local file from the documents folder.
			Assert.Contains("opened file://" + Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/rules.epub", Phone.Output);
			Assert.Contains("opened market://details?id=org.federation.golfrules", Phone.Output);
			Assert.Contains("opened " + phone.Server + "regles/hard-card.pdf", Phone.Output);

			// Without the book file, the same link must show an error instead of opening anything.
			File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "rules.epub"));
			Assert.Contains("Impossible d'ouvrir les règles", Do("tap " + Handle("Règles intégrées (e-book)")));
		}
	}
}
