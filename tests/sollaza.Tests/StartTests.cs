/*
 * Checks the first start, from the consent page through the first-launch guide to the six-entry
 * home menu, and that each home entry opens its own titled section without a crash.
 */
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace sollaza.Tests
{
	[Collection("phone")]
	public class StartTests
	{
		readonly PhoneFixture phone;
		public StartTests(PhoneFixture phone) { this.phone = phone; }

		[Fact]
		public void FirstStart_ShowsConsent_ThenTheHomeMenuWithSixEntries()
		{
			string consent = phone.StartPhone();
			Assert.StartsWith("=== ConsentPage ===", consent);

			// First launch: the guide opens once over the home menu.
			Assert.StartsWith("=== SollaZa ===", Phone.Run("tap 2"));
			Assert.Contains("button: Connexion", Phone.Screen());

			string home = Phone.Run("back");
			Assert.Contains("HelpMenuListView: list, 6 rows", home);
			Assert.Contains("1. MA LICENCE", home);
			Assert.Contains("6. RÈGLES DE GOLF", home);
			Assert.Empty(Phone.Crashes);
		}

		[Theory]
		[InlineData(1, "=== Licence ===")]
		[InlineData(2, "=== Mon espace ===")]
		[InlineData(3, "=== Mes parties amicales ===")]
		[InlineData(4, "=== Golfs ===")]
		[InlineData(5, "=== Informations ===")]
		[InlineData(6, "=== Les règles du golf ===")]
		public void EachHomeEntry_OpensItsSection(int entry, string title)
		{
			phone.StartPhone();
			Phone.Run("tap 2");
			Phone.Run("back");
			// Crashes from the start are cleared so that only opening the section is checked.
			Phone.Crashes.Clear();

			// Entries are numbered from 1, matching the home menu rows.
			string screen = Phone.Run("item HelpMenuListView " + entry);

			Assert.StartsWith(title, screen);
			Assert.Empty(Phone.Crashes);
		}
	}
}
