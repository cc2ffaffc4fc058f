/*
 * Checks the sign-in page: a successful sign-in with the padded licence, the loaded profile and
 * the saved account, refusals that show the server's reason, the local checks for empty fields and
 * no network, and the saved accounts list. One test calls the account store directly and polls it,
 * since its save does not wait for the database.
 */
using System.Linq;
using Plugin.Connectivity;
using sollaza.Models;
using sollaza.Persistence;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using static sollaza.Tests.PhoneFixture;

namespace sollaza.Tests
{
	// Sign-in (Connection): sign in, errors, saved accounts, sign out, help links.
	[Collection("phone")]
	public class SignInTests
	{
		readonly PhoneFixture phone;
		public SignInTests(PhoneFixture phone) { this.phone = phone; }

		[Fact]
		public void SignIn_PadsTheLicence_LoadsTheProfile_AndSavesTheAccount()
		{
			// A six-digit licence is typed; the app stores it padded to nine digits.
			string home = phone.SignIn("123456", "Birdie2026");

			Assert.Contains("HelpMenuListView: list, 6 rows", home);
			var app = (App)Application.Current;
			Assert.Equal("000123456", app.currentUserLicence);
			Assert.Equal("18.4", app.myProfil.mySpace.ehcp);
			string panel = Do("tap login");
			Assert.Contains("connectedUsernameLabel  label: Julie MARTIN", panel);
			// The saved accounts list shows the account that just signed in.
			Assert.Contains("1. Julie | MARTIN | 000123456", panel);
		}

		[Theory]
		[InlineData("123456", "wrong", "Numéro de licence ou mot de passe incorrect")]
		[InlineData("999999", "x", "Numéro de licence ou mot de passe incorrect")]
		[InlineData("456789", "Par2026", "Votre licence a expiré. Voulez-vous la renouveler ?")]
		public void SignIn_Refused_ShowsTheServersReason(string licence, string password, string message)
		{
			string screen = phone.SignIn(licence, password);

			Assert.Contains("[alert] Attention - " + message, screen);
			// A refused sign-in leaves the app signed out.
			Assert.False(((App)Application.Current).isUserConnected);
		}

		[Fact]
		public void ExpiredLicence_OffersTheRenewalPage()
		{
			phone.SignIn("456789", "Par2026");
			// Answering yes to the expired-licence alert opens the renewal page.
			Do("answer Oui");
			Assert.Contains("opened " + phone.Server + "licence/renouveler", Phone.Output);
		}

		[Fact]
		public void EmptyFields_AndNoNetwork_AreCheckedBeforeAnyCall()
		{
			phone.Home();
			Do("tap login");
			// With both fields empty, the licence field is reported first, before any call.
			Assert.Contains("Veuillez saisir votre numéro de licence", Do("tap " + Handle("Connexion")));
			Do("answer OK", "type LoginEntry 123456");
			Assert.Contains("Veuillez saisir votre mot de passe", Do("tap " + Handle("Connexion")));
			// Going offline after both fields are filled makes the network check the only one left
			// to fail.
			Do("answer OK", "type PwdEntry Birdie2026", "offline");
			Assert.Contains("Aucune connexion Internet, veuillez réessayer", Do("tap " + Handle("Connexion")));
		}

		[Fact]
		public void SavedAccount_ReconnectsOnTap_AndRemovingTheSignedInOneSignsOut()
		{
			phone.SignIn("123456", "Birdie2026");
			Do("tap login");
			// Signing out from the panel keeps the account in the saved list.
			Do("tap " + Handle("Déconnexion"), "answer Oui");
			Assert.False(((App)Application.Current).isUserConnected);

			// Selecting the saved row signs in again with its stored password.
			Do("tap login", "item usersList 1");
			Assert.True(((App)Application.Current).isUserConnected);

			// Deleting the saved account that is signed in also signs it out and leaves the list
			// empty.
			Do("tap login", "context usersList 1 Supprimer", "answer Oui");
			Assert.False(((App)Application.Current).isUserConnected);
			Assert.Contains("usersList: list, 0 rows", Do("tap login"));
		}

		[Fact]
		public void SavingAnAccountAgain_ReplacesItsPassword()
		{
			phone.Home();
			var users = new UserEntity();
			// Waiting before each save lets the app's own queued work finish first.
			Phone.WaitIdle();
			users.addUser(new UserTable { num_licence = "000123456", password = "old" });
			Phone.WaitIdle();
			users.addUser(new UserTable { num_licence = "000123456", password = "new" });

			// addUser does not wait for the database: the saved rows are read until the second save shows.
			var saved = users.GetAllUsers().GetAwaiter().GetResult();
			// Polls up to 50 times with 100 ms pauses, about five seconds, until the newer
			// password is read.
			for (int i = 0; i < 50 && saved.FirstOrDefault()?.password != "new"; i++)
			{
				System.Threading.Thread.Sleep(100);
				saved = users.GetAllUsers().GetAwaiter().GetResult();
			}
			// Single fails if the second save added a row instead of replacing the first.
			Assert.Equal("new", saved.Single().password);
		}

		[Fact]
		public void HelpLinks_OpenTheParametersAddresses()
		{
			phone.Home();
			Do("tap login");
			Do("tap " + Handle("Besoin d'aide pour vous connecter ?"), "answer J'ai oublié mon mot de passe");
			Assert.Contains("opened " + phone.Server + "aide/mot-de-passe-oublie", Phone.Output);
		}
	}
}
