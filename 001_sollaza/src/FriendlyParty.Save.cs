/*
 * Checks whether a friendly golf round is complete, posts it through FriendlyGamesRestClient,
 * resets it, or closes the page. saveGameToLocalDb reads the formula, calculation and game type
 * from gameSettings, course and tee data, and the per-hole scores in mGameScore, and builds a
 * FriendlyGamesPost from them. When editing, it removes the earlier game before posting. On a
 * non-null result it shows the returned ehcp, deletes the local copy, refreshes the profile and
 * can close the page. OnResetGameButtonClicked deletes the local copy after the user confirms and
 * returns the page to its settings state, and leaveFriendlyPartyContentPage closes the page and
 * shows the round list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using sollaza.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using sollaza.Services;
using sollaza.Utils;
using sollaza.Resx;
using PCLStorage;
using sollaza.theme;

namespace sollaza
{
	public partial class FriendlyParty : ContentPage
	{
		/// <summary>
		/// leaveContentPage true demands a complete round before saving and closes the page after a
		/// successful post; with false the post goes ahead whatever the completion checks found.
		/// </summary>
		private async Task saveGameToLocalDb(bool leaveContentPage) {
			// The toolbar stays empty through every await below and is rebuilt in the finally
			// block, even when a step throws.
			this.ToolbarItems.Clear();
			bool canSaveLeaveGame = false;
			if(mGameScore != null) {
				// A score of -1 marks an unplayed hole. Stableford only needs every hole played;
				// stroke play also rejects holes scored 0. For example, 18 played holes with one 0
				// can be saved on leaving under Stableford but not under stroke play.
				List<GameScore.HoleScore> unplayedHoles = mGameScore.scoreMatrix.ToList().FindAll(x => x.score == -1);
				List<GameScore.HoleScore> zeroScoreHoles = mGameScore.scoreMatrix.ToList().FindAll(x => x.score == 0);
				if(gameSettings[GameSettingsType.Formula] == GameSettings.FormulaStableford && unplayedHoles.Count == 0) {
					canSaveLeaveGame = true;
				} else if(gameSettings[GameSettingsType.Formula] == GameSettings.FormulaStrokePlay && unplayedHoles.Count == 0 && zeroScoreHoles.Count == 0) {
					canSaveLeaveGame = true;
				}
			}

			try {
				// Only the leave-the-page path is blocked by an incomplete round; it shows a
				// warning and posts nothing.
				if(leaveContentPage && !canSaveLeaveGame) {
					await this.DisplayAlert(AppResources.warning, AppResources.unableSaveGame, AppResources.ok);
				} else {

					// Any formula other than the two below leaves the code empty.
					string formula_code = string.Empty;
					if(gameSettings[GameSettingsType.Formula] == GameSettings.FormulaStrokePlay) {
						formula_code = "1"; //strokePlay
					} else if(gameSettings[GameSettingsType.Formula] == GameSettings.FormulaStableford) {
						formula_code = "2"; //stableford
					}

					// Stays -1 when the calculation is neither index nor level.
					int calcul = -1;
					if(gameSettings[GameSettingsType.Calcul] == GameSettings.CalculIndex) {
						calcul = 0; // index
					} else if(gameSettings[GameSettingsType.Calcul] == GameSettings.CalculLevel) {
						calcul = 2; // level
					}

					string type = string.Empty;

					// Out, in and total games become "9A", "9R" and "18"; any other type leaves it
					// empty.
					if(gameSettings[GameSettingsType.GameType] == GameSettings.GameTypeOut) {
						type = "9A";
					} else if(gameSettings[GameSettingsType.GameType] == GameSettings.GameTypeIn) {
						type = "9R";
					} else if(gameSettings[GameSettingsType.GameType] == GameSettings.GameTypeTotal) {
						type = "18";
					}

					// InvariantCulture keeps the date as dd/MM/yyyy with slashes and the hour in
					// 24-hour form, whatever the device locale; a quarter past two in the
					// afternoon gives "14:15".
					string cdate = string.Format(CultureInfo.InvariantCulture, "{0:dd/MM/yyyy}", friendlyPartyDate);
					string cHour = string.Format(CultureInfo.InvariantCulture, "{0:HH:mm}", friendlyPartyDate);
					// Gross, net and putt totals are sums over the whole score matrix, so they
					// cover only the holes held in mGameScore.
					int grossScore = mGameScore.scoreMatrix.ToList().Sum(x => x.score);
					int netScore = mGameScore.scoreMatrix.ToList().Sum(x => x.net);

					// opt_putt is 1 as soon as any putt was recorded, else 0.
					int nbPutt = mGameScore.scoreMatrix.ToList().Sum(x => x.putts);

					// All 18 hole slots start as zeros, so the half not played in a nine-hole game
					// is sent as zeros. ehcp and ehcp_old carry the same value with one decimal
					// and a dot, e.g. 5 becomes "5.0".
					mFriendlyGamePost = new FriendlyGamesPost{ game_date = cdate, game_hour = cHour, game_formula_code = formula_code,
					game_holes = nbHoles, hole_played = type, club_id = mCourse.club_id, course_id = mCourse.course_id, tee_number = selectedTee.tee_number.ToString(), 
						slope = _slope, sss = _sss, ehcp_type = calcul, ehcp = _indexOrLevel.ToString("0.0",CultureInfo.InvariantCulture), ehcp_old = _indexOrLevel.ToString("0.0",CultureInfo.InvariantCulture),
						opt_putt = (nbPutt == 0 ? 0 : 1), gross = grossScore, net = netScore, t1 = new TeePost{gross = 0, putt = 0, net = 0, cps = 0}, t2 = new TeePost{gross = 0, putt = 0, net = 0, cps = 0},
						t3 = new TeePost{gross = 0, putt = 0, net = 0, cps = 0}, t4 = new TeePost{gross = 0, putt = 0, net = 0, cps = 0}, t5 = new TeePost{gross = 0, putt = 0, net = 0, cps = 0}, t6 = new TeePost{gross = 0, putt = 0, net = 0, cps = 0},
						t7 = new TeePost{gross = 0, putt = 0, net = 0, cps = 0}, t8 = new TeePost{gross = 0, putt = 0, net = 0, cps = 0}, t9 = new TeePost{gross = 0, putt = 0, net = 0, cps = 0}, t10 = new TeePost{gross = 0, putt = 0, net = 0, cps = 0},
						t11 = new TeePost{gross = 0, putt = 0, net = 0, cps = 0}, t12 = new TeePost{gross = 0, putt = 0, net = 0, cps = 0}, t13 = new TeePost{gross = 0, putt = 0, net = 0, cps = 0}, t14 = new TeePost{gross = 0, putt = 0, net = 0, cps = 0},
						t15 = new TeePost{gross = 0, putt = 0, net = 0, cps = 0}, t16 = new TeePost{gross = 0, putt = 0, net = 0, cps = 0}, t17 = new TeePost{gross = 0, putt = 0, net = 0, cps = 0}, t18 = new TeePost{gross = 0, putt = 0, net = 0, cps = 0}
					};

					// Out game: matrix entries 0 to 8 fill holes 1 to 9.
					if(gameSettings[GameSettingsType.GameType] == GameSettings.GameTypeOut) {
						mFriendlyGamePost.t1 = new TeePost{ gross = mGameScore.score(0), putt = mGameScore.putts(0), net = mGameScore.net(0), cps = mGameScore.received(0)};
						mFriendlyGamePost.t2 = new TeePost{ gross = mGameScore.score(1), putt = mGameScore.putts(1), net = mGameScore.net(1), cps = mGameScore.received(1)};
						mFriendlyGamePost.t3 = new TeePost{ gross = mGameScore.score(2), putt = mGameScore.putts(2), net = mGameScore.net(2), cps = mGameScore.received(2)};
						mFriendlyGamePost.t4 = new TeePost{ gross = mGameScore.score(3), putt = mGameScore.putts(3), net = mGameScore.net(3), cps = mGameScore.received(3)};
						mFriendlyGamePost.t5 = new TeePost{ gross = mGameScore.score(4), putt = mGameScore.putts(4), net = mGameScore.net(4), cps = mGameScore.received(4)};
						mFriendlyGamePost.t6 = new TeePost{ gross = mGameScore.score(5), putt = mGameScore.putts(5), net = mGameScore.net(5), cps = mGameScore.received(5)};
						mFriendlyGamePost.t7 = new TeePost{ gross = mGameScore.score(6), putt = mGameScore.putts(6), net = mGameScore.net(6), cps = mGameScore.received(6)};
						mFriendlyGamePost.t8 = new TeePost{ gross = mGameScore.score(7), putt = mGameScore.putts(7), net = mGameScore.net(7), cps = mGameScore.received(7)};
						mFriendlyGamePost.t9 = new TeePost{ gross = mGameScore.score(8), putt = mGameScore.putts(8), net = mGameScore.net(8), cps = mGameScore.received(8)};
					} else if(gameSettings[GameSettingsType.GameType] == GameSettings.GameTypeIn) {
						// In game: the matrix holds the back nine from index 0, so entry i goes to
						// hole i + 10; entry 2 fills t12.
						mFriendlyGamePost.t10 = new TeePost{ gross = mGameScore.score(0), putt = mGameScore.putts(0), net = mGameScore.net(0), cps = mGameScore.received(0)};
						mFriendlyGamePost.t11 = new TeePost{ gross = mGameScore.score(1), putt = mGameScore.putts(1), net = mGameScore.net(1), cps = mGameScore.received(1)};
						mFriendlyGamePost.t12 = new TeePost{ gross = mGameScore.score(2), putt = mGameScore.putts(2), net = mGameScore.net(2), cps = mGameScore.received(2)};
						mFriendlyGamePost.t13 = new TeePost{ gross = mGameScore.score(3), putt = mGameScore.putts(3), net = mGameScore.net(3), cps = mGameScore.received(3)};
						mFriendlyGamePost.t14 = new TeePost{ gross = mGameScore.score(4), putt = mGameScore.putts(4), net = mGameScore.net(4), cps = mGameScore.received(4)};
						mFriendlyGamePost.t15 = new TeePost{ gross = mGameScore.score(5), putt = mGameScore.putts(5), net = mGameScore.net(5), cps = mGameScore.received(5)};
						mFriendlyGamePost.t16 = new TeePost{ gross = mGameScore.score(6), putt = mGameScore.putts(6), net = mGameScore.net(6), cps = mGameScore.received(6)};
						mFriendlyGamePost.t17 = new TeePost{ gross = mGameScore.score(7), putt = mGameScore.putts(7), net = mGameScore.net(7), cps = mGameScore.received(7)};
						mFriendlyGamePost.t18 = new TeePost{ gross = mGameScore.score(8), putt = mGameScore.putts(8), net = mGameScore.net(8), cps = mGameScore.received(8)};
					} else if(gameSettings[GameSettingsType.GameType] == GameSettings.GameTypeTotal) {
						// Full round: matrix entry i fills hole i + 1, from t1 to t18.
						mFriendlyGamePost.t1 = new TeePost{ gross = mGameScore.score(0), putt = mGameScore.putts(0), net = mGameScore.net(0), cps = mGameScore.received(0)};
						mFriendlyGamePost.t2 = new TeePost{ gross = mGameScore.score(1), putt = mGameScore.putts(1), net = mGameScore.net(1), cps = mGameScore.received(1)};
						mFriendlyGamePost.t3 = new TeePost{ gross = mGameScore.score(2), putt = mGameScore.putts(2), net = mGameScore.net(2), cps = mGameScore.received(2)};
						mFriendlyGamePost.t4 = new TeePost{ gross = mGameScore.score(3), putt = mGameScore.putts(3), net = mGameScore.net(3), cps = mGameScore.received(3)};
						mFriendlyGamePost.t5 = new TeePost{ gross = mGameScore.score(4), putt = mGameScore.putts(4), net = mGameScore.net(4), cps = mGameScore.received(4)};
						mFriendlyGamePost.t6 = new TeePost{ gross = mGameScore.score(5), putt = mGameScore.putts(5), net = mGameScore.net(5), cps = mGameScore.received(5)};
						mFriendlyGamePost.t7 = new TeePost{ gross = mGameScore.score(6), putt = mGameScore.putts(6), net = mGameScore.net(6), cps = mGameScore.received(6)};
						mFriendlyGamePost.t8 = new TeePost{ gross = mGameScore.score(7), putt = mGameScore.putts(7), net = mGameScore.net(7), cps = mGameScore.received(7)};
						mFriendlyGamePost.t9 = new TeePost{ gross = mGameScore.score(8), putt = mGameScore.putts(8), net = mGameScore.net(8), cps = mGameScore.received(8)};
						mFriendlyGamePost.t10 = new TeePost{ gross = mGameScore.score(9), putt = mGameScore.putts(9), net = mGameScore.net(9), cps = mGameScore.received(9)};
						mFriendlyGamePost.t11 = new TeePost{ gross = mGameScore.score(10), putt = mGameScore.putts(10), net = mGameScore.net(10), cps = mGameScore.received(10)};
						mFriendlyGamePost.t12 = new TeePost{ gross = mGameScore.score(11), putt = mGameScore.putts(11), net = mGameScore.net(11), cps = mGameScore.received(11)};
						mFriendlyGamePost.t13 = new TeePost{ gross = mGameScore.score(12), putt = mGameScore.putts(12), net = mGameScore.net(12), cps = mGameScore.received(12)};
						mFriendlyGamePost.t14 = new TeePost{ gross = mGameScore.score(13), putt = mGameScore.putts(13), net = mGameScore.net(13), cps = mGameScore.received(13)};
						mFriendlyGamePost.t15 = new TeePost{ gross = mGameScore.score(14), putt = mGameScore.putts(14), net = mGameScore.net(14), cps = mGameScore.received(14)};
						mFriendlyGamePost.t16 = new TeePost{ gross = mGameScore.score(15), putt = mGameScore.putts(15), net = mGameScore.net(15), cps = mGameScore.received(15)};
						mFriendlyGamePost.t17 = new TeePost{ gross = mGameScore.score(16), putt = mGameScore.putts(16), net = mGameScore.net(16), cps = mGameScore.received(16)};
						mFriendlyGamePost.t18 = new TeePost{ gross = mGameScore.score(17), putt = mGameScore.putts(17), net = mGameScore.net(17), cps = mGameScore.received(17)};
					}

					FriendlyGamesRestClient friendlyGamesRestClient = new FriendlyGamesRestClient ();
					// When editing, the earlier game is removed by its id and the removal is
					// awaited before the new post.
					if(_isEditingGame) {
						await friendlyGamesRestClient.removeFriendlyGame(mFriendlyGame.friendlygame_id);
					}
					// A null result counts as a failed save.
					var result = await friendlyGamesRestClient.postFriendlyGame(mFriendlyGamePost);



					// Only a non-null result leads to the confirmation, local deletion and profile
					// refresh.
					if(result != null) {
						string templateBody = string.Empty;
						// The message template follows the calculation setting; if it is neither
						// index nor level the template stays empty.
						if(gameSettings[GameSettingsType.Calcul] == GameSettings.CalculIndex) {
							templateBody = AppResources.gameSavedBodyIndex;
						} else if(gameSettings[GameSettingsType.Calcul] == GameSettings.CalculLevel) {
							templateBody = AppResources.gameSavedBodyLevel;
						}
						// The [VALUE] placeholder takes the ehcp returned by the post.
						templateBody = templateBody.Replace("[VALUE]",result.ehcp.ToString());
						await this.DisplayAlert(AppResources.gameSavedTitle, templateBody, AppResources.ok);

						// The local copy is deleted only after a successful post, so a failed post
						// leaves it on the device.
						await friendlyGamesEntity.deleteFriendlyGame(getFriendlyGame());

						var myApp = Xamarin.Forms.Application.Current as App; 
						// The profile lists are refreshed only when a profile is loaded.
						if(myApp.myProfil != null) {
							await myApp.myProfil.updateFriendlyGames();
							await myApp.myProfil.updateMySpace();
						}

						// The page closes only after the user dismisses the confirmation.
						if(leaveContentPage) {
							await leaveFriendlyPartyContentPage ();
						}

					} else {
						// On failure the page stays open, whatever leaveContentPage was.
						await this.DisplayAlert(AppResources.warning, AppResources.gameSavedBodyError, AppResources.ok);
					}
					// The post object and client are cleared once the save attempt ends.
					mFriendlyGamePost = null;
					friendlyGamesRestClient = null;

				}
			} finally {
				// Runs on every path, including the warning path and exceptions.
				handleToolbarItemDisplay();
			}
		}



		/// <summary>
		/// Declining the confirmation changes nothing.
		/// </summary>
		private async Task OnResetGameButtonClicked (object sender, EventArgs e)
		{

			var answer = await this.DisplayAlert(AppResources.resetGameTitle, AppResources.resetGameBody, AppResources.yes, AppResources.no);

			if(answer) {
				// The local copy is deleted before the page state is reset.
				await friendlyGamesEntity.deleteFriendlyGame(getFriendlyGame());

				isResetingParty = true;
				// Settings are reinitialised and the settings view selected after isResetingParty
				// is set.
				InitGameSettings();
				selectSettingsBtn();
				// Score selection, putts and hole return to their starting values: no selected
				// score (-1), 0 putts, hole 1.
				actualScoreIndex = -1;
				actualPuttValue = 0;
				actualHole = 1;
				// The settings inputs become visible again so a new round can be configured.
				ChangeSettingsInputVisibility(true);
			}

		}



		/// <summary>
		/// The page is closed the way it was opened: with the golf card's modal when a new game
		/// started there, else popped from the list's navigation. Then the detail page is replaced,
		/// so the round list shows under the closed page.
		/// </summary>
		public async Task leaveFriendlyPartyContentPage() {
			// A modal NavigationPage on top that holds this page means the page was opened in a
			// modal, so the modal is popped; otherwise the page is popped from the current
			// navigation stack.
			var topModal = Navigation.ModalStack.LastOrDefault() as NavigationPage;
			if (topModal != null && topModal.Navigation.NavigationStack.Contains(this))
				await Navigation.PopModalAsync();
			else
				await Navigation.PopAsync();
			// The page is already closed here; an exception while replacing the detail is caught
			// and ignored, so it does not surface to the caller.
			var myApp = Xamarin.Forms.Application.Current as App; 
			try {
				myApp.masterPage.Detail = new DefaultNavigation(new MyFriendlyGamePage());
			} catch (Exception ex) {
			}

		}
	}
}
