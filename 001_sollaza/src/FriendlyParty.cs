/*
 * Drives the friendly-game page: the first appearance builds a saved-game record for the course,
 * then either restores an existing game or fills the settings from the game being edited, and
 * otherwise shows the settings input. When the player confirms the settings, the start handler
 * copies the course, selects the tee, and rebuilds and initialises the page. Pending putts, scores
 * and nets are buffered in dictionaries and moved into the score model by ApplyTemporaryScores.
 * That method also recomputes running stroke-play totals and stores the game when it is not being
 * edited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using sollaza.Models;
using sollaza.Utils;
using sollaza.Resx;
using sollaza.Services;
using sollaza.Persistence;

using Plugin.Messaging;
using Newtonsoft.Json;
using System.Globalization;
using Plugin.Connectivity;
using XFShapeView;

namespace sollaza
{
	public partial class FriendlyParty : ContentPage
	{
        /// <summary>
        /// Compares as strings, so the tee number is formatted with ToString before it is matched
        /// against the text tee number of the edited game.
        /// </summary>
        private bool WhereTeeNumberMatch(Tees xTees) => xTees.tee_number.ToString().Equals(mFriendlyGame.tee_number);

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The flag makes this setup run only on the first appearance, so returning to the page
            // does not rebuild the record or ask the question again.
            if (!isSettingsInitialized)
            {
                isSettingsInitialized = true;
                // The key joins club and course ids with a slash, for example club 12 and course 3
                // give "12/3", so there is at most one saved game per course.
                var game_id = mCourse.club_id + "/" + mCourse.course_id;
                friendlyGamesEntity = new FriendlyGamesEntity();
                friendlyGamesTable = new FriendlyGamesTable
                {
                    friendlyGame_id = game_id,
                    course_id = mCourse.course_id,
                    club_id = mCourse.club_id,
                    party_dt = friendlyPartyDate.ToString(),
                    calcul = 0,
                    formula = 0,
                    gameType = 0
                };
                var savedGame = await friendlyGamesEntity.findFriendlyGame(game_id);

                var showSettings = false;

                if (_isEditingGame) {
                    try
                    {
                        int teeNumber = 0;
                        // A failed parse leaves teeNumber at 0. A zero tee number is accepted even
                        // when no tee matched, but a non-zero number with no matching tee sends
                        // the player to the settings instead.
                        Int32.TryParse(mFriendlyGame.tee_number, out teeNumber);
                        this.selectedTee = mCourse.tees.Where(WhereTeeNumberMatch).FirstOrDefault();
                        if(teeNumber == 0 || this.selectedTee != null)
                        {
                            // Only the formula code "1" gives stroke play; every other value,
                            // including null, gives Stableford.
                            friendlyGamesTable.formula = mFriendlyGame.game_formula == "1" ? (int)formulaSetting.FormulaStrokePlay : (int)formulaSetting.FormulaStableford;
                            if (mFriendlyGame.ehcp_type == "0")
                            {
                                friendlyGamesTable.calcul = (int)GameSettings.CalculIndex;
                            }
                            else if (mFriendlyGame.ehcp_type == "2")
                            {
                                friendlyGamesTable.calcul = (int)GameSettings.CalculLevel;
                            }

                            if (mFriendlyGame.game_holes == "18")
                            {
                                friendlyGamesTable.gameType = (int)gameType.GameType18Holes;
                            }
                            else if (mFriendlyGame.hole_played == "9A")
                            {
                                friendlyGamesTable.gameType = (int)gameType.GameTypeOutHalfCard;
                            }
                            else if (mFriendlyGame.hole_played == "9R")
                            {
                                friendlyGamesTable.gameType = (int)gameType.GameTypeInHalfCard;
                            }
                            try
                            {
                                // The date and hour must read exactly as day/month/year and
                                // 24-hour hours:minutes. If parsing fails, friendlyPartyDate keeps
                                // its previous value.
                                this.friendlyPartyDate = DateTime.ParseExact($"{mFriendlyGame.game_date} {mFriendlyGame.game_hour}", "dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture);
                            }
                            catch (Exception exc)
                            {
                            }
                            // Any value not recognised above falls back here: calcul to the index calculation,
                            // game type to the out half card, formula to stroke play.
                            if (friendlyGamesTable.calcul == 0)
                            {
                                friendlyGamesTable.calcul = (int)GameSettings.CalculIndex;
                            }
                            if (friendlyGamesTable.gameType == 0)
                            {
                                friendlyGamesTable.gameType = (int)gameType.GameTypeOutHalfCard;
                            }
                            if (friendlyGamesTable.formula == 0)
                            {
                                friendlyGamesTable.formula = (int)formulaSetting.FormulaStrokePlay;
                            }
                        }
                        else
                        {
                            showSettings = true;
                        }
                    }
                    catch
                    {
                        showSettings = true;
                    }


                }
                else
                {
                    if (savedGame != null)
                    {
						// Only offered when not editing. Answering yes restores the stored record,
						// while answering no deletes it so that the next appearance starts clean.
						var playContinue = await DisplayAlert(AppResources.ongoingGame, AppResources.ongoingGameMsg, AppResources.yes, AppResources.no);
                        if (playContinue)
                        {
                            this.friendlyGamesTable = savedGame;
                            // The tee is restored from the JSON stored when the game was started,
                            // so it does not depend on the current course data.
                            this.selectedTee = JsonConvert.DeserializeObject<Tees>(this.friendlyGamesTable.teesJson);
                            // party_dt is written with ToString elsewhere in this class and read
                            // back here with Parse, both using the current culture.
                            this.friendlyPartyDate = DateTime.Parse(this.friendlyGamesTable.party_dt);
                        }
                        else
                        {
                            await friendlyGamesEntity.deleteFriendlyGame(savedGame);
                            ChangeSettingsInputVisibility(true);
                        }
                    }
                    else
                    {
                        ChangeSettingsInputVisibility(true);
                    }
                }

                if (showSettings)
                {
                    ChangeSettingsInputVisibility(true);
                }

                // The settings input is still hidden only when an edited game was mapped or a
                // saved game was continued, so the page goes straight into play. Any failure falls
                // back to showing the settings.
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

        async void RemoveBackNineColumns()
        {
            try
            {
                // The counter only sets the number of passes, 11 of them. Each removal shifts the
                // later items down, so the same index is removed every time.
                for (int i = 9; i < 20; i++)
                {
                    this.gridHoleColumns.ColumnDefinitions.RemoveAt(9);
                    this.gridHoleColumns.Children.RemoveAt(9);
                }
                for (int i = 29; i < 40; i++)
                {
                    this.gridHoleColumns.Children.RemoveAt(19);
                }
                for (int i = 49; i < 60; i++)
                {
                    this.gridHoleColumns.Children.RemoveAt(29);
                }
                for (int i = 69; i < 80; i++)
                {
                    this.gridHoleColumns.Children.RemoveAt(39);
                }
                // The four total layouts are placed in column 9, one per row from 0 to 3, which
                // follows the last remaining hole column.
                this.gridHoleColumns.Children.Add(this.holeLayoutTotal, 9, 0);
                this.gridHoleColumns.Children.Add(this.kickLayoutTotal, 9, 1);
                this.gridHoleColumns.Children.Add(this.scoreLayoutTotal, 9, 2);
                this.gridHoleColumns.Children.Add(this.netLayoutTotal, 9, 3);
            }
            catch
            {
            }
        }
        
        async void BtnStartFriendlyParty_Clicked(object sender, EventArgs args)
        {
            // All four settings must be non-zero and a date must be chosen. Otherwise only a
            // warning is shown and nothing changes.
            if ((int)this.gameSettings[GameSettingsType.Formula] != 0 && 
                (int)this.gameSettings[GameSettingsType.Departure] != 0 &&
                (int)this.gameSettings[GameSettingsType.GameType] != 0 &&
                (int)this.gameSettings[GameSettingsType.Calcul] != 0 &&
                this.friendlyPartyDate != DateTime.MinValue)
            {
                // A JSON round trip gives a separate copy of the original course, so the tee
                // changes below do not alter mOriginalCourse and a restart starts from the
                // original data.
                this.mCourse = JsonConvert.DeserializeObject<Course>(JsonConvert.SerializeObject(this.mOriginalCourse));
                var isValid = true;
                try
                {
                    this.friendlyGamesTable.formula = (int)this.gameSettings[GameSettingsType.Formula];
                    this.friendlyGamesTable.gameType = (int)this.gameSettings[GameSettingsType.GameType];
                    this.friendlyGamesTable.calcul = (int)this.gameSettings[GameSettingsType.Calcul];

                    var teeNumber = this.getTeeNumberFromGameSetting((int)this.gameSettings[GameSettingsType.Departure]);
                    
                    this.selectedTee = this.mCourse.tees.Where((Tees x) => x.tee_number.Equals(teeNumber)).FirstOrDefault();
                    // The tee is serialized before the null check and before any front-nine swap,
                    // so the stored JSON holds the tee as the course defines it.
                    this.friendlyGamesTable.teesJson = JsonConvert.SerializeObject(this.selectedTee);
                    if (this.selectedTee == null)
                    {
                        // The throw sends a missing tee to the catch below, which shows the retry
                        // warning and leaves isValid false.
                        throw new NullReferenceException();
                    }
                    // Here friendlyGamesTable is never null, so the result is 18 only for the
                    // 18-hole game type and 9 for both half cards.
                    this.nbHoles = this.friendlyGamesTable != null ? this.friendlyGamesTable.gameType != (int)gameType.GameType18Holes ? 9 : 18 : Convert.ToInt32(this.mCourse.course_holes);
                    if (this.mCourse.course_holes == 18 && this.gameSettings[GameSettingsType.GameType] == GameSettings.GameTypeIn)
                    {
                        // When an 18-hole course is played on the back nine, holes 10 to 18 are
                        // copied into slots 1 to 9, so the nine-hole display reads its usual first
                        // slots.
                        this.selectedTee.t1 = this.selectedTee.t10;
                        this.selectedTee.t2 = this.selectedTee.t11;
                        this.selectedTee.t3 = this.selectedTee.t12;
                        this.selectedTee.t4 = this.selectedTee.t13;
                        this.selectedTee.t5 = this.selectedTee.t14;
                        this.selectedTee.t6 = this.selectedTee.t15;
                        this.selectedTee.t7 = this.selectedTee.t16;
                        this.selectedTee.t8 = this.selectedTee.t17;
                        this.selectedTee.t9 = this.selectedTee.t18;   
                    }

                }
                catch (Exception exc)
                {
                    isValid = false;
					await DisplayAlert(AppResources.warning, AppResources.unexpedErrorTryAgain, AppResources.ok);
                }

                if (isValid)
                {
                    
                    try
                    {
                        // The page is rebuilt from its markup before the game views are
                        // initialised. Any exception it raises is ignored.
                        InitializeComponent();
                    }    
                    catch (Exception exc)
                    {
                    }

                    InitGameSettings();         
                    InitFriendlyParty();
                    ChangeSettingsInputVisibility(false);
                }
            }
            else
            {
				await DisplayAlert(AppResources.warning, AppResources.needGameSettingsResponse, AppResources.ok);
            }
        }

        async void AcceptDateSelect_Clicked(object sender, EventArgs args)
        {
            try
            {
                // The date picker gives midnight of the chosen day, and the time's ticks are added
                // to it. For example, a time of 14:30 adds 14.5 hours.
                this.friendlyPartyDate = this.datePicker.Date.AddTicks(this.timePicker.Time.Ticks);
                this.friendlyGamesTable.party_dt = this.friendlyPartyDate.ToString();
    
                putStringDateInButtonSettings(this.datePicker.Date, this.timePicker.Time);
            }
            catch(Exception exc)
            {
				await DisplayAlert(AppResources.warning, AppResources.dateSelectionError, AppResources.ok);
            }
        }

        /// <summary>
        /// When doIt is false, the pending values are discarded without being applied.
        /// </summary>
        public async Task ApplyTemporaryScores(bool doIt, bool isInitializingBruts)
        {
            if (doIt)
            {
                try
                {
                    foreach(KeyValuePair<int,int> entry in this.temporaryGamePutts)
                    {
                        this.mGameScore.setPutts(entry.Key, entry.Value);
                    }

                    foreach(KeyValuePair<int, int> entry in this.temporaryGameScore)
                    {
                        this.mGameScore.setScore(entry.Key, entry.Value);
                    }

                    foreach(KeyValuePair<int, int> entry in this.temporaryGameNet)
                    {
                        var hole = entry.Key;
                        var net = entry.Value;
                        // The net is not stored as entered: getNet receives the hole's par and the
                        // strokes received there, and its result is stored.
                        var par = this.mGameScore.par(hole);
                        
                        var received = this.mGameScore.received(hole);
                        var rslt = getNet(hole, par, net, received);
                        this.mGameScore.setNet(hole, rslt);
                    }

                    if (this.gameSettings[GameSettingsType.Formula] == GameSettings.FormulaStrokePlay)
                    {
                        // Only holes with a score above -1 take part, since -1 marks a hole with
                        // no score.
                        var scoredList = this.mGameScore.scoreMatrix.Where(x => x.score > -1).ToList();
                        for (int i = 0; i < scoredList.Count; i++)
                        {
                            // Reads scoreMatrix by the hole id, so this lookup relies on each
                            // entry's id matching its position in the list.
                            var scoreHole = this.mGameScore.scoreMatrix[scoredList[i].id];
                            var hole = scoreHole.id;
                            var score = scoreHole.score;
                            var par = scoreHole.par;
                            // A score of 0 clears the hole back to unscored with a total of 0.
                            if (score == 0)
                            {
                                this.mGameScore.setScore(hole, -1);
                                this.mGameScore.setBrut(hole, 0);
                            }
                            else
                            {
                                // The brut is the running score against par up to this hole. For
                                // example, hole 1 par 4 scored 5 and hole 2 par 3 scored 3 give
                                // hole 2 a brut of 0 + 1 = 1.
                                var brut = score - par;
                                brut += this.mGameScore.scoreMatrix.Where(x => x.id < hole && x.score > -1).Sum(x => x.score - x.par);
                                this.mGameScore.setBrut(hole, brut);
                            }                    
                        }
                    }

                    // Initialising the bruts and editing an existing game both skip the local
                    // save.
                    if (!isInitializingBruts && !_isEditingGame)
                    {
                        await this.friendlyGamesEntity.addScore(this.getFriendlyGame());
                    }
                }
                catch(Exception exc)
                {
                }
            }

            // The buffers are cleared in every case, whether the values were applied, skipped, or
            // failed with an exception that was ignored.
            this.temporaryGamePutts.Clear();
            this.temporaryGameScore.Clear();
            this.temporaryGameNet.Clear();
        }
    }
}
