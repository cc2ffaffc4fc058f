using System;
using SkiaSharp;
using SkiaSharp.Views;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;


using PCLStorage;

using sollaza.Utils;

using sollaza.Resx;
using Newtonsoft.Json;

namespace sollaza
{
	public partial class FriendlyParty : ContentPage
	{
		/// <summary>
		/// Color31 jumps to 31, so the values are not contiguous.
		/// </summary>
		public enum GameSettings
		{
			nullSetting=0,
			FormulaStrokePlay = 1,
			FormulaStableford = 2,
			GameTypeOut=3,
			GameTypeIn=4,
			GameTypeTotal=5,
			Color1=6,
			Color2=7,
			Color3=8,
			Color4=9,
			Color5=10,
			Color6=11,
			Color7=12,
			Color8=13,
			Color9=14,
			CalculIndex=15,
			CalculLevel=16,
			Color31=31
		};

		public enum GameSettingsType
		{
			Formula=0,
			Departure=1,
			GameType=2,
			Calcul=3
		};

		async void OnAppearing()
		{
			this.SuspendLayout();
			
			// Initialization runs only while isSettingsInitialized is false, so later appearances
			// keep the current game instead of reloading it.
			if (! isSettingsInitialized)
			{
				await InitFriendlyGamesData();

				// When the settings form is hidden, a game is expected; any failure while
				// restoring it falls back to showing the form.
				if (!SettingsInput.IsVisible)
				{
					try
					{
						selectSettingsBtn();
						InitFriendlyParty(true);

					}
					catch
					{
						ChangeSettingsInputVisibility(true);
					}
				}
			}

		}

		async void displayUnknownError()
		{
			await DisplayAlert(AppResources.warning, AppResources.unexpectedErrorReceivedShoots, AppResources.ok);
		}

		async void save()
		{
			await saveFriendlyPartyAsync(true);
		}

		/// <summary>
		/// resetGameAsync is not awaited, so this returns before the reset finishes.
		/// </summary>
		async void reset()
		{
			resetGameAsync();
		}

	}

	public class RequestBody
	{
		public string login { get; set; }
		public string pwd { get; set; }
		public string security { get; set; }
	}

	public class RequestResult
	{
		public int valid { get; set; }
		public string error { get; set; }

		internal object results;
	}
}
