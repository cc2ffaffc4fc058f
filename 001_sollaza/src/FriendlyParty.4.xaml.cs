using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using sollaza.Models;
using Xamarin.Forms;
using PCLStorage;
using sollaza.Date;
using SkiaSharp;
using sollaza.Helpers;
using sollaza.Utils;
using sollaza.Util;
using sollaza.Tab.Help;
using sollaza.Models.API;
using System.Threading.Tasks;

namespace sollaza
{
    public partial class FriendlyParty : ContentPage
    {
        //-------------------------------------Set settings-------------------------

        void Handle_SettingsGameType(object sender, System.EventArgs e)
        {
            // reset value in Grid
            IList<View> list = GameTypeGrid.Children.ToList();
            // Every child of GameTypeGrid is cast to Button, so the grid must hold only buttons or
            // the loop throws InvalidCastException. All are reset to the unselected colours before
            // the chosen one is highlighted.
            foreach (Button x in list)
            {
                changeBtnColor(x, (Color)App.Current.Resources["BackgroundGrey"], (Color)App.Current.Resources["PrincipalBlue"]);
            }

            // The sender is compared by reference with the three game-type buttons. Any other
            // sender leaves the stored game type unchanged but still gets highlighted.
            Button selectedButton = (Button)sender;

            //----------------------------------Recover values-------------------------

            if (selectedButton.Equals(btnSettingsGameTypeIn))
            {
                gameSettings[GameSettingsType.GameType] = GameSettings.GameTypeIn;
            }
            else if (selectedButton.Equals(btnSettingsGameTypeOut))
            {
                gameSettings[GameSettingsType.GameType] = GameSettings.GameTypeOut;
            }
            else if (selectedButton.Equals(btnSettingsGameTypeTotal))
            {
                gameSettings[GameSettingsType.GameType] = GameSettings.GameTypeTotal;
            }
            changeBtnColor(selectedButton, (Color)App.Current.Resources["SecondaryBlue"], Color.White);
        }

        void Handle_SettingsDate(object sender, System.EventArgs e)
        {
            datePicker.Focus();
        }

        void Handle_DateSelection(object sender, FocusEventArgs e)
        {
            timePicker.Focus();
        }

        /// <summary>
        /// This runs when the time picker loses focus, so it is the last step of the date, then
        /// time, chain started by the date button.
        /// </summary>
        async void Handle_TimeSelection(object sender, FocusEventArgs e)
        {
            // date format
            putStringDateInButtonSettings(datePicker.Date, timePicker.Time);

            // change visibility
            ScoreInput.IsVisible = true;
            SettingsInput.IsVisible = false;
            DepartureGrid.IsVisible = false;
            // Passing true for isInitializingBruts skips the stroke allocation, because the scores
            // are not complete yet at this point.
            await handleScoresValidationAsync(true, true);
            // gameSettings is expected to end with four entries. The counts below map to the
            // settings still missing, with the date and tee counted as already chosen.
            if (gameSettings.Count == 1)
            {
                await DisplayAlert(null, "Sélectionnez la formule et le calcul", "Ok");
            }
            else if (gameSettings.Count == 2)
            {
                await DisplayAlert(null, "Sélectionnez la formule", "Ok");
            }
            else if (gameSettings.Count == 3)
            {
                await DisplayAlert(null, "Sélectionnez le calcul", "Ok");
            }

            handleToolbarItemDisplay();
        }

        /// <summary>
        /// The time is shown with 'h' in place of the colon, so 14:05 becomes "14h05".
        /// </summary>
        void putStringDateInButtonSettings(DateTime dateX, TimeSpan timeX)
        {
            // date format
            btnSettingsDate.Text = string.Format("{0:dd / MM / yyyy}", dateX);
            btnSettingsDate.Text += " - ";
            btnSettingsDate.Text += timeX.ToString(@"hh\:mm").Replace(':', 'h');

            changeBtnColor(btnSettingsDate, (Color)App.Current.Resources["SecondaryBlue"], Color.White);
        }

        private void changeBtnColor(Button button, Color backgoundColor, Color textColor)
        {
            button.BackgroundColor = backgoundColor;
            button.TextColor = textColor;
        }

