/*
 * Sets up and drives the settings side of the FriendlyParty page: it copies tee data and a saved
 * game's hole results into the score matrix, shows the starting index or level, builds per-par
 * score label tables, lays out one departure button per course tee, and records button taps into
 * gameSettings. The gameSettings dictionary is the shared state that ties the handlers, the matrix
 * filling and the label colouring together. InitGameSettings puts the four setting keys in place
 * when the dictionary is empty. InitScoreArray must fill listScoreTable before getScoreArray is
 * used, and fillScoreMatrixWithFriendlyGame needs selectedTee and mFriendlyGame already set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using sollaza.Resx;
using System.Threading.Tasks;
using sollaza.Models;
using FormsControls;
using sollaza.Services;
using sollaza.Util;

using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms.Xaml;
namespace sollaza
{
	public partial class FriendlyParty : ContentPage
	{
	    /// <summary>
	    /// Each HoleScore takes hcp, dst and par from the selected tee, and net, putts, received
	    /// and score from the saved game, with brut always 0. The GameType setting picks which tee
	    /// holes fill which matrix slots. In puts holes 10–18 in slots 0–8. Any other setting puts
	    /// holes 1–9 in slots 0–8, and Total also adds holes 10–18 in slots 9–17. Slots beyond
	    /// those written are left as they were.
	    /// </summary>
	    void fillScoreMatrixWithFriendlyGame()
	    {
	        var tee = this.selectedTee;
	        // The In branch writes only nine slots, starting at slot 0.
	        if(gameSettings[GameSettingsType.GameType] == GameSettings.GameTypeIn)
	        {
	            // Slot 0 holds hole 10 here, so id counts the position in the matrix, not the
	            // course hole number.
	            mGameScore.scoreMatrix[0] = new sollaza.Models.GameScore.HoleScore
	           {
	               id = 0,
	               hcp = tee.t10.hcp,
	               dst = tee.t10.dst,
	               net = mFriendlyGame.t10.net,
	               brut = 0,
	               putts = mFriendlyGame.t10.putt,
	               par = tee.t10.par,
	               received = mFriendlyGame.t10.cps,
	               score = mFriendlyGame.t10.gross
	           };
	            mGameScore.scoreMatrix[1] = new sollaza.Models.GameScore.HoleScore
	            {
	                id = 1,
	                hcp = tee.t11.hcp,
	                dst = tee.t11.dst,
	                net = mFriendlyGame.t11.net,
	                brut = 0,
	                putts = mFriendlyGame.t11.putt,
	                par = tee.t11.par,
	                received = mFriendlyGame.t11.cps,
	                score = mFriendlyGame.t11.gross
	            };
	            mGameScore.scoreMatrix[2] = new sollaza.Models.GameScore.HoleScore
	            {
	                id = 2,
	                hcp = tee.t12.hcp,
	                dst = tee.t12.dst,
	                net = mFriendlyGame.t12.net,
	                brut = 0,
	                putts = mFriendlyGame.t12.putt,
	                par = tee.t12.par,
	                received = mFriendlyGame.t12.cps,
	                score = mFriendlyGame.t12.gross
	            };
	            mGameScore.scoreMatrix[3] = new sollaza.Models.GameScore.HoleScore
	            {
	                id = 3,
	                hcp = tee.t13.hcp,
	                dst = tee.t13.dst,
	                net = mFriendlyGame.t13.net,
	                brut = 0,
	                putts = mFriendlyGame.t13.putt,
	                par = tee.t13.par,
	                received = mFriendlyGame.t13.cps,
	                score = mFriendlyGame.t13.gross
	            };
	            mGameScore.scoreMatrix[4] = new sollaza.Models.GameScore.HoleScore
	            {
	                id = 4,
	                hcp = tee.t14.hcp,
	                dst = tee.t14.dst,
	                net = mFriendlyGame.t14.net,
	                brut = 0,
	                putts = mFriendlyGame.t14.putt,
	                par = tee.t14.par,
	                received = mFriendlyGame.t14.cps,
	                score = mFriendlyGame.t14.gross
	            };
	            mGameScore.scoreMatrix[5] = new sollaza.Models.GameScore.HoleScore
	            {
	                id = 5,
	                hcp = tee.t15.hcp,
	                dst = tee.t15.dst,
	                net = mFriendlyGame.t15.net,
	                brut = 0,
	                putts = mFriendlyGame.t15.putt,
	                par = tee.t15.par,
	                received = mFriendlyGame.t15.cps,
	                score = mFriendlyGame.t15.gross
	            };
	            mGameScore.scoreMatrix[6] = new sollaza.Models.GameScore.HoleScore
	            {
	                id = 6,
	                hcp = tee.t16.hcp,
	                dst = tee.t16.dst,
	                net = mFriendlyGame.t16.net,
	                brut = 0,
	                putts = mFriendlyGame.t16.putt,
	                par = tee.t16.par,
	                received = mFriendlyGame.t16.cps,
	                score = mFriendlyGame.t16.gross
	            };
	            mGameScore.scoreMatrix[7] = new sollaza.Models.GameScore.HoleScore
	            {
	                id = 7,
	                hcp = tee.t17.hcp,
	                dst = tee.t17.dst,
	                net = mFriendlyGame.t17.net,
	                brut = 0,
	                putts = mFriendlyGame.t17.putt,
	                par = tee.t17.par,
	                received = mFriendlyGame.t17.cps,
	                score = mFriendlyGame.t17.gross
	            };
	            mGameScore.scoreMatrix[8] = new sollaza.Models.GameScore.HoleScore
	            {
	                id = 8,
	                hcp = tee.t18.hcp,
	                dst = tee.t18.dst,
	                net = mFriendlyGame.t18.net,
	                brut = 0,
	                putts = mFriendlyGame.t18.putt,
	                par = tee.t18.par,
	                received = mFriendlyGame.t18.cps,
	                score = mFriendlyGame.t18.gross
	            };
	        }
	        else
	        {
	            // Reached for Out, Total and any other value, including nullSetting; the front
	            // nine always lands in slots 0–8.
	            mGameScore.scoreMatrix[0] = new sollaza.Models.GameScore.HoleScore
	            {
	                id = 0,
	                hcp = tee.t1.hcp,
	                dst = tee.t1.dst,
	                net = mFriendlyGame.t1.net,
	                brut = 0,
	                putts = mFriendlyGame.t1.putt,
	                par = tee.t1.par,
	                received = mFriendlyGame.t1.cps,
	                score = mFriendlyGame.t1.gross
	            };
	            mGameScore.scoreMatrix[1] = new sollaza.Models.GameScore.HoleScore
	            {
	                id = 1,
	                hcp = tee.t2.hcp,
	                dst = tee.t2.dst,
	                net = mFriendlyGame.t2.net,
	                brut = 0,
	                putts = mFriendlyGame.t2.putt,
	                par = tee.t2.par,
	                received = mFriendlyGame.t2.cps,
	                score = mFriendlyGame.t2.gross
	            };
	            mGameScore.scoreMatrix[2] = new sollaza.Models.GameScore.HoleScore
	            {
	                id = 2,
	                hcp = tee.t3.hcp,
	                dst = tee.t3.dst,
	                net = mFriendlyGame.t3.net,
	                brut = 0,
	                putts = mFriendlyGame.t3.putt,
	                par = tee.t3.par,
	                received = mFriendlyGame.t3.cps,
	                score = mFriendlyGame.t3.gross
	            };
	            mGameScore.scoreMatrix[3] = new sollaza.Models.GameScore.HoleScore
	            {
	                id = 3,
	                hcp = tee.t4.hcp,
	                dst = tee.t4.dst,
	                net = mFriendlyGame.t4.net,
	                brut = 0,
	                putts = mFriendlyGame.t4.putt,
	                par = tee.t4.par,
	                received = mFriendlyGame.t4.cps,
	                score = mFriendlyGame.t4.gross
	            };
	            mGameScore.scoreMatrix[4] = new sollaza.Models.GameScore.HoleScore
	            {
	                id = 4,
	                hcp = tee.t5.hcp,
	                dst = tee.t5.dst,
	                net = mFriendlyGame.t5.net,
	                brut = 0,
	                putts = mFriendlyGame.t5.putt,
	                par = tee.t5.par,
	                received = mFriendlyGame.t5.cps,
	                score = mFriendlyGame.t5.gross
	            };
	            mGameScore.scoreMatrix[5] = new sollaza.Models.GameScore.HoleScore
	            {
	                id = 5,
	                hcp = tee.t6.hcp,
	                dst = tee.t6.dst,
	                net = mFriendlyGame.t6.net,
	                brut = 0,
	                putts = mFriendlyGame.t6.putt,
	                par = tee.t6.par,
	                received = mFriendlyGame.t6.cps,
	                score = mFriendlyGame.t6.gross
	            };
	            mGameScore.scoreMatrix[6] = new sollaza.Models.GameScore.HoleScore
	            {
	                id = 6,
	                hcp = tee.t7.hcp,
	                dst = tee.t7.dst,
	                net = mFriendlyGame.t7.net,
	                brut = 0,
	                putts = mFriendlyGame.t7.putt,
	                par = tee.t7.par,
	                received = mFriendlyGame.t7.cps,
	                score = mFriendlyGame.t7.gross
	            };
	            mGameScore.scoreMatrix[7] = new sollaza.Models.GameScore.HoleScore
	            {
	                id = 7,
	                hcp = tee.t8.hcp,
	                dst = tee.t8.dst,
	                net = mFriendlyGame.t8.net,
	                brut = 0,
	                putts = mFriendlyGame.t8.putt,
	                par = tee.t8.par,
	                received = mFriendlyGame.t8.cps,
	                score = mFriendlyGame.t8.gross
	            };
	            mGameScore.scoreMatrix[8] = new sollaza.Models.GameScore.HoleScore
	            {
	                id = 8,
	                hcp = tee.t9.hcp,
	                dst = tee.t9.dst,
	                net = mFriendlyGame.t9.net,
	                brut = 0,
	                putts = mFriendlyGame.t9.putt,
	                par = tee.t9.par,
	                received = mFriendlyGame.t9.cps,
	                score = mFriendlyGame.t9.gross
	            };
	            // Total adds the back nine after the front nine, so the matrix runs 1 to 18 in
	            // order.
	            if(gameSettings[GameSettingsType.GameType] == GameSettings.GameTypeTotal)
	            {
	                // Slot 9 takes t10; each later slot n takes tee hole n+1, up to slot 17 taking
	                // t18.
	                mGameScore.scoreMatrix[9] = new sollaza.Models.GameScore.HoleScore
	                {
	                    id = 9,
	                    hcp = tee.t10.hcp,
	                    dst = tee.t10.dst,
	                    net = mFriendlyGame.t10.net,
	                    brut = 0,
	                    putts = mFriendlyGame.t10.putt,
	                    par = tee.t10.par,
	                    received = mFriendlyGame.t10.cps,
	                    score = mFriendlyGame.t10.gross
	                };
	                mGameScore.scoreMatrix[10] = new sollaza.Models.GameScore.HoleScore
	                {
	                    id = 10,
	                    hcp = tee.t11.hcp,
	                    dst = tee.t11.dst,
	                    net = mFriendlyGame.t11.net,
	                    brut = 0,
	                    putts = mFriendlyGame.t11.putt,
	                    par = tee.t11.par,
	                    received = mFriendlyGame.t11.cps,
	                    score = mFriendlyGame.t11.gross
	                };
	                mGameScore.scoreMatrix[11] = new sollaza.Models.GameScore.HoleScore
	                {
	                    id = 11,
	                    hcp = tee.t12.hcp,
	                    dst = tee.t12.dst,
	                    net = mFriendlyGame.t12.net,
	                    brut = 0,
	                    putts = mFriendlyGame.t12.putt,
	                    par = tee.t12.par,
	                    received = mFriendlyGame.t12.cps,
	                    score = mFriendlyGame.t12.gross
	                };
	                mGameScore.scoreMatrix[12] = new sollaza.Models.GameScore.HoleScore
	                {
	                    id = 12,
	                    hcp = tee.t13.hcp,
	                    dst = tee.t13.dst,
	                    net = mFriendlyGame.t13.net,
	                    brut = 0,
	                    putts = mFriendlyGame.t13.putt,
	                    par = tee.t13.par,
	                    received = mFriendlyGame.t13.cps,
	                    score = mFriendlyGame.t13.gross
	                };
	                mGameScore.scoreMatrix[13] = new sollaza.Models.GameScore.HoleScore
	                {
	                    id = 13,
	                    hcp = tee.t14.hcp,
	                    dst = tee.t14.dst,
	                    net = mFriendlyGame.t14.net,
	                    brut = 0,
	                    putts = mFriendlyGame.t14.putt,
	                    par = tee.t14.par,
	                    received = mFriendlyGame.t14.cps,
	                    score = mFriendlyGame.t14.gross
	                };
	                mGameScore.scoreMatrix[14] = new sollaza.Models.GameScore.HoleScore
	                {
	                    id = 14,
	                    hcp = tee.t15.hcp,
	                    dst = tee.t15.dst,
	                    net = mFriendlyGame.t15.net,
	                    brut = 0,
	                    putts = mFriendlyGame.t15.putt,
	                    par = tee.t15.par,
	                    received = mFriendlyGame.t15.cps,
	                    score = mFriendlyGame.t15.gross
	                };
	                mGameScore.scoreMatrix[15] = new sollaza.Models.GameScore.HoleScore
	                {
	                    id = 15,
	                    hcp = tee.t16.hcp,
	                    dst = tee.t16.dst,
	                    net = mFriendlyGame.t16.net,
	                    brut = 0,
	                    putts = mFriendlyGame.t16.putt,
	                    par = tee.t16.par,
	                    received = mFriendlyGame.t16.cps,
	                    score = mFriendlyGame.t16.gross
	                };
	                mGameScore.scoreMatrix[16] = new sollaza.Models.GameScore.HoleScore
	                {
	                    id = 16,
	                    hcp = tee.t17.hcp,
	                    dst = tee.t17.dst,
	                    net = mFriendlyGame.t17.net,
	                    brut = 0,
	                    putts = mFriendlyGame.t17.putt,
	                    par = tee.t17.par,
	                    received = mFriendlyGame.t17.cps,
	                    score = mFriendlyGame.t17.gross
	                };
	                mGameScore.scoreMatrix[17] = new sollaza.Models.GameScore.HoleScore
	                {
	                    id = 17,
	                    hcp = tee.t18.hcp,
	                    dst = tee.t18.dst,
	                    net = mFriendlyGame.t18.net,
	                    brut = 0,
	                    putts = mFriendlyGame.t18.putt,
	                    par = tee.t18.par,
	                    received = mFriendlyGame.t18.cps,
	                    score = mFriendlyGame.t18.gross
	                };
	            }
	        }
	    }

	    /// <summary>
	    /// Fills the two value labels and their captions and sets _indexOrLevel. With no saved
	    /// game, or a saved game computed the other way from the current setting, the profile's
	    /// index and level are shown. Otherwise the game's own starting and resulting values are
	    /// shown.
	    /// </summary>
	    void handleIndexAndLevelValue()
	    {
	        Models.MySpace myspace = (App.Current as App).myProfil.mySpace;

	        //Index valeur binding
	        var index = string.IsNullOrEmpty(myspace.ehcp) ? string.Empty : myspace.ehcp;
	        // Null becomes empty, so the Split calls below always have a string to work on.
	        var level = string.IsNullOrEmpty(myspace.level) ? string.Empty : myspace.level;

	        // Mise en valeur visuelle du calcul actif
	        levelNumber.TextColor = (Color)Application.Current.Resources["SecondaryBlue"];
	        lastIndexNumber.TextColor = (Color)Application.Current.Resources["SecondaryBlue"];
            // Both numbers are first set to SecondaryBlue; then the one not used by the current
            // Calcul setting is greyed out.
            if(gameSettings[GameSettingsType.Calcul] == GameSettings.CalculIndex)
	        {
	            levelNumber.TextColor = Color.LightGray;
	        }
	        else
	        {
	            lastIndexNumber.TextColor = Color.LightGray;
	        }

 			// No saved game yet: the profile values are shown with the official and simulated
 			// captions.
 			if (mFriendlyGame == null)
	        {	
	           
	            indexText.Text = AppResources.officialIndex;
	            levelText.Text = AppResources.simulatedIndex;
	           
	            //Valeur binding
	            lastIndexNumber.Text = index;
	            // Only the part before the first dot is shown, so "12.7" displays as "12"; an
	            // empty level shows empty.
	            levelNumber.Text = level.Split('.').First();

	            // _indexOrLevel is parsed from the full string, not the cut one, so "12.7" keeps
	            // its decimals here.
	            _indexOrLevel = (gameSettings[GameSettingsType.Calcul]==GameSettings.CalculIndex) ? StringHelper.parseDouble(index) : StringHelper.parseDouble(level);
	            // Returns early so the saved-game branches below never read a null mFriendlyGame.
	            return;

	        }
	        
	        
	        // ehcp_type "0" marks a game computed as an index and "2" a game computed as a level.
	        // This condition is true when the stored
	        // game was computed the other way from the current setting, and then the profile
	        // values are shown instead of the game's.
	        if ((gameSettings[GameSettingsType.Calcul] == GameSettings.CalculIndex && !mFriendlyGame.ehcp_type.Equals("0"))||
	            (gameSettings[GameSettingsType.Calcul] == GameSettings.CalculLevel && mFriendlyGame.ehcp_type.Equals(("0")))
	           )
	        {
	            indexText.Text = AppResources.officialIndex;
                levelText.Text = AppResources.simulatedIndex;
	            lastIndexNumber.Text = index;
	            levelNumber.Text = level.Split('.').First();
	            // Picks the same source as the no-game case, with the test written from the level
	            // side.
	            _indexOrLevel = (gameSettings[GameSettingsType.Calcul] == GameSettings.CalculLevel) ? StringHelper.parseDouble(level) : StringHelper.parseDouble(index);
	        }
	        else
	        {
	            // ehcp_old is both shown and used as _indexOrLevel in either mode, so later
	            // calculations start from the stored starting value.
	            lastIndexNumber.Text = mFriendlyGame.ehcp_old;
	            _indexOrLevel = StringHelper.parseDouble(mFriendlyGame.ehcp_old);
	            if(gameSettings[GameSettingsType.Calcul] == GameSettings.CalculIndex)
	            {
	                // In index mode the resulting value is shown in full, decimals included.
	                levelNumber.Text = mFriendlyGame.ehcp;
	                indexText.Text = AppResources.departureIndex;
	                levelText.Text = AppResources.newIndexSimple;
	            }
	            else
	            {
	                // ehcp here holds a level, because ehcp_type is not "0" on this path, so only its
	                // whole part is shown, as with the profile level.
	                levelNumber.Text = mFriendlyGame.ehcp.Split('.').First();
	                indexText.Text = AppResources.departureLevel;
                    levelText.Text = AppResources.levelPlayedSimple;
                }
	            
	            
	        }
	    }

	    /// <summary>
	    /// The toolbar is refreshed after each visibility change, the same way the score input
	    /// panel methods below do it.
	    /// </summary>
	    void ChangeSettingsInputVisibility(bool value)
	    {
	        SettingsInput.IsVisible = value;
	        handleToolbarItemDisplay();
	    }

	    /// <summary>
	    /// Serializes the current scoreMatrix with Newtonsoft.Json into the shared
	    /// friendlyGamesTable and returns that same object, so each call changes the stored table
	    /// in place.
	    /// </summary>
	    FriendlyGamesTable getFriendlyGame()
	    {
		    friendlyGamesTable.holeScoreJsonArray = Newtonsoft.Json.JsonConvert.SerializeObject(mGameScore.scoreMatrix);
		    return friendlyGamesTable;
	    }

	    Dictionary<int, string> getScoreArray()
	    {
	        // actualHole is 1-based, so hole 1 reads par(0). Subtracting 3 maps par 3, 4 and 5 to
	        // the tables at positions 0, 1 and 2 built by InitScoreArray; only those three pars
	        // have a table.
	        var index = mGameScore.par(actualHole - 1) - 3;
	        return listScoreTable[index];
	    }

	    /// <summary>
	    /// Appends one label table per par, for par 3, 4 and 5 in that order, to listScoreTable.
	    /// Keys are stroke counts and values are labels. Each call appends three more tables, while
	    /// getScoreArray reads only positions 0–2.
	    /// </summary>
	    void InitScoreArray()
	    {
	        for (int par = 3; par < 6; par++)
	        {
	            var scoreArray = new Dictionary<int, string>();

	            //par and under par
	            scoreArray.Add(par, "Par");
	            // -1 gives an empty label and 0 means the ball was lifted; these keys exist for
	            // every par.
	            scoreArray.Add(-1, "");
	            scoreArray.Add(0, AppResources.ballLifted);
	            scoreArray.Add(par - 1, "Birdie");
	            // Dictionary.Add throws on a duplicate key, so each under-par key is added only
	            // when it is 1 or more and not yet present. For par 3: 2 is Birdie and 1 is hole
	            // in one. For par 4: 3 is Birdie, 2 is Eagle and 1 is hole in one. For par 5: 4 is
	            // Birdie, 3 is Eagle, 2 is Albatross and 1 is hole in one.
	            if (par - 2 == 1)
	            {
	                scoreArray.Add(par - 2, AppResources.hole_in_one); //HOLE IN ONE
	            }
	            else if (par - 2 >= 2)
	            {
	                scoreArray.Add(par - 2, "Eagle");
	            }

	            // For par 3, par-3 is 0, which is neither 1 nor at least 2, so key 0 keeps its
	            // ball-lifted label.
	            if (par - 3 == 1)
	            {
	                scoreArray.Add(par - 3, AppResources.hole_in_one); //HOLE IN ONE
	            }
	            else if (par - 3 >= 2)
	            {
	                scoreArray.Add(par - 3, "Albatross");
	            }

	            // Only par 5 reaches this, with par-4 equal to 1.
	            if (par - 4 == 1)
	            {
	                scoreArray.Add(par - 4, AppResources.hole_in_one); //HOLE IN ONE
	            }


	            //super par
	            scoreArray.Add(par + 1, "Bogey");
	            // Adds keys par+2 through par+36. For par 4, a score of 7 is "3x Bogey" and the
	            // highest key is 40.
	            for (int idx = 2; idx < 37; idx++)
	            {
                    scoreArray.Add(par + idx, idx + "x Bogey");

                }

                // The table is rebuilt with its entries inserted in ascending key order, from -1
                // up to par+36.
                scoreArray = scoreArray.OrderBy(score => score.Key).ToDictionary(x => x.Key, x => x.Value);

                listScoreTable.Add(scoreArray);
	        }
	    }

	    /// <summary>
	    /// Runs as async void, so callers can't await it. The panel is hidden and the grid redrawn
	    /// only after ApplyTemporaryScores(true, false) has finished.
	    /// </summary>
	    async void updateScoreAndExit()
	    {
	        await ApplyTemporaryScores(true, false);
	        ScoreInput.IsVisible = false;
	        handleToolbarItemDisplay();
	        fillGrid();
	    }
	    
	    /// <summary>
	    /// Follows the same steps as updateScoreAndExit, but passes false as the first argument to
	    /// ApplyTemporaryScores.
	    /// </summary>
	    async void exitInpuScoreScreen()
	    {
	        await ApplyTemporaryScores(false, false);
	        ScoreInput.IsVisible = false;
	        handleToolbarItemDisplay();
	        fillGrid();
	    }

	    void showInpuScore(int hole)
	    {
	        // Set before the fill calls; getScoreArray reads actualHole as a 1-based hole number.
	        actualHole = hole;
	        fillInputLayoutHoleData();
	        displayScoreAndPutts();
	        ScoreInput.IsVisible = true;
	        handleToolbarItemDisplay();
	    }

	    /// <summary>
	    /// Resets the settings panel from mCourse. It fills the labels, date limits and the 9-hole
	    /// game type layout, rebuilds the departure buttons, clears the cached values, makes sure
	    /// the four setting keys exist, and rewires the favourite icon. It runs again on reset, so
	    /// each step must tolerate a second run.
	    /// </summary>
	    void InitGameSettings()
	    {
	        golfNameLabel.Text = mCourse.club_name;
	        courseNameLabel.Text = "Parcours : " + mCourse.course_name;

	        // Dates can be picked from exactly one year ago up to today.
	        datePicker.MaximumDate = System.DateTime.Today;
	        datePicker.MinimumDate = System.DateTime.Today.AddYears(-1);
	        // A stored date restores both date and time. A new game with no date gets the current
	        // time. An edited game with no date keeps whatever the time picker already holds.
	        if (friendlyPartyDate != System.DateTime.MinValue)
	        {
	            datePicker.Date = friendlyPartyDate;
	            timePicker.Time = friendlyPartyDate.TimeOfDay;
	            putStringDateInButtonSettings(datePicker.Date, timePicker.Time);
	        }
			else if (friendlyPartyDate == System.DateTime.MinValue && !_isEditingGame)
			{
				timePicker.Time = System.DateTime.Now.TimeOfDay;
			}

	        // For a 9-hole course the third game type column is removed, and the Total button is
	        // placed at column 1. The Count check keeps a second run from removing another column.
	        // Any exception thrown here is caught and ignored.
	        if (mCourse.course_holes == 9)
	        {
	            try
	            {
	                if (GameTypeGrid.ColumnDefinitions.Count > 2)
	                {
	                    GameTypeGrid.ColumnDefinitions.RemoveAt(2);
	                    // Child 1 is removed before btnSettingsGameTypeTotal is added back at
	                    // column 1, row 0.
	                    GameTypeGrid.Children.RemoveAt(1);
	                    GameTypeGrid.Children.Add(btnSettingsGameTypeTotal, 1, 0);
	                    btnSettingsGameTypeOut.Text = AppResources.friendlyGameGameTypeOut2;
	                }
	            }
	            catch { }

	        }
            else
            {
                btnSettingsGameTypeOut.Text = AppResources.friendlyGameGameTypeOut;
            }

	        // Buttons fill three columns per row. For example, five tees go to row 0, columns 0–2,
	        // then row 1, columns 0–1.
	        int Row = 0, nextCollumn = 0;
	        // Cleared first, so a rerun doesn't stack a second set of buttons;
	        // Handle_SettingsColor also relies on every child being a Button.
	        DepartureGrid.Children.Clear();
	        String departureBtnText;
	        foreach (Tees obj in mCourse.tees)
	        {
	            // The fallback to tee_name runs only if reading tee_shortname throws; a null
	            // shortname is kept as the text.
	            try
	            {
	                departureBtnText = obj.tee_shortname;
	            }
	            catch
	            {
	                departureBtnText = obj.tee_name;
	            }

	            // ClassId carries the tee number as text, which Handle_SettingsColor maps to a
	            // departure setting.
	            var buttonDeparture = new Button()
	            {
	                Text = departureBtnText,
	                ClassId = obj.tee_number.ToString(),
	                FontSize = 15,
	                BorderRadius = 3,
	                FontAttributes = FontAttributes.Bold,
	                BackgroundColor = (Color)Application.Current.Resources["BackgroundGrey"],
	                TextColor = (Color)Application.Current.Resources["PrincipalBlue"]
	            };
				// A locally set FontSize takes precedence over the style, so the size stays 15
				// unless the platform resource below is read successfully.
				buttonDeparture.Style = btnSettingsDate.Style;
				try
				{
					// If the resource is missing or is not an OnPlatform<double>, the catch keeps
					// the earlier font size.
					OnPlatform<double> fontSize = (OnPlatform<double>)Application.Current.Resources["FriendlyGameButtonFontSize"];
					buttonDeparture.FontSize = (Device.RuntimePlatform == Device.iOS) ? fontSize.iOS : fontSize.Android;
				}
				catch { }
				buttonDeparture.VerticalOptions = LayoutOptions.Center;
				buttonDeparture.Padding = 0;

				buttonDeparture.HorizontalOptions = LayoutOptions.FillAndExpand;
	            buttonDeparture.Clicked += Handle_SettingsColor;
	            DepartureGrid.Children.Add(buttonDeparture, nextCollumn, Row);
	            if (nextCollumn < 2)
	            {
	                nextCollumn++;
	            }
	            else
	            {
	                nextCollumn = 0;
	                Row++;
	            }
	        }

	        // The cached course and player values go back to their defaults on every run, before
	        // any departure is chosen.
	        _isMale = true;
	        _par = 0;
	        _sss = 0;
	        _slope = 0;
	        _indexOrLevel = 0;


	        // The keys are added only when the dictionary is empty, so choices made earlier
	        // survive a rerun. The handlers below write these keys with the indexer.
	        if (gameSettings.Count == 0)
	        {
	            gameSettings.Add(GameSettingsType.Formula, GameSettings.nullSetting);
	            gameSettings.Add(GameSettingsType.Departure, GameSettings.nullSetting);
	            gameSettings.Add(GameSettingsType.GameType, GameSettings.nullSetting);
	            gameSettings.Add(GameSettingsType.Calcul, GameSettings.nullSetting);
	        }

	        initHandleTapOnLabel();

			sollaza.Util.FavoritesHelper.initFavoriteImage(ImageLike, mCourse.club_id, mCourse.course_id);

	        // InitGameSettings runs again on reset: one tap must toggle the favourite once.
	        ImageLike.GestureRecognizers.Clear();
	        ImageLike.GestureRecognizers.Add(sollaza.Util.FavoritesHelper.favoriteImageTouchAction(ImageLike, mCourse.club_id, mCourse.course_id));
			(App.Current as App).blockMasterPageGesture();
	    }

		/// <summary>
		/// Maps a departure setting code to a tee number. Codes 6–14 give tees 1–9, so 8 gives 3;
		/// 31 gives 31, and any other code gives 0.
		/// </summary>
		int getTeeNumberFromGameSetting(int val)
		{
			switch (val)
			{
				case 6: return 1;
				case 7: return 2;
				case 8: return 3;
				case 9: return 4;
				case 10: return 5;
				case 11: return 6;
				case 12: return 7;
				case 13: return 8;
				case 14: return 9;
				case 31: return 31;
				default: return 0;
			}
		}

		/// <summary>
		/// Turns a stored integer code into its GameSettings value. Codes 6–14 and 31 are the
		/// departure colours, 1–2 the formulas, 3–5 the game types and 15–16 the calculation modes.
		/// Any other code gives nullSetting.
		/// </summary>
		GameSettings getEnumFromInt(int val)
		{
			switch (val)
			{
				case 6: return GameSettings.Color1;
				case 7: return GameSettings.Color2;
				case 8: return GameSettings.Color3;
				case 9: return GameSettings.Color4;
				case 10: return GameSettings.Color5;
				case 11: return GameSettings.Color6;
				case 12: return GameSettings.Color7;
				case 13: return GameSettings.Color8;
				case 14: return GameSettings.Color9;
				case 31: return GameSettings.Color31;
				case 2: return GameSettings.FormulaStableford;
				case 1: return GameSettings.FormulaStrokePlay;
				case 4: return GameSettings.GameTypeIn;
				case 3: return GameSettings.GameTypeOut;
				case 5: return GameSettings.GameTypeTotal;
				case 15: return GameSettings.CalculIndex;
				case 16: return GameSettings.CalculLevel;
				default: return GameSettings.nullSetting;
			}
		}
	    /// <summary>
	    /// Resets every departure button to the unselected colours, stores the setting for the
	    /// tapped button's tee number, then highlights that button. A tee number outside 1–9 and 31
	    /// leaves the Departure setting unchanged, but the button is still highlighted.
	    /// </summary>
	    void Handle_SettingsColor(object sender, EventArgs e)
	    {
	        //color btns

	        Button objButton;
	        // ToList takes a snapshot of the children before they are changed; the cast holds
	        // because InitGameSettings adds only Buttons to this grid.
	        foreach (var btn in DepartureGrid.Children.ToList())
	        {
	            var myBtn = (Button)btn;

	            changeBtnColor(myBtn, (Color)Application.Current.Resources["BackgroundGrey"], (Color)Application.Current.Resources["PrincipalBlue"]);

	        }

	        objButton = (Button)sender;
	        if (objButton.ClassId.Equals("1"))
	        {
	            gameSettings[GameSettingsType.Departure] = GameSettings.Color1;
	        }
	        else if (objButton.ClassId.Equals("2"))
	        {
	            gameSettings[GameSettingsType.Departure] = GameSettings.Color2;
	        }
	        else if (objButton.ClassId.Equals("3"))
	        {
	            gameSettings[GameSettingsType.Departure] = GameSettings.Color3;
	        }
	        else if (objButton.ClassId.Equals("4"))
	        {
	            gameSettings[GameSettingsType.Departure] = GameSettings.Color4;
	        }
	        else if (objButton.ClassId.Equals("5"))
	        {
	            gameSettings[GameSettingsType.Departure] = GameSettings.Color5;
	        }
	        else if (objButton.ClassId.Equals("6"))
	        {
	            gameSettings[GameSettingsType.Departure] = GameSettings.Color6;
	        }
	        else if (objButton.ClassId.Equals("7"))
	        {
	            gameSettings[GameSettingsType.Departure] = GameSettings.Color7;
	        }
	        else if (objButton.ClassId.Equals("8"))
	        {
	            gameSettings[GameSettingsType.Departure] = GameSettings.Color8;
	        }
	        else if (objButton.ClassId.Equals("9"))
	        {
	            gameSettings[GameSettingsType.Departure] = GameSettings.Color9;
	        }
	        else if (objButton.ClassId.Equals("31"))
	        {
	            gameSettings[GameSettingsType.Departure] = GameSettings.Color31;
	        }

	        // Highlighting comes after the reset loop; in the other order the loop would undo it.
	        changeBtnColor(objButton, (Color)Application.Current.Resources["SecondaryBlue"], Color.White);
	    }
	    /// <summary>
	    /// Follows the same reset-then-highlight pattern as Handle_SettingsColor, but finds the
	    /// tapped button by comparing it with the two named formula buttons.
	    /// </summary>
	    void Handle_SettingsFormula(object sender, EventArgs e)
	    {
	        Button objButton;
	        foreach (var btn in FormulaLayout.Children.ToList())
	        {
	            var myBtn = (Button)btn;

	            changeBtnColor(myBtn, (Color)Application.Current.Resources["BackgroundGrey"], (Color)Application.Current.Resources["PrincipalBlue"]);

	        }

	        objButton = (Button)sender;
	        if (objButton.Equals(btnSettingsFormulaStrokePlay))
	        {
	            gameSettings[GameSettingsType.Formula] = GameSettings.FormulaStrokePlay;
	        }
	        else if (objButton.Equals(btnSettingsFormulaStableford))
	        {
	            gameSettings[GameSettingsType.Formula] = GameSettings.FormulaStableford;
	        }

	        changeBtnColor(objButton, (Color)Application.Current.Resources["SecondaryBlue"], Color.White);
	    }
	    /// <summary>
	    /// Sets the Calcul setting that handleIndexAndLevelValue and the label colouring read,
	    /// matching the tapped button against the index and level buttons.
	    /// </summary>
	    void Handle_SettingsCalcul(object sender, EventArgs e)
	    {
	        Button obj;
	        foreach (var btn in CalculLayout.Children.ToList())
	        {
	            var myBtn = (Button)btn;

	            changeBtnColor(myBtn, (Color)Application.Current.Resources["BackgroundGrey"], (Color)Application.Current.Resources["PrincipalBlue"]);

	        }

	        obj = (Button)sender;
	        if (obj.Equals(btnSettingsCalculIndex))
	        {
	            gameSettings[GameSettingsType.Calcul] = GameSettings.CalculIndex;
	        }
	        else if (obj.Equals(btnSettingsCalcuLevel))
	        {
	            gameSettings[GameSettingsType.Calcul] = GameSettings.CalculLevel;
	        }

	        changeBtnColor(obj, (Color)Application.Current.Resources["SecondaryBlue"], Color.White);
	    }


	}
}	
