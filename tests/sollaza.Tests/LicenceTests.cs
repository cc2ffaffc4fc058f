/*
 * Drives the running app through text commands to check the licence card: its two faces drawn and
 * saved as image files, read back later without a prompt (offline too), the barcode of the licence
 * number, the refresh actions, and how a grace period or an ended status changes what the licence
 * entry shows. Each test starts a new phone through the shared fixture, most of them signed in
 * with one of the test accounts. It then sends commands with Do and checks the returned screen
 * text, Phone.Output, the app's state or the saved files.
 */
using System;
using System.IO;
using SkiaSharp;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using ZXing;
using ZXing.Common;
using static sollaza.Tests.PhoneFixture;

namespace sollaza.Tests
{
	// The licence card: access, the drawn faces with the barcode, refresh and renew, tolerance messages.
	[Collection("phone")]
	public class LicenceTests
	{
		/// <summary>
		/// The one fixture instance xUnit injects into every class of the "phone" collection; its
		/// Server address builds the expected opened addresses.
		/// </summary>
		readonly PhoneFixture phone;
		public LicenceTests(PhoneFixture phone) { this.phone = phone; }

		/// <summary>
		/// Folder where the card images are looked for; it is only read here, after the app has
		/// written to it.
		/// </summary>
		static string Files => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "SollaZa_Files");

		[Fact]
		public void Card_IsDrawnAndSaved_ThenReadFromTheFilesWithoutAskingAgain()
		{
			phone.SignIn("123456", "Birdie2026");
			// The first home entry is the licence; on a first visit the card is new, so an alert
			// comes before the card.
			string first = Do("item HelpMenuListView 1");
			Assert.Contains("[alert] Nouvelle licence détectée", first);
			// Both prompts have to be answered before the images exist on disk.
			Do("answer OK", "answer Annuler");

			// Both file names carry the licence number padded to nine digits, as the sign-in
			// stores it.
			var verso = SKBitmap.Decode(Path.Combine(Files, "000123456_license_verso.png"));
			Assert.Equal(1600, verso.Width);
			Assert.True(File.Exists(Path.Combine(Files, "000123456_license_recto.png")));

			// On a second visit the canvas is painted and no alert appears, which shows the card
			// came from the saved files.
			string again = Do("back", "item HelpMenuListView 1");
			Assert.Contains("canvasView  canvas: 360x640 painted", again);
			Assert.DoesNotContain("[alert]", again);

			// Offline, before the profile has loaded (a start without network), the card comes from the files too.
			Phone.Crashes.Clear();
			((App)Application.Current).myProfil = null;
			// Going offline before opening the entry checks that the card needs neither the
			// network nor the profile; the crash list was cleared first so only this visit counts.
			Assert.Contains("canvasView  canvas: 360x640 painted", Do("back", "offline", "item HelpMenuListView 1"));
			Assert.Empty(Phone.Crashes);
		}

		[Fact]
		public void Card_WithoutATwelfthBackLine_IsStillSaved()
		{
			phone.SignIn("123456", "Birdie2026");
			((App)Application.Current).myProfil.myLicence.b12 = null;
			// The back face is drawn with one of its lines null, and the saving step must still
			// write the file.
			Do("item HelpMenuListView 1", "answer OK", "answer Annuler");

			Assert.True(File.Exists(Path.Combine(Files, "000123456_license_verso.png")));
		}

		[Fact]
		public void Barcode_OfTheLicenceNumber_DecodesBack()
		{
			phone.Home();
			// The barcode stream for the padded licence number is asked of the registered barcode
			// service after the app has started.
			using (var png = DependencyService.Get<IBarcodeInterface>().GetBarcodeStream("000123456", 820, 90, 3))
			{
				// The copy to Bgra8888 matches the BGRA32 layout given to RGBLuminanceSource;
				// another pixel order would give ZXing wrong luminance.
				var bitmap = SKBitmap.Decode(png).Copy(SKColorType.Bgra8888);
				var pixels = new RGBLuminanceSource(bitmap.Bytes, bitmap.Width, bitmap.Height, RGBLuminanceSource.BitmapFormat.BGRA32);
				// Only CODE_39 is tried, so a read passes only if the image is that symbology.
				var reader = new BarcodeReaderGeneric { Options = new DecodingOptions { PossibleFormats = new[] { BarcodeFormat.CODE_39 } } };
				Assert.Equal("000123456", reader.Decode(pixels).Text);
			}
		}

		[Fact]
		public void Refresh_OffersRenewAndDuplicate_FromTheLicenceActions()
		{
			phone.SignIn("123456", "Birdie2026");
			Do("item HelpMenuListView 1", "answer OK", "answer Annuler");

			// Handle finds the view now showing "Actualiser"; the answer then picks an entry of
			// the action sheet it opens.
			Do("tap " + Handle("Actualiser"), "answer Renouveler ma licence");
			Assert.Contains("opened " + phone.Server + "licence/renouveler", Phone.Output);
			Do("tap " + Handle("Actualiser"), "answer Commander un duplicata");
			Assert.Contains("opened " + phone.Server + "licence/duplicata", Phone.Output);
		}

		[Fact]
		public void ServiceEnded_ShowsTheRestriction_NotTheCard()
		{
			string home = phone.SignIn("345678", "Bogey2026");
			Assert.Contains("[alert] Délai de tolérance - Le statut de votre licence", home);

			string screen = Do("answer OK", "item HelpMenuListView 1");
			Assert.Contains("Une licence valide est nécessaire", screen);
			Assert.DoesNotContain("canvasView", screen);
		}

		[Fact]
		public void GracePeriod_WarnsAndOffersRenewal_ButKeepsTheCard()
		{
			string home = phone.SignIn("234567", "Eagle2026");
			// The expected date is computed from today plus 50 days, so the assertion follows the
			// day the test runs.
			Assert.Contains("[alert] Délai de tolérance - À partir du " + DateTime.Today.AddDays(50).ToString("dd/MM/yyyy"), home);
			Assert.Contains("licenciés 2027", home);

			Do("answer Renouveler");
			// Choosing to renew opens an address that is not under phone.Server.
			Assert.Contains("opened https://licence-portal.example/commande-licence/identification", Phone.Output);
			Assert.Contains("canvasView", Do("item HelpMenuListView 1"));
		}

		[Theory]
		[InlineData("123456", "Birdie2026", true)]
		[InlineData("345678", "Bogey2026", false)]
		public void FailedRefresh_KeepsTheLoadedProfile(string licenceNumber, string password, bool access)
		{
			phone.SignIn(licenceNumber, password);
			var app = (App)Application.Current;
			// The licence object is kept so the test can later check that the very same instance
			// is still loaded.
			var licence = app.myProfil.myLicence;

			// The password was changed elsewhere: every service now refuses the calls.
			app.currentUSerPwd = "changed";
			// loadMyProfil is awaited synchronously, with a password the services now refuse.
			app.myProfil.loadMyProfil().GetAwaiter().GetResult();

			// Assert.Same checks reference identity: the failed refresh must not replace the
			// licence with a new or empty object.
			Assert.Same(licence, app.myProfil.myLicence);
			Assert.NotNull(app.myProfil.mySpace);
			// and the kept licence keeps the access it had
			Assert.Equal(access, app.myProfil.isValidUserAccess);
		}
	}
}