        /// <summary>
        /// Replays the click handlers with the saved enum values so the buttons and gameSettings
        /// match friendlyGamesTable. A value that matches none of the branches leaves that setting
        /// unset.
        /// </summary>
        void selectSettingsBtn()
        {
            if (getEnumFromInt(friendlyGamesTable.calcul).Equals(GameSettings.CalculIndex))
            {
                Handle_SettingsCalcul(btnSettingsCalculIndex, null);
            }
            else if (getEnumFromInt(friendlyGamesTable.calcul).Equals(GameSettings.CalculLevel))
            {
                Handle_SettingsCalcul(btnSettingsCalcuLevel, null);
            }

            if (getEnumFromInt(friendlyGamesTable.formula).Equals(GameSettings.FormulaStableford))
            {
                Handle_SettingsFormula(btnSettingsFormulaStableford, null);
            }
            else if (getEnumFromInt(friendlyGamesTable.formula).Equals(GameSettings.FormulaStrokePlay))
            {
                Handle_SettingsFormula(btnSettingsFormulaStrokePlay, null);
            }

            if (getEnumFromInt(friendlyGamesTable.gameType).Equals(GameSettings.GameTypeIn))
            {
                Handle_SettingsGameType(btnSettingsGameTypeIn, null);
            }
            else if (getEnumFromInt(friendlyGamesTable.gameType).Equals(GameSettings.GameTypeOut))
            {
                Handle_SettingsGameType(btnSettingsGameTypeOut, null);
            }
            else if (getEnumFromInt(friendlyGamesTable.gameType).Equals(GameSettings.GameTypeTotal))
            {
                Handle_SettingsGameType(btnSettingsGameTypeTotal, null);
            }

            // The tee chip is found by ClassId equal to the tee number. If no chip matches, null
            // is passed on to Handle_SettingsColor.
            var chipColor = DepartureGrid.Children.Where(x => x.ClassId.Equals(selectedTee.tee_number.ToString())).FirstOrDefault();
            Handle_SettingsColor((Button)chipColor, null);
        }

        /// <summary>
        /// doIt decides whether an incomplete configuration, once the player confirms, discards the
        /// round and leaves the page. With false the player is only asked.
        /// </summary>
        private async Task handleScoresValidationAsync(bool doIt = true, bool isInitializingBruts = false)
        {
            // testing if we have mandatory data and settings
            if (gameSettings.Count != 4)
            {
                // confirme action with dev
                var answer = await DisplayAlert("Attention", $"Vous n'avez pas renseigné tous les paramètres.Voulez-vous quitter le match? Les scores ne seront pas sauvegardés.", "Oui", "Non");
                // The game table is deleted only when the caller allows it and the player answers
                // "Oui".
                if (doIt && answer)
                {
                    gameSettings = new Dictionary<GameSettingsType, GameSettings>();
                    friendlyGamesTable.Delete();
                    // quit page
                    await leaveFriendlyPartyContentPage();
                }
                return;
            }

            // verify if all score input are cheked
            bool check = true;
            // Only ScoreGridHeader children are checked. A single unchecked header blocks
            // validation.
            foreach (ScoreGridHeader v in ((IEnumerable<View>)mGameScore.scoreGridInput.Children).OfType<ScoreGridHeader>().ToList())
            {
                if (!v.isChecked())
                {
                    check = false;
                }
            }

            // check score
            if (!check)
            {
                await DisplayAlert(null, "Veuillez renseigner tous les scores avant de valider", "Ok");
                return;
            }
            else
            {
                // The received strokes are reallocated only on a real validation. Otherwise they
                // would be added again on each pass through this method.
                if (!isInitializingBruts)
                {
                    initGlobalVar();
                    initReceivedValues();
                }
                // calcul des bruts, brut_aller, brut_retour, net, net_aller, net_retour
                initializeValues();
            }
        }

