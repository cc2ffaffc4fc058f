/*
 * Drives a score-card page for a friendly game on one course, with a grid of up to 18 holes and a
 * popup that edits one hole at a time. The constructor stores the course and an optional saved
 * game, then InitFriendlyParty picks the hole count, builds a GameScore, fills its matrix (new,
 * edited or restored from local JSON) and draws the grid. The popup's +/- handlers keep a 1-based
 * current hole and write score, net and putt choices into dictionaries keyed by zero-based hole
 * index. colorateCellScore styles a cell from the gap between par and the strokes played.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using sollaza.Models;
using Newtonsoft.Json;
using sollaza.Utils;
using Plugin.Connectivity;
using sollaza.Resx;
using Xamarin.Forms.Xaml;
using SQLite;

namespace sollaza
{
	public partial class FriendlyParty : ContentPage
	{
		public FriendlyParty(Course c, FriendlyGames friendlyGame = null)
		{
			InitializeComponent();
			initialColor = Color.White;
			// Serializing and deserializing gives a separate Course object, so later changes made
			// through mCourse, which is the same reference as c, do not reach mOriginalCourse.
			mOriginalCourse = JsonConvert.DeserializeObject<Course>(JsonConvert.SerializeObject(c));
			mCourse = c;
			selectedTee = null;
			gameSettings = new Dictionary<GameSettingsType, GameSettings>();
			isResetingParty = false;
			// Passing a saved game switches the page into editing mode; InitFriendlyParty uses
			// this flag together with isResetingParty to decide where scores come from.
			_isEditingGame = friendlyGame != null;
			mFriendlyGame = friendlyGame;
			// Stays at MinValue until set elsewhere; if it is never set, initGameDataLayout prints
			// "01/01/0001 - 00h00".
			friendlyPartyDate = DateTime.MinValue;
			// initGameDataLayout and InitFriendlyParty read gameSettings with the indexer for the
			// Formula and GameType keys, so both keys must be present before InitFriendlyParty
			// runs, or a KeyNotFoundException is thrown.
			InitGameSettings();
		}

		/// <summary>
		/// Handles three cases: a new game, a saved game being edited (without a reset), and a game
		/// restored from the local table (IsLocallySavedGame). Each case fills the score matrix in
		/// a different way before the grid is drawn.
		/// </summary>
		private void InitFriendlyParty(bool IsLocallySavedGame = false)
		{
			listScoreTable = new List<Dictionary<int, string>>();
			temporaryGamePutts = new Dictionary<int, int>();
			temporaryGameScore = new Dictionary<int, int>();
			temporaryGameNet = new Dictionary<int, int>();

			//Initialiser le nombre de trous à partir de la course car la valeur peut changer (GameType)
			if ((_isEditingGame == true) && (isResetingParty == false))
			{
				//Si on est en train d'éditer une partie sauvegardée et pas d'un RESET
				//Récupérer le nombre de trous en fonction du FriendlyGame sauvegardé
				nbHoles = (mFriendlyGame.game_holes == "18") ? 18 : 9;
			}
			else
			{
				//Si on n'est pas en train d'éditer une partie sauvegardée, se servir du nombre de trous de la course choisie
				//Récupérer le nombre de trous en fonction de la formule et du type de partie sélectionnés
				nbHoles = (friendlyGamesTable != null) ? (friendlyGamesTable.gameType == 5 ? 18 : 9) : Convert.ToInt32(mCourse.course_holes);
			}

			// In the else branch, a friendlyGamesTable with gameType 5 gives 18 holes and any
			// other gameType gives 9. With no table, the course's course_holes string is parsed;
			// for example "18" gives 18, and a non-numeric value makes Convert.ToInt32 throw.
			holeNbrLabel.Text = nbHoles.ToString();

			//Initialisation du Layout GameDataLayout
			initGameDataLayout();

			// The flag is true only for 9-hole games. selectedTee is null here unless it was set
			// after the constructor ran.
			mGameScore = new GameScore(nbHoles == 9);
			mGameScore.initGameScore(selectedTee);

			handleIndexAndLevelValue();

			initGlobalVar();

			// Received values are reset only for a fresh game that was not restored locally, or
			// for an edited game that is being reset; an edited game and a local restore keep the
			// values they stored.
			if (((_isEditingGame == false) && (IsLocallySavedGame == false)) || ((_isEditingGame == true) && (isResetingParty == true)))
			{
				//Réinitialiser les scores que si on est pas en train d'éditer... 
				initReceivedValues();
			}

			if ((_isEditingGame == true) && (isResetingParty == false))
			{
				// An edited game takes its hole scores from the saved FriendlyGame instead of
				// starting empty.
				fillScoreMatrixWithFriendlyGame();
			}
			else if (IsLocallySavedGame == true)
			{
				//Deserialisé le tableau locale qui a été sauvé dans la base de données
				var json = JsonConvert.DeserializeObject<List<GameScore.HoleScore>>(friendlyGamesTable.holeScoreJsonArray);
				// The whole matrix is replaced by the stored array, so its length comes from the
				// saved JSON, not from nbHoles.
				mGameScore.scoreMatrix = json.ToArray();
			}

			InitScoreArray();

			// Cleared so the settings state counts as not yet set up after every
			// (re)initialisation.
			isSettingsInitialized = false;

			// pour la fenetre popup de saisie des scores
			actualScoreIndex = -1;
			// -1 stands for "no score entered"; actualHole is 1-based, while the dictionaries and
			// the GameScore accessors take actualHole - 1.
			actualPuttValue = 0;
			actualHole = 1;

			initGridContent();

			if (gameSettings[GameSettingsType.Formula] == GameSettings.FormulaStrokePlay)
			{
				// In stroke play the temporary entries are applied before fillGrid, so the drawn
				// grid already shows them.
				ApplyTemporaryScores(true, true);
			}

			fillGrid();
			handleToolbarItemDisplay();
		}

		/// <summary>
		/// The current hole is kept in the range 1 to nbHoles; each move refreshes the popup's hole
		/// data and then its score and putt values.
		/// </summary>
		private void minusHoleButton_Clicked(object sender, EventArgs e)
		{
			if (actualHole > 1)
			{
				actualHole--;
				fillInputLayoutHoleData();
				displayScoreAndPutts();
			}

		}

		private void plusHoleButton_Clicked(object sender, EventArgs e)
		{
			if (actualHole < nbHoles)
			{
				actualHole++;
				fillInputLayoutHoleData();
				displayScoreAndPutts();
			}

		}

		/// <summary>
		/// The index stops at 0. Score and net get the same index for the zero-based hole.
		/// </summary>
		private void minusScoreButton_Clicked(object sender, EventArgs e)
		{
			if (actualScoreIndex > 0)
			{
				actualScoreIndex -= 1;
				scoreLabel.Text = actualScoreIndex == -1 ? " " : getScoreArray()[actualScoreIndex];
				scoreLabelNum.Text = actualScoreIndex == -1 ? "-" : actualScoreIndex.ToString();

				// sauvegarde les scores dans les dict local
				temporaryGameScore[actualHole - 1] = actualScoreIndex;
				temporaryGameNet[actualHole - 1] = actualScoreIndex;
			}

		}

		private void plusScoreButton_Clicked(object sender, EventArgs e)
		{
			// The upper bound is Count - 2, so the last entry of the score array is never
			// reachable; with 12 entries the highest index is 10.
			if (actualScoreIndex < (getScoreArray().Count - 2))
			{
				actualScoreIndex += 1;
				scoreLabel.Text = actualScoreIndex == -1 ? " " : getScoreArray()[actualScoreIndex];
				scoreLabelNum.Text = actualScoreIndex == -1 ? "-" : actualScoreIndex.ToString();

				temporaryGameScore[actualHole - 1] = actualScoreIndex;
				temporaryGameNet[actualHole - 1] = actualScoreIndex;
			}

		}

		private void minusPuttButton_Clicked(object sender, EventArgs e)
		{
			if (actualPuttValue > 0)
			{
				actualPuttValue -= 1;
				puttLabel.Text = Convert.ToString(actualPuttValue);
				temporaryGamePutts[actualHole - 1] = actualPuttValue;
			}
		}

		private void plusPuttButton_Clicked(object sender, EventArgs e)
		{
			// Putts range from 0 to nbMaxPutt and are stored per zero-based hole.
			if (actualPuttValue < nbMaxPutt)
			{
				actualPuttValue += 1;
				puttLabel.Text = Convert.ToString(actualPuttValue);
				temporaryGamePutts[actualHole - 1] = actualPuttValue;
			}
		}

		private void initGameDataLayout()
		{
			//Set background color
			if (selectedTee != null)
			{
				// Tee colours are used only when both the background and font hex strings are
				// present; otherwise the layout falls back to white with the GreyDarkText
				// resource.
				if (string.IsNullOrEmpty(selectedTee.tee_color) || string.IsNullOrEmpty(selectedTee.tee_font_color))
				{
					gameDataLayout.BackgroundColor = Color.White;
					gameDataLabel.TextColor = (Color)Application.Current.Resources["GreyDarkText"];
				}
				else
				{
					gameDataLayout.BackgroundColor = Color.FromHex(selectedTee.tee_color);
					gameDataLabel.TextColor = Color.FromHex(selectedTee.tee_font_color);
				}
			}

			string gameDataText = string.Format("{0:dd/MM/yyyy}", friendlyPartyDate);
			gameDataText += " - ";
			// The escaped colon stays literal whatever the culture's time separator, then becomes
			// 'h'; 14:05 is shown as "14h05".
			gameDataText += friendlyPartyDate.ToString("HH\\:mm").Replace(':', 'h');

			// Formula and game-type labels are appended only for the values listed here; any other
			// setting adds nothing to the text.
			if (gameSettings[GameSettingsType.Formula] == GameSettings.FormulaStableford)
			{
				gameDataText += " - " + AppResources.stablefordShort;
			}
			else if (gameSettings[GameSettingsType.Formula] == GameSettings.FormulaStrokePlay)
			{
				gameDataText += " - " + AppResources.strokeplayShort;
			}
			if (gameSettings[GameSettingsType.GameType] == GameSettings.GameTypeIn)
			{
				gameDataText += " - " + btnSettingsGameTypeIn.Text;
			}
			else if (gameSettings[GameSettingsType.GameType] == GameSettings.GameTypeOut)
			{
				gameDataText += " - " + btnSettingsGameTypeOut.Text;
			}
			else if (gameSettings[GameSettingsType.GameType] == GameSettings.GameTypeTotal)
			{
				gameDataText += " - " + btnSettingsGameTypeTotal.Text;
			}

			//Complete the Label with the others game settings values
			gameDataLabel.Text = gameDataText;
		}

		//Handle tap event on the labels score item,
		//Opening a popup to fill the score and
		//The number of putt for a given hole
		private void initHandleTapOnLabel()
		{

			((App)Application.Current).blockMasterPageGesture();

			//Create all class instances here
			TapGestureRecognizer tapHole1 = new TapGestureRecognizer();
			TapGestureRecognizer tapHole2 = new TapGestureRecognizer();
			TapGestureRecognizer tapHole3 = new TapGestureRecognizer();
			TapGestureRecognizer tapHole4 = new TapGestureRecognizer();
			TapGestureRecognizer tapHole5 = new TapGestureRecognizer();
			TapGestureRecognizer tapHole6 = new TapGestureRecognizer();
			TapGestureRecognizer tapHole7 = new TapGestureRecognizer();
			TapGestureRecognizer tapHole8 = new TapGestureRecognizer();
			TapGestureRecognizer tapHole9 = new TapGestureRecognizer();
			TapGestureRecognizer tapHole10 = new TapGestureRecognizer();
			TapGestureRecognizer tapHole11 = new TapGestureRecognizer();
			TapGestureRecognizer tapHole12 = new TapGestureRecognizer();
			TapGestureRecognizer tapHole13 = new TapGestureRecognizer();
			TapGestureRecognizer tapHole14 = new TapGestureRecognizer();
			TapGestureRecognizer tapHole15 = new TapGestureRecognizer();
			TapGestureRecognizer tapHole16 = new TapGestureRecognizer();
			TapGestureRecognizer tapHole17 = new TapGestureRecognizer();
			TapGestureRecognizer tapHole18 = new TapGestureRecognizer();

			//Add the event handler
			tapHole1.Tapped += (s, e) =>
			{
				// Each recognizer passes its own 1-based hole number to showInpuScore, and
				// score1Layout to score18Layout each receive the recognizer with the matching
				// number.
				showInpuScore(1);
			};
			tapHole2.Tapped += (s, e) =>
			{
				showInpuScore(2);
			};
			tapHole3.Tapped += (s, e) =>
			{
				showInpuScore(3);
			};
			tapHole4.Tapped += (s, e) =>
			{
				showInpuScore(4);
			};
			tapHole5.Tapped += (s, e) =>
			{
				showInpuScore(5);
			};
			tapHole6.Tapped += (s, e) =>
			{
				showInpuScore(6);
			};
			tapHole7.Tapped += (s, e) =>
			{
				showInpuScore(7);
			};
			tapHole8.Tapped += (s, e) =>
			{
				showInpuScore(8);
			};
			tapHole9.Tapped += (s, e) =>
			{
				showInpuScore(9);
			};
			tapHole10.Tapped += (s, e) =>
			{
				showInpuScore(10);
			};
			tapHole11.Tapped += (s, e) =>
			{
				showInpuScore(11);
			};
			tapHole12.Tapped += (s, e) =>
			{
				showInpuScore(12);
			};
			tapHole13.Tapped += (s, e) =>
			{
				showInpuScore(13);
			};
			tapHole14.Tapped += (s, e) =>
			{
				showInpuScore(14);
			};
			tapHole15.Tapped += (s, e) =>
			{
				showInpuScore(15);
			};
			tapHole16.Tapped += (s, e) =>
			{
				showInpuScore(16);
			};
			tapHole17.Tapped += (s, e) =>
			{
				showInpuScore(17);
			};
			tapHole18.Tapped += (s, e) =>
			{
				showInpuScore(18);
			};

			//Add the TapGestureRecognizer to StackLayout
			score1Layout.GestureRecognizers.Add(tapHole1);
			score2Layout.GestureRecognizers.Add(tapHole2);
			score3Layout.GestureRecognizers.Add(tapHole3);
			score4Layout.GestureRecognizers.Add(tapHole4);
			score5Layout.GestureRecognizers.Add(tapHole5);
			score6Layout.GestureRecognizers.Add(tapHole6);
			score7Layout.GestureRecognizers.Add(tapHole7);
			score8Layout.GestureRecognizers.Add(tapHole8);
			score9Layout.GestureRecognizers.Add(tapHole9);
			score10Layout.GestureRecognizers.Add(tapHole10);
			score11Layout.GestureRecognizers.Add(tapHole11);
			score12Layout.GestureRecognizers.Add(tapHole12);
			score13Layout.GestureRecognizers.Add(tapHole13);
			score14Layout.GestureRecognizers.Add(tapHole14);
			score15Layout.GestureRecognizers.Add(tapHole15);
			score16Layout.GestureRecognizers.Add(tapHole16);
			score17Layout.GestureRecognizers.Add(tapHole17);
			score18Layout.GestureRecognizers.Add(tapHole18);

			/**	Touch events for popup	*/
			TapGestureRecognizer tapExit = new TapGestureRecognizer();
			// The popup has two tap targets: exitScore calls exitInpuScoreScreen and updateScore
			// calls updateScoreAndExit.
			tapExit.Tapped += (s, e) =>
			{
				exitInpuScoreScreen();
			};
			exitScore.GestureRecognizers.Add(tapExit);

			TapGestureRecognizer tapUpdateScore = new TapGestureRecognizer();
			tapUpdateScore.Tapped += (s, e) =>
			{
				updateScoreAndExit();
			};
			updateScore.GestureRecognizers.Add(tapUpdateScore);

		}


		//Handle +/- hole button to going forward and back in the hole grid
		private void fillInputLayoutHoleData()
		{
			// Any exception from the GameScore accessors is swallowed; labels set before the
			// failure keep their new text, and the rest keep their previous text.
			try
			{
				holeLabel.Text = AppResources.hole + " " + Convert.ToString(actualHole);
				holeParLabel.Text = AppResources.par + " " + Convert.ToString(mGameScore.par(actualHole - 1));
				holeReceivedLabel.Text = AppResources.receivedKicksShort + " " + mGameScore.received(actualHole - 1).ToString();
				holeDistLabel.Text = Convert.ToString(mGameScore.dst(actualHole - 1)) + " m";
			}
			catch (Exception) { }
		}

		/// <summary>
		/// A score of 0 or -1 means the hole is unplayed and the cell is reset to initialColor.
		/// Otherwise chk = par - score decides the style. For example, par 4 and 6 strokes give -2,
		/// a boxed DoubleBogeyScoreColor cell. Any chk of -3 or lower looks the same as -2, and a
		/// chk of 2 or 3 uses the albatross colour. A chk above 3 keeps the plain circle.
		/// </summary>
		private void colorateCellScore(int hole, int par, XFShapeView.ShapeView sv, Label score)
		{
			if (mGameScore.score(hole) == 0 || mGameScore.score(hole) == -1)
			{
				// The shape colours are rewritten only when they differ from initialColor, but the
				// text colour is set in every case.
				if (sv.Color != initialColor)
				{
					sv.Color = initialColor;
					sv.BorderColor = initialColor;
					score.TextColor = (Color)Application.Current.Resources["BlackTextScoreColor"];
				}
				score.TextColor = (Color)Application.Current.Resources["BlackTextScoreColor"];
			}
			else
			{
				sv.Color = initialColor;
				sv.BorderColor = initialColor;
				sv.ShapeType = XFShapeView.ShapeType.Circle;
				score.TextColor = (Color)Application.Current.Resources["BlackTextScoreColor"];

				//apply the correct color if score review
				int chk = par - mGameScore.score(hole);
				if (chk <= -3)
				{
					sv.Color = (Color)Application.Current.Resources["DoubleBogeyScoreColor"];
					sv.BorderColor = (Color)Application.Current.Resources["DoubleBogeyScoreColor"];
					score.TextColor = (Color)Application.Current.Resources["WhiteTextScoreColor"];
					sv.ShapeType = XFShapeView.ShapeType.Box;
				}
				else if (chk == -2)
				{
					sv.Color = (Color)Application.Current.Resources["DoubleBogeyScoreColor"];
					sv.BorderColor = (Color)Application.Current.Resources["DoubleBogeyScoreColor"];
					score.TextColor = (Color)Application.Current.Resources["WhiteTextScoreColor"];
					sv.ShapeType = XFShapeView.ShapeType.Box;
				}
				else if (chk == -1)
				{
					sv.Color = (Color)Application.Current.Resources["BogeyScoreColor"];
					sv.BorderColor = (Color)Application.Current.Resources["BogeyScoreColor"];
					score.TextColor = (Color)Application.Current.Resources["WhiteTextScoreColor"];
					sv.ShapeType = XFShapeView.ShapeType.Box;
				}
				else if (chk == 0)
				{
					sv.Color = (Color)Application.Current.Resources["ParScoreColor"];
					sv.BorderColor = (Color)Application.Current.Resources["ParScoreColor"];
					score.TextColor = (Color)Application.Current.Resources["BlackTextScoreColor"];
				}
				else if (chk == 1)
				{
					sv.Color = (Color)Application.Current.Resources["BirdieScoreColor"];
					sv.BorderColor = (Color)Application.Current.Resources["BirdieScoreColor"];
					score.TextColor = (Color)Application.Current.Resources["WhiteTextScoreColor"];
				}
				else if (chk == 2)
				{
					sv.Color = (Color)Application.Current.Resources["AlbatrosScoreColor"];
					sv.BorderColor = (Color)Application.Current.Resources["AlbatrosScoreColor"];
					score.TextColor = (Color)Application.Current.Resources["WhiteTextScoreColor"];
				}
				else if (chk == 3)
				{
					sv.Color = (Color)Application.Current.Resources["AlbatrosScoreColor"];
					sv.BorderColor = (Color)Application.Current.Resources["AlbatrosScoreColor"];
					score.TextColor = (Color)Application.Current.Resources["WhiteTextScoreColor"];
				}

			}
		}
	}
}
