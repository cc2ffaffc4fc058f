/*
 * Part of the FriendlyParty page that turns the player's setup choices into stored settings and
 * into the per-hole figures for scoring. The game-type handler writes into the shared gameSettings
 * dictionary and recolours the buttons, and selectSettingsBtn replays a stored friendlyGamesTable
 * through the setting handlers to rebuild the same state. initGlobalVar then reads gameSettings,
 * the profile licence and selectedTee to fill _par, _slope and _sss, which initReceivedValues
 * turns into strokes added to each hole of mGameScore.scoreMatrix. The calc methods and getNet
 * total or score holes for parcours.Aller (ids 0–8), parcours.Retour (ids 9–17) or parcours.Total,
 * and the toolbar methods show or run the reset and save actions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using sollaza.Models;
using Xamarin.Forms;
using PCLStorage;
using SkiaSharp;
using sollaza.Helpers;
using sollaza.Utils;
using sollaza.Util;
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
            // Every child of GameTypeGrid is cast to Button, so a non-Button child would throw
            // InvalidCastException here.
            foreach (Button x in list)
            {
                changeBtnColor(x, (Color)App.Current.Resources["BackgroundGrey"], (Color)App.Current.Resources["PrincipalBlue"]);
            }

            // A sender that matches none of the three buttons leaves gameSettings unchanged but is
            // still highlighted below.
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
            // Highlighting comes after the reset loop, so exactly one button ends up highlighted.
            changeBtnColor(selectedButton, (Color)App.Current.Resources["SecondaryBlue"], Color.White);
        }

        /// <summary>
        /// Start of a chain: this focuses datePicker, Handle_DateSelection moves focus on to
        /// timePicker, and Handle_TimeSelection forwards to AcceptDateSelect_Clicked.
        /// </summary>
        void Handle_SettingsDate(object sender, System.EventArgs e)
        {
            datePicker.Focus();
        }

        void Handle_DateSelection(object sender, FocusEventArgs e)
        {
            timePicker.Focus();
        }

        void Handle_TimeSelection(object sender, FocusEventArgs e)
        {
            // The FocusEventArgs is passed on as the EventArgs argument.
            AcceptDateSelect_Clicked(sender, e);
        }

        void putStringDateInButtonSettings(DateTime dateX, TimeSpan timeX)
        {
            // date format
            btnSettingsDate.Text = string.Format("{0:dd / MM / yyyy}", dateX);
            btnSettingsDate.Text += " - ";
            // The colon in the TimeSpan pattern is escaped because it is a literal, and is then
            // swapped for 'h', so 9:05 shows as "09h05". In the date pattern above, '/' is the
            // culture's date separator, not a fixed slash.
            btnSettingsDate.Text += timeX.ToString(@"hh\:mm").Replace(':', 'h');

            changeBtnColor(btnSettingsDate, (Color)App.Current.Resources["SecondaryBlue"], Color.White);
        }

        private void changeBtnColor(Button button, Color backgoundColor, Color textColor)
        {
            button.BackgroundColor = backgoundColor;
            button.TextColor = textColor;
        }

        void selectSettingsBtn()
        {
            // The handlers get null EventArgs; each one uses only the sender, so replaying them
            // sets both gameSettings and the button colours to the stored game.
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

            // The tee chip is found by matching its ClassId to selectedTee.tee_number as text;
            // FirstOrDefault gives null when no chip matches.
            var chipColor = DepartureGrid.Children.Where(x => x.ClassId.Equals(selectedTee.tee_number.ToString())).FirstOrDefault();
            Handle_SettingsColor((Button)chipColor, null);
        }

        //----------------------------------Calcul---------------------------------
        private void initGlobalVar()
        {
            // initialisation isMale
            var app = Application.Current as App;
            // _isMale is only ever set to false here, when the licence sex is "F"; otherwise it
            // keeps the value it already had.
            if (app.myProfil != null && app.myProfil.myLicence != null
                                                                && app.myProfil.myLicence.license_sex != null
                                                                && app.myProfil.myLicence.license_sex.Equals("F"))
            {
                _isMale = false;
            }

            // initialisation slope, par,...
            if (gameSettings[GameSettingsType.GameType] == GameSettings.GameTypeIn)
            {
                _par = selectedTee.par_retour;
            }
            else if (gameSettings[GameSettingsType.GameType] == GameSettings.GameTypeOut)
            {
                _par = selectedTee.par_aller;
            }
            else if (gameSettings[GameSettingsType.GameType] == GameSettings.GameTypeTotal)
            {
                _par = selectedTee.par_total;
            }
            // Six branches cover each sex with each game type. The tee's slope and SSS fields are
            // strings, parsed with StringHelper.parseDouble.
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

        void initReceivedValues()
        {
            try
            {
                double calculCP = 0;
                // Example: _indexOrLevel 18, slope 125, sss 72, par 72 gives 18 × 125/113 ≈ 19.91,
                // plus 0, rounded to 20. A value of exactly .5 rounds away from zero.
                calculCP = Math.Round((_indexOrLevel * (_slope / 113)) + (_sss - _par), MidpointRounding.AwayFromZero);

                // With a positive result, holes are taken by ascending hcp. With a negative
                // result, they are taken by descending hcp, so the removed strokes start from the
                // other end of the hcp order.
                List<GameScore.HoleScore> holes = (calculCP >= 0) ?
                                            mGameScore.scoreMatrix
                                            .OrderBy(x => x.hcp)
                                            .ToList()
                                            : mGameScore.scoreMatrix
                                            .OrderByDescending(x => x.hcp)
                                            .ToList();
                // valueCP is the absolute number of strokes to hand out; calculCP is already
                // whole, so the repeated rounding changes nothing.
                double valueCP = Math.Round(calculCP, MidpointRounding.AwayFromZero) < 0 ?
                                                    Math.Round(calculCP, MidpointRounding.AwayFromZero) / -1
                                                    : Math.Round(calculCP, MidpointRounding.AwayFromZero);

                // Each pass gives one stroke to the next hole in order until valueCP strokes are
                // placed. With 20 strokes and 18 holes, every hole gets one and the two lowest-hcp
                // holes get a second. An empty scoreMatrix skips the loop.
                for (int hcp = 0, h = 0; h < holes.Count && hcp < valueCP; h++)
                {
                    if (calculCP > 0)
                    {
                        // The update uses holes[h].id as the index into scoreMatrix, so each
                        // hole's id must equal its position. Strokes are added onto the received
                        // values already stored, not assigned.
                        mGameScore.scoreMatrix[holes[h].id].received += 1;
                    }
                    else
                    {
                        mGameScore.scoreMatrix[holes[h].id].received -= 1;
                    }

                    hcp++;

                    // Setting h to -1 makes the loop's h++ start over at 0, so the strokes wrap
                    // round the holes again.
                    if (h == holes.Count - 1)
                    {
                        h = -1;
                    }
                }
            }
            catch (Exception e)
            {

                // Any failure shows an alert on the main thread; holes updated before the
                // exception keep their changes.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Erreur", "Erreur lors du calcule des coups reçus", "OK");
                });
            }
        }

        #region calcul
        /// <summary>
        /// The result grows by one for each stroke under the hole's par plus received strokes.
        /// Example: par 4, received 1, score 4 gives a difference of -1 and a result of 3. A score
        /// of 0 gives 0. Because net starts at 0, a difference of 2 or more, or below -9, also
        /// gives 0. The hole argument is not read.
        /// </summary>
        int getNet(int hole, int par, int score, int received)
        {
            int net = 0;
            int parSum = par + received;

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
        /// Sums hole scores by index through mGameScore.score. A value of -1 counts as zero, and a
        /// parcours outside the three cases returns 0.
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

        /// <summary>
        /// Filters on each hole's id rather than list position: Aller keeps ids below 9, Retour ids
        /// above 8. The same split is used by calcReceived and calcNet.
        /// </summary>
        private int calcPutts(parcours type)
        {
            int score = 0;
            if (type == parcours.Aller)
            {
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

        /// <summary>
        /// Returns the received strokes that initReceivedValues stored, for the chosen part of the
        /// course.
        /// </summary>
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

        /// <summary>
        /// Sums the net value already stored on each hole, so it reflects whatever has been written
        /// into scoreMatrix.net.
        /// </summary>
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
            // Clearing first keeps repeated calls from piling up duplicate items. When either
            // input panel is visible, the toolbar stays empty.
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

        /// <summary>
        /// Save and Reset run async page methods, so they are awaited inside a main-thread callback
        /// because this handler itself is synchronous. toolbarItemAction.Back calls
        /// OnBackButtonPressed directly.
        /// </summary>
        private void HandleToolbarItem(toolbarItemAction action)
        {
            if (action == toolbarItemAction.Back)
            {
                OnBackButtonPressed();
            }
            else if (action == toolbarItemAction.Save)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await saveGameToLocalDb(true);
                });
            }
            else if (action == toolbarItemAction.Reset)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await OnResetGameButtonClicked(null, null);
                });
            }
        }

        protected override void OnDisappearing()
        {
            // The base call comes first, and then the App's master page gesture is switched back
            // on as the page leaves the screen.
            base.OnDisappearing();

            // enable gesture
            (Application.Current as App).enableMasterPageGesture();
        }
    }
}