        //----------------------------------Calcul---------------------------------
        private void initGlobalVar()
        {
            // initialisation isMale
            var gameTemp = Application.Current as App;
            // _isMale is only ever set to false here. It keeps its previous value unless the
            // licence sex is "F".
            if (gameTemp.myProfil != null && gameTemp.myProfil.myLicence != null
                                                                && gameTemp.myProfil.myLicence.license_sex != null
                                                                && gameTemp.myProfil.myLicence.license_sex.Equals("F"))
            {
                _isMale = false;
            }

            // initialisation slope, par,...
            if (gameSettings[GameSettingsType.GameType] == GameSettings.GameTypeIn)
            {
                _par = selectedTee.par_aller;
            }
            else if (gameSettings[GameSettingsType.GameType] == GameSettings.GameTypeOut)
            {
                _par = selectedTee.par_retour;
            }
            else if (gameSettings[GameSettingsType.GameType] == GameSettings.GameTypeTotal)
            {
                _par = selectedTee.par_total;
            }
            // The slope and SSS pairs are chosen by sex and by nine. Each one is parsed from text,
            // so a tee with missing values gives whatever StringHelper.parseDouble returns.
            if (_isMale && gameSettings[GameSettingsType.GameType] == GameSettings.GameTypeOut)
            {
                _slope = StringHelper.parseDouble(selectedTee.slp_hom_aller);
                _sss = StringHelper.parseDouble(selectedTee.sss_hom_aller);
            }
            else if (_isMale && gameSettings[GameSettingsType.GameType] == GameSettings.GameTypeIn)
            {
                _slope = StringHelper.parseDouble(selectedTee.slp_hom_retour);
                _sss = StringHelper.parseDouble(selectedTee.sss_hom_retour);
            }
            else if (_isMale && gameSettings[GameSettingsType.GameType] == GameSettings.GameTypeTotal)
            {
                _slope = StringHelper.parseDouble(selectedTee.slp_hom);
                _sss = StringHelper.parseDouble(selectedTee.sss_hom);
            }
            else if (!_isMale && gameSettings[GameSettingsType.GameType] == GameSettings.GameTypeOut)
            {
                _slope = StringHelper.parseDouble(selectedTee.slp_dam_aller);
                _sss = StringHelper.parseDouble(selectedTee.sss_dam_aller);
            }
            else if (!_isMale && gameSettings[GameSettingsType.GameType] == GameSettings.GameTypeIn)
            {
                _slope = StringHelper.parseDouble(selectedTee.slp_dam_retour);
                _sss = StringHelper.parseDouble(selectedTee.sss_dam_retour);
            }
            else if (!_isMale && gameSettings[GameSettingsType.GameType] == GameSettings.GameTypeTotal)
            {
                _slope = StringHelper.parseDouble(selectedTee.slp_dam);
                _sss = StringHelper.parseDouble(selectedTee.sss_dam);
            }
        }

