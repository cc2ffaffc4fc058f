/*
 * Holds the shared state of a friendly-game page: the course, tees, game settings, per-hole score,
 * putt and net maps, and the labels that show them. Nested enums name the setting choices, and
 * small fire-and-forget wrappers start saving or resetting. Two plain classes carry a login
 * request and its result.
 */
using System;
using System.Collections.Generic;
using sollaza.Models;
using sollaza.Persistence;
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
		Course mCourse, mOriginalCourse;
		// Null for a new game; the server's game when one is reopened.
		FriendlyGames mFriendlyGame;
		GameScore mGameScore;
		Tees selectedTee;
		Dictionary<GameSettingsType, GameSettings> gameSettings;
		FriendlyGamesTable friendlyGamesTable;
		FriendlyGamesEntity friendlyGamesEntity;
		DateTime friendlyPartyDate;
		bool isSettingsInitialized, _isEditingGame, isResetingParty, _isMale;
		Color initialColor;
		int nbHoles;
		// Putts cap.
		const int nbMaxPutt = 15;
		List<Dictionary<int, string>> listScoreTable;
		Dictionary<int, int> temporaryGamePutts, temporaryGameScore, temporaryGameNet;
		int actualHole, actualScoreIndex, actualPuttValue;
		List<Label> scoreLabels, puttsLabels, netLabels;
		int _par;
		double _slope, _sss, _indexOrLevel;
		FriendlyGamesPost mFriendlyGamePost;

		/// <summary>
		/// Each member has a fixed integer, so default(GameSettings) is nullSetting.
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

		/// <summary>
		/// Keys of gameSettings, so each type holds at most one chosen setting.
		/// </summary>
		public enum GameSettingsType
		{
			Formula=0,
			Departure=1,
			GameType=2,
			Calcul=3
		};

		async void displayUnknownError()
		{
			await DisplayAlert(AppResources.warning, AppResources.unexpectedErrorReceivedShoots, AppResources.ok);
		}

		/// <summary>
		/// Being async void, callers get no task to await, so the save finishes after they return.
		/// </summary>
		async void save()
		{
			await saveGameToLocalDb(true);
		}

		/// <summary>
		/// Calls the reset button handler directly, passing null for both sender and event
		/// arguments.
		/// </summary>
		async void reset()
		{
			await OnResetGameButtonClicked(null, null);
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