        /// <summary>
        /// This works out the course handicap and spreads it over the holes as received strokes,
        /// adding to any value already in received.
        /// </summary>
        void initReceivedValues()
        {
            try
            {
                double calculCP = 0;
                // Course handicap = index or level × slope / 113 + (SSS − par), rounded half away
                // from zero. Example: 18 × 130 / 113 = 20.71, plus (72 − 72) gives 21.
                calculCP = Math.Round((_indexOrLevel * (_slope / 113)) + (_sss - _par), MidpointRounding.AwayFromZero);

                // A positive handicap gives strokes starting with the hardest hole, which has the
                // lowest hcp. A negative one takes strokes away starting with the highest hcp.
                List<GameScore.HoleScore> holes = (calculCP >= 0) ?
                                            mGameScore.scoreMatrix
                                            .OrderBy(x => x.hcp)
                                            .ToList()
                                            : mGameScore.scoreMatrix
                                            .OrderByDescending(x => x.hcp)
                                            .ToList();
                // valueCP is the absolute number of strokes to hand out. calculCP is already
                // rounded, so rounding it again changes nothing.
                double valueCP = Math.Round(calculCP, MidpointRounding.AwayFromZero) < 0 ?
                                                    Math.Round(calculCP, MidpointRounding.AwayFromZero) / -1
                                                    : Math.Round(calculCP, MidpointRounding.AwayFromZero);

                // One stroke goes to each hole in order until valueCP strokes are given. With 21
                // strokes on 18 holes, every hole gets 1 and the three lowest-hcp holes get a
                // second. With 0 strokes the loop never runs.
                for (int hcp = 0, h = 0; h < holes.Count && hcp < valueCP; h++)
                {
                    if (calculCP > 0)
                    {
                        // holes[h].id is used as an index into scoreMatrix, so each id must equal
                        // that hole's position in the matrix.
                        mGameScore.scoreMatrix[holes[h].id].received += 1;
                    }
                    else
                    {
                        mGameScore.scoreMatrix[holes[h].id].received -= 1;
                    }

                    hcp++;

                    // Setting h back to -1 lets the h++ wrap round to the first hole, so handicaps
                    // larger than the number of holes keep cycling.
                    if (h == holes.Count - 1)
                    {
                        h = -1;
                    }
                }
            }
            catch (Exception e)
            {
                var error = e.Message;

                // The alert is sent to the main thread so that the message can be shown from
                // whatever thread the exception arose on.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Erreur", "Erreur lors du calcule des coups reçus", "OK");
                });
            }
        }

        #region calcul
        /// <summary>
        /// Stableford points for one hole. The difference is score − (par + received): 0 gives 2
        /// points, each stroke under gives one more, one over gives 1. Example: par 4, 1 received,
        /// score 5 gives 2 points. Differences of 2 or more, or below −9, give 0.
        /// </summary>
        int getNet(int hole, int par, int score, int received)
        {
            int net = 0;
            int parSum = par + received;

            // A score of 0 means the hole was not played and earns no points.
            if (score == 0)
            {
                return 0;
            }
            else
            {
                int totalPar = score - parSum;
                if (totalPar > 2)
                {
                    net = 0;
                }
                else if (totalPar == 1)
                {
                    net = 1;
                }
                else if (totalPar == 0)
                {
                    net = 2;
                }
                else if (totalPar == -1)
                {
                    net = 3;
                }
                else if (totalPar == -2)
                {
                    net = 4;
                }
                else if (totalPar == -3)
                {
                    net = 5;
                }
                else if (totalPar == -4)
                {
                    net = 6;
                }
                else if (totalPar == -5)
                {
                    net = 7;
                }
                else if (totalPar == -6)
                {
                    net = 8;
                }
                else if (totalPar == -7)
                {
                    net = 9;
                }
                else if (totalPar == -8)
                {
                    net = 10;
                }
                else if (totalPar == -9)
                {
                    net = 11;
                }
            }
            return net;
        }

        /// <summary>
        /// Holes 0 to 8 make up the Aller nine and 9 to 17 the Retour nine. A score of -1 marks an
        /// unplayed hole and counts as 0.
        /// </summary>
        private int calcScore(parcours type)
        {
            int score = 0;
            if (type == parcours.Aller)
            {
                for (int i = 0; i < 9; i++)
                {
                    score += (mGameScore.score(i) == -1) ? 0 : mGameScore.score(i);
                }
            }
            else if (type == parcours.Retour)
            {
                for (int i = 9; i < 18; i++)
                {
                    score += (mGameScore.score(i) == -1) ? 0 : mGameScore.score(i);
                }
            }
            else if (type == parcours.Total)
            {
                for (int i = 0; i < 18; i++)
                {
                    score += (mGameScore.score(i) == -1) ? 0 : mGameScore.score(i);
                }
            }
            return score;
        }

        private int calcPutts(parcours type)
        {
            int score = 0;
            if (type == parcours.Aller)
            {
                // The putt, received and net sums split the nines by hole id (below 9, or above
                // 8), the same way calcScore splits them by index.
                score = mGameScore.scoreMatrix.ToList()
                                .Where(x => x.id < 9)
                                .Sum(x => x.putts);
            }
            else if (type == parcours.Retour)
            {
                score = mGameScore.scoreMatrix.ToList()
                                .Where(x => x.id > 8)
                                .Sum(x => x.putts);
            }
            else if (type == parcours.Total)
            {
                score = mGameScore.scoreMatrix.ToList()
                                .Sum(x => x.putts);
            }
            return score;
        }

        private int calcReceived(parcours type)
        {
            int score = 0;
            if (type == parcours.Aller)
            {
                score = mGameScore.scoreMatrix.ToList()
                                .Where(x => x.id < 9)
                                .Sum(x => x.received);
            }
            else if (type == parcours.Retour)
            {
                score = mGameScore.scoreMatrix.ToList()
                                .Where(x => x.id > 8)
                                .Sum(x => x.received);
            }
            else if (type == parcours.Total)
            {
                score = mGameScore.scoreMatrix.ToList()
                                .Sum(x => x.received);
            }
            return score;
        }

        private int calcNet(parcours type)
        {
            int score = 0;
            if (type == parcours.Aller)
            {
                score = mGameScore.scoreMatrix.ToList()
                                .Where(x => x.id < 9)
                                .Sum(x => x.net);
            }
            else if (type == parcours.Retour)
            {
                score = mGameScore.scoreMatrix.ToList()
                                .Where(x => x.id > 8)
                                .Sum(x => x.net);
            }
            else if (type == parcours.Total)
            {
                score = mGameScore.scoreMatrix.ToList()
                                .Sum(x => x.net);
            }
            return score;
        }
        #endregion
        //----------------------------------ToolbarItem----------------------------
        public void handleToolbarItemDisplay()
        {
            // The toolbar is rebuilt from scratch each time. Reset and save appear only when
            // neither the settings nor the score input panel is visible.
            ToolbarItems.Clear();

            // quand on a une repartition pour pas voir la validation et vice versa
            if (!SettingsInput.IsVisible && !ScoreInput.IsVisible)
            {
                ToolbarItems.Add(new ToolbarItem("reset", "ic_edit_bigger.png", () =>
                {
                    HandleToolbarItem(toolbarItemAction.Reset);
                }, ToolbarItemOrder.Primary, 1));

                ToolbarItems.Add(new ToolbarItem("check", "ic_check_40.png", () =>
                {
                    HandleToolbarItem(toolbarItemAction.Save);
                }, ToolbarItemOrder.Primary, 1));
            }

        }

        private void HandleToolbarItem(toolbarItemAction action)
        {
            if (action == toolbarItemAction.Back)
            {
                OnBackButtonPressed();
            }
            else if (action == toolbarItemAction.Save)
            {
                // Both actions run as async work on the UI thread, because they show alerts and
                // navigate.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await saveFriendlyPartyAsync();
                });
            }
            else if (action == toolbarItemAction.Reset)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await resetGameAsync();
                });
            }
        }

        /// <summary>
        /// The round is saved only if validation leaves all four settings in place. Validation can
        /// also clear them and leave the page.
        /// </summary>
        private async Task saveFriendlyPartyAsync(bool leaveContentPage = true)
        {
            await handleScoresValidationAsync();
            if (gameSettings.Count == 4)
            {
                Error _errorTemp = new Error(this.GetType().Name + ".saveFriendlyPartyAsync");
                FFListenerService.getInstance().pushError(_errorTemp);

                // save game in data
                if (mGameScore != null)
                {
                    // The end date, to the minute, is the key used to find a round already stored.
                    // Two saves within the same minute update one entry and do not add a second.
                    mGameScore.endDate = DateTime.Now.ToString("dd/MM/yyyy hh:mm");
                    // save calcul
                    mGameScore.calcul = getEnumFromInt(friendlyGamesTable.calcul);
                    mGameScore.formula = getEnumFromInt(friendlyGamesTable.formula);
                    mGameScore.gameType = getEnumFromInt(friendlyGamesTable.gameType);

                    //------------------------Local save---------------------------

                    // we keep this for a improbable error
                    var user = Application.Current as App;
                    // The access token is stored as the local user id before gameLocal is
                    // null-checked on the next line.
                    user.gameLocal.userId = user.userToken.access_token;

                    if (user.gameLocal != null && user.gameLocal.currentFriendlyGame != null)
                    {
                        // we get the rounds
                        var tempFriendlyGame = user.gameLocal.currentFriendlyGame;

                        int? id = null;
                        Boolean isAdded = true;
                        if (tempFriendlyGame.shareScores != null)
                        {
                            // we want to add one time at the date
                            isAdded = tempFriendlyGame.shareScores.FindAll(x => x.endDate.Equals(mGameScore.endDate)).Count >= 1;
                            id = tempFriendlyGame.shareScores.FindAll(x => x.endDate.Equals(mGameScore.endDate)).Select(x => x.id).FirstOrDefault();
                        }
                        if (mGameScore != null && mGameScore.gameType == mGameScore.gameType && !isAdded)
                        {
                            // A new round is added only when the course name resolves to a server
                            // course id, which is anything other than -1. R2 uses the men's SSS
                            // and slope values of both nines.
                            if (TestCgetServerCourseIdByName(_myCourse.course_name) != -1)
                            {
                                mGameScore.metricsR2 = sollaza.GolfLibrary.golfTools.getR2(mGameScore, selectedTee.par_aller, selectedTee.par_retour,
                                                                                    selectedTee.sss_hom_aller, selectedTee.sss_hom_retour, selectedTee.slp_hom_aller, selectedTee.slp_hom_retour);
                                mGameScore.courseId = tempFriendlyGame.courseId;
                                mGameScore.course_name = tempFriendlyGame.course_name;
                                mGameScore.courseAdress = tempFriendlyGame.courseAdress;
                                // we add the game to local part
                                tempFriendlyGame.shareScores.Add(mGameScore);
                            }
                        }
                        else if (isAdded)
                        {
                            // update game if already exist
                            if (id != null)
                            {
                                // update the endDate if already exist with the endDate
                                ((List<GameScore>)tempFriendlyGame.shareScores)[(int)id].endDate = mGameScore.endDate;

                                // update the scores if already exist with the endDate
                                ((List<GameScore>)tempFriendlyGame.shareScores)[(int)id].scoreMatrix = mGameScore.scoreMatrix;
                                ((List<GameScore>)tempFriendlyGame.shareScores)[(int)id].scoreGridInput = mGameScore.scoreGridInput;

                                // update local game and save game in loca file
                                user.gameLocal.currentFriendlyGame = tempFriendlyGame;
                                // save in local data the game -->
                                user.myLocalDb.updateGameLocal(user.gameLocal);
                                //  save date locally 
                                user.myLocalDb.updateLastSyncDateTime(user.userToken.access_token,
                                    tempFriendlyGame.idFriendlyGame,
                                    user.gameLocal.lastSyncDateTime);
                            }
                        }

                        // reset game
                        gameSettings = new Dictionary<GameSettingsType, GameSettings>();
                    }

                    //------------------------Local save---------------------------
                    // save date locally 
                    user.myLocalDb.updateLastSyncDateTimeFriendly(user.userToken.access_token,
                        user.gameLocal.lastSyncDateTimeFriendly,
                        user.gameLocal.currentFriendlyGame.lastSyncDateTime);
                    // The game is written to the local JSON file before the API call, so it is
                    // kept even if sending fails.
                    user.writeLocalStrokeplayGamesAsJSon(user.gameLocal.currentFriendlyGame, user.userToken.access_token);

                    // we need to sent the game to the API
                    APIResult apiResult = await SollaZaAPI.sendFriendlyPartyAsync(user.userToken, user.gameLocal.currentFriendlyGame);

                    // The sauvegardeId is stored and the file rewritten only when the server
                    // confirms the save and returns an id.
                    if (apiResult.sendIsOk && apiResult.apiAnswer != null && apiResult.apiAnswer.sauvegardeId != null)
                    {
                        // save the sauvegardeId
                        user.gameLocal.currentFriendlyGame.sauvegardeId = apiResult.apiAnswer.sauvegardeId;
                        // save all in local file -->
                        user.writeLocalStrokeplayGamesAsJSon(user.gameLocal.currentFriendlyGame, user.userToken.access_token);
                    }

                    // update UI Top Page 
                    ProfilPage parent = (ProfilPage)this.Parent.Parent;
                    // The parent page is reached through two Parent levels, so this page must stay
                    // nested in that order under a ProfilPage.
                    parent.updateTopPageProfil(3, user.gameLocal.currentFriendlyGame.shareScores);
                }
                if (leaveContentPage)
                {
                    // quit page
                    await leaveFriendlyPartyContentPage();
                }
            }
        }

        private async Task resetGameAsync()
        {
            // confirme action with dev
            var answer = await DisplayAlert("Attention", $"Cette action va supprimer tous les scores de la partie amicale, êtes vous sur ?", "Oui", "Non");
            if (answer)
            {
                // Resetting builds a new GameScore for the saved tee. Its index, or its level,
                // comes from friendlyGamesTable depending on the saved calculation.
                mGameScore = new GameScore(Int32.Parse(friendlyGamesTable.idTee), newGame: true);
                // get equipment selected
                selectedTee = _courseTees.FirstOrDefault(x => x.tee_number == Int32.Parse(friendlyGamesTable.idTee));
                // re-init index or level
                _indexOrLevel = (getEnumFromInt(friendlyGamesTable.calcul) == GameSettings.CalculIndex)
                                                                                 ? StringHelper.parseFloat(friendlyGamesTable.index)
                                                                                 : Int32.Parse(friendlyGamesTable.golfLevel);
                Grid storeRankingGrid = mGameScore.generateScoreTable(selectedTee.tee_number, (int)_indexOrLevel, selectedTee.tee_tee_site_id);
                // put settings value
                btnSettingsDate.Text = friendlyGamesTable.date;
                // The score grid goes into the StackLayout whose ClassId is "test1". It must
                // exist, or the Clear call throws NullReferenceException.
                StackLayout test1 = ScoreInput.Children.Where(x => x.GetType() == typeof(StackLayout))
                                    .FirstOrDefault(x => x.ClassId.Equals("test1")) as StackLayout;
                test1.Children.Clear();
                test1.Children.Add(mGameScore.scoreGridInput);
                // store ranking grid
                // parse int to int?
                _myCourse.CourseId = Int32.Parse(_myCourse.course_id);
                generateLocalRankingScoreCourseTab((int)_myCourse.CourseId);
                // reset game
                gameSettings = new Dictionary<GameSettingsType, GameSettings>();

                // save game
                friendlyGamesTable.Save();
            }
        }

        /// <summary>
        /// The settings are cleared before popping, so the page's own state is reset before the
        /// profile header refreshes.
        /// </summary>
        private async Task leaveFriendlyPartyContentPage()
        {
            // reset game
            gameSettings = new Dictionary<GameSettingsType, GameSettings>();

            await Navigation.PopAsync();
            ((ProfilPage)Parent.Parent).updateTopPageProfil();
        }

        protected async override void OnAppearing()
        {
            switch (friendlyState)
            {
                // state is not save (when the dev go back to previously page), we need to check if all is valide
                case friendlyState.NotSave:
                    handleToolbarItemDisplay();

                    // init toolbar 
                    ((MasterPage)Application.Current.MainPage).initNavBarIem();

                    // loading makes the first appearance load the current date and time and the
                    // saved settings once. Later appearances leave the pickers as they are.
                    if (loading)
                    {
                        // handle touch tap
                        ((MasterPage)Application.Current.MainPage).activeGesture();

                        // load time picker
                        datePicker.Date = DateTime.Now;
                        timePicker.Time = DateTime.Now.TimeOfDay;

                        // load previous settings
                        selectSettingsBtn();

                        loading = false;
                        break;
                    }
                    break;
                case friendlyState.Save:
                    // display button
                    handleToolbarItemDisplay();

                    // account differents component
                    ProfilPage parent = (ProfilPage)this.Parent.Parent;
                    parent.NavBar.displayIndicator(parent.indicatorPageGlobal);
                    // init indicator goTo to 0 when the page is to global and to 1 when it's to friendly
                    ((ProfilPage)((MasterPage)Application.Current.MainPage).Detail.Navigation.NavigationStack[0]).NavBar.initIndicatorePostionFriendlyGlobal();

                    // load previous settings
                    selectSettingsBtn();

                    // hide gesture
                    ((MasterPage)Application.Current.MainPage).disableGesture();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The master page's gesture is turned back on whenever this page goes away, reversing the
        /// disableGesture call made in the Save state.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // enable gesture
            (Application.Current as App).enableMasterPageGesture();
        }
    }
}
