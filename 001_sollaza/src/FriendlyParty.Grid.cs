/*
 * Fills a scorecard grid on the page from mGameScore and keeps it in step with the hole being
 * edited. initGridContent writes the fixed columns (par, handicap, distance, received) for 9 or 18
 * holes, adds out/in/total sums when there are 18, then calls initGridList to build per-hole lists
 * of score, putt and net labels. fillGrid indexes those lists from 0 to nbHoles - 1, so
 * initGridContent must run before it. fillGrid writes each hole's score, putts and net or brut
 * value, colours the score cells and fills the totals. displayScoreAndPutts shows the current
 * hole's score and putts, preferring unsaved values held in the temporary dictionaries.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

using sollaza.Models;
using sollaza.Helpers;

namespace sollaza
{
    public partial class FriendlyParty : ContentPage
    {
        /// <summary>
        /// Accessor indices are zero-based, so label holeParN gets par(N - 1). Holes 1 to 9 are
        /// always written. Holes 10 to 18 and the out/in columns are written only when nbHoles is
        /// exactly 18, and any other value takes the 9-hole path.
        /// </summary>
        private void initGridContent()
        {
            holePar1.Text = Convert.ToString(mGameScore.par(0));
            holePar2.Text = Convert.ToString(mGameScore.par(1));
            holePar3.Text = Convert.ToString(mGameScore.par(2));
            holePar4.Text = Convert.ToString(mGameScore.par(3));
            holePar5.Text = Convert.ToString(mGameScore.par(4));
            holePar6.Text = Convert.ToString(mGameScore.par(5));
            holePar7.Text = Convert.ToString(mGameScore.par(6));
            holePar8.Text = Convert.ToString(mGameScore.par(7));
            holePar9.Text = Convert.ToString(mGameScore.par(8));

            holeHcp1.Text = Convert.ToString(mGameScore.hcp(0));
            holeHcp2.Text = Convert.ToString(mGameScore.hcp(1));
            holeHcp3.Text = Convert.ToString(mGameScore.hcp(2));
            holeHcp4.Text = Convert.ToString(mGameScore.hcp(3));
            holeHcp5.Text = Convert.ToString(mGameScore.hcp(4));
            holeHcp6.Text = Convert.ToString(mGameScore.hcp(5));
            holeHcp7.Text = Convert.ToString(mGameScore.hcp(6));
            holeHcp8.Text = Convert.ToString(mGameScore.hcp(7));
            holeHcp9.Text = Convert.ToString(mGameScore.hcp(8));

            holeDst1.Text = Convert.ToString(mGameScore.dst(0));
            holeDst2.Text = Convert.ToString(mGameScore.dst(1));
            holeDst3.Text = Convert.ToString(mGameScore.dst(2));
            holeDst4.Text = Convert.ToString(mGameScore.dst(3));
            holeDst5.Text = Convert.ToString(mGameScore.dst(4));
            holeDst6.Text = Convert.ToString(mGameScore.dst(5));
            holeDst7.Text = Convert.ToString(mGameScore.dst(6));
            holeDst8.Text = Convert.ToString(mGameScore.dst(7));
            holeDst9.Text = Convert.ToString(mGameScore.dst(8));

            kick1.Text = Convert.ToString(mGameScore.received(0));
            kick2.Text = Convert.ToString(mGameScore.received(1));
            kick3.Text = Convert.ToString(mGameScore.received(2));
            kick4.Text = Convert.ToString(mGameScore.received(3));
            kick5.Text = Convert.ToString(mGameScore.received(4));
            kick6.Text = Convert.ToString(mGameScore.received(5));
            kick7.Text = Convert.ToString(mGameScore.received(6));
            kick8.Text = Convert.ToString(mGameScore.received(7));
            kick9.Text = Convert.ToString(mGameScore.received(8));

            if (nbHoles == 18)
            {
                holePar10.Text = Convert.ToString(mGameScore.par(9));
                holePar11.Text = Convert.ToString(mGameScore.par(10));
                holePar12.Text = Convert.ToString(mGameScore.par(11));
                holePar13.Text = Convert.ToString(mGameScore.par(12));
                holePar14.Text = Convert.ToString(mGameScore.par(13));
                holePar15.Text = Convert.ToString(mGameScore.par(14));
                holePar16.Text = Convert.ToString(mGameScore.par(15));
                holePar17.Text = Convert.ToString(mGameScore.par(16));
                holePar18.Text = Convert.ToString(mGameScore.par(17));

                holeDst10.Text = Convert.ToString(mGameScore.dst(9));
                holeDst11.Text = Convert.ToString(mGameScore.dst(10));
                holeDst12.Text = Convert.ToString(mGameScore.dst(11));
                holeDst13.Text = Convert.ToString(mGameScore.dst(12));
                holeDst14.Text = Convert.ToString(mGameScore.dst(13));
                holeDst15.Text = Convert.ToString(mGameScore.dst(14));
                holeDst16.Text = Convert.ToString(mGameScore.dst(15));
                holeDst17.Text = Convert.ToString(mGameScore.dst(16));
                holeDst18.Text = Convert.ToString(mGameScore.dst(17));

                holeHcp10.Text = Convert.ToString(mGameScore.hcp(9));
                holeHcp11.Text = Convert.ToString(mGameScore.hcp(10));
                holeHcp12.Text = Convert.ToString(mGameScore.hcp(11));
                holeHcp13.Text = Convert.ToString(mGameScore.hcp(12));
                holeHcp14.Text = Convert.ToString(mGameScore.hcp(13));
                holeHcp15.Text = Convert.ToString(mGameScore.hcp(14));
                holeHcp16.Text = Convert.ToString(mGameScore.hcp(15));
                holeHcp17.Text = Convert.ToString(mGameScore.hcp(16));
                holeHcp18.Text = Convert.ToString(mGameScore.hcp(17));

                kick10.Text = Convert.ToString(mGameScore.received(9));
                kick11.Text = Convert.ToString(mGameScore.received(10));
                kick12.Text = Convert.ToString(mGameScore.received(11));
                kick13.Text = Convert.ToString(mGameScore.received(12));
                kick14.Text = Convert.ToString(mGameScore.received(13));
                kick15.Text = Convert.ToString(mGameScore.received(14));
                kick16.Text = Convert.ToString(mGameScore.received(15));
                kick17.Text = Convert.ToString(mGameScore.received(16));
                kick18.Text = Convert.ToString(mGameScore.received(17));

                // Received sums for out, in and total come from calcReceived by course section.
                // The par and distance sums below are computed inline over scoreMatrix instead.
                kickOut.Text = calcReceived(parcours.Aller).ToString();
                kickIn.Text = calcReceived(parcours.Retour).ToString();
                kickTotal.Text = calcReceived(parcours.Total).ToString();

                // Out sums matrix entries with id 0 to 8 and In sums those with id 9 and up. The
                // ids are therefore read as the same zero-based hole index used by par(i). For
                // example, a front nine of pars 4,4,3,5,4,4,3,5,4 gives 36.
                holeParOut.Text = mGameScore.scoreMatrix.ToList().Where(x => x.id <= 8).Sum(x => x.par).ToString();
                // Handicap ranks are not summed, so the summary cells get a single space and stay
                // blank.
                holeHcpOut.Text = " ";
                holeDstOut.Text = mGameScore.scoreMatrix.ToList().Where(x => x.id <= 8).Sum(x => x.dst).ToString();

                holeParIn.Text = mGameScore.scoreMatrix.ToList().Where(x => x.id >= 9).Sum(x => x.par).ToString();
                holeHcpIn.Text = " ";
                holeDstIn.Text = mGameScore.scoreMatrix.ToList().Where(x => x.id >= 9).Sum(x => x.dst).ToString();

                holeParTotal.Text = mGameScore.scoreMatrix.ToList().Sum(x => x.par).ToString();
                holeHcpTotal.Text = " ";
                holeDstTotal.Text = mGameScore.scoreMatrix.ToList().Sum(x => x.dst).ToString();
            }
            else
            {
                // On a 9-hole round only the total column is filled, using entries with id below
                // 9. Received is summed inline here rather than through calcReceived.
                kickTotal.Text = mGameScore.scoreMatrix.ToList().Where(x => x.id < 9).Sum(x => x.received).ToString();
                holeParTotal.Text = mGameScore.scoreMatrix.ToList().Where(x => x.id < 9).Sum(x => x.par).ToString();
                holeHcpTotal.Text = " ";
                holeDstTotal.Text = mGameScore.scoreMatrix.ToList().Where(x => x.id < 9).Sum(x => x.dst).ToString();

                // On a 9-hole round the columns for holes 10 to 18 are not filled. They are
                // removed so they do not show up as empty space in the scroller.
                RemoveBackNineColumns();
            }

            // Runs after the back-nine removal, so it sizes only the columns that remain: 53 units
            // on Android and 63 on other platforms.
            foreach (var item in gridHoleColumns.ColumnDefinitions)
            {
                item.Width = Device.RuntimePlatform == Device.Android ? 53 : 63;
            }

            // The net column header reads netStb only for the Stableford formula and brut for
            // every other formula.
            netLabel.Text = gameSettings[GameSettingsType.Formula] == GameSettings.FormulaStableford ? Resx.AppResources.netStb : Resx.AppResources.brut;

            // Called last so the label lists are rebuilt for the current nbHoles before fillGrid
            // indexes them.
            initGridList();
        }

        /// <summary>
        /// Hides the useless grid columns (right ones).
        /// </summary>
        async void hideUselessScrollColumns()
        {
            // The last column's width is set to 0 once when the header content is narrower than
            // the scroller; the layout only follows after this method returns.
            while (true)
            {
                // In Xamarin.Forms, both widths are -1 before layout, so the check passes and
                // nothing is hidden when this runs too early.
                if (headerScroller.Content.Width >= headerScroller.Width)
                    break;
                else
                {
                    gridHoleColumns.ColumnDefinitions[gridHoleColumns.ColumnDefinitions.Count - 1].Width = 0;
                    break;
                }
            }
        }

        private void initGridList()
        {
            // Each call starts from fresh lists, so labels from an earlier call are never appended
            // twice.
            scoreLabels = new List<Label>();
            puttsLabels = new List<Label>();
            netLabels = new List<Label>();

            scoreLabels = new List<Label>();
            // Position i in each list is the label for hole i + 1, matching the zero-based index
            // fillGrid passes to mGameScore.
            scoreLabels.Add(score1);
            scoreLabels.Add(score2);
            scoreLabels.Add(score3);
            scoreLabels.Add(score4);
            scoreLabels.Add(score5);
            scoreLabels.Add(score6);
            scoreLabels.Add(score7);
            scoreLabels.Add(score8);
            scoreLabels.Add(score9);

            puttsLabels = new List<Label>();
            puttsLabels.Add(putts1);
            puttsLabels.Add(putts2);
            puttsLabels.Add(putts3);
            puttsLabels.Add(putts4);
            puttsLabels.Add(putts5);
            puttsLabels.Add(putts6);
            puttsLabels.Add(putts7);
            puttsLabels.Add(putts8);
            puttsLabels.Add(putts9);

            netLabels = new List<Label>();
            netLabels.Add(net1);
            netLabels.Add(net2);
            netLabels.Add(net3);
            netLabels.Add(net4);
            netLabels.Add(net5);
            netLabels.Add(net6);
            netLabels.Add(net7);
            netLabels.Add(net8);
            netLabels.Add(net9);

            // The lists hold 18 labels when nbHoles is 18 and 9 otherwise. fillGrid stays in range
            // only for those two hole counts.
            if (nbHoles == 18)
            {
                scoreLabels.Add(score10);
                scoreLabels.Add(score11);
                scoreLabels.Add(score12);
                scoreLabels.Add(score13);
                scoreLabels.Add(score14);
                scoreLabels.Add(score15);
                scoreLabels.Add(score16);
                scoreLabels.Add(score17);
                scoreLabels.Add(score18);

                puttsLabels.Add(putts10);
                puttsLabels.Add(putts11);
                puttsLabels.Add(putts12);
                puttsLabels.Add(putts13);
                puttsLabels.Add(putts14);
                puttsLabels.Add(putts15);
                puttsLabels.Add(putts16);
                puttsLabels.Add(putts17);
                puttsLabels.Add(putts18);

                netLabels.Add(net10);
                netLabels.Add(net11);
                netLabels.Add(net12);
                netLabels.Add(net13);
                netLabels.Add(net14);
                netLabels.Add(net15);
                netLabels.Add(net16);
                netLabels.Add(net17);
                netLabels.Add(net18);
            }
        }

        /// <summary>
        /// Writes the per-hole values first, then colours the score cells, then fills the summary
        /// cells for the layout chosen by nbHoles.
        /// </summary>
        private void fillGrid()
        {
            for (int i = 0; i < nbHoles; i++)
            {
                // A score of -1 marks a hole with no entry and is shown as 0 in the grid.
                scoreLabels[i].Text = Convert.ToString(mGameScore.score(i) == -1 ? 0 : mGameScore.score(i));
                puttsLabels[i].Text = Convert.ToString(mGameScore.putts(i));
                // Under stroke play the column shows brut with an explicit sign for positive
                // values: 3 gives "+3", 0 gives "0" and -2 gives "-2". Every other formula shows
                // net(i) as it is.
                if (gameSettings[GameSettingsType.Formula] == GameSettings.FormulaStrokePlay)
                    netLabels[i].Text = mGameScore.brut(i) > 0 ?
                        ("+" + Convert.ToString(mGameScore.brut(i))) :
                        Convert.ToString(mGameScore.brut(i));
                else
                    netLabels[i].Text = Convert.ToString(mGameScore.net(i));
            }

            // Each call passes the hole index, that hole's par and its cell container and label,
            // so colouring is done per cell. Holes 1 to 9 are coloured in both layouts.
            colorateCellScore(0, mGameScore.par(0), score1Container, score1);
            colorateCellScore(1, mGameScore.par(1), score2Container, score2);
            colorateCellScore(2, mGameScore.par(2), score3Container, score3);
            colorateCellScore(3, mGameScore.par(3), score4Container, score4);
            colorateCellScore(4, mGameScore.par(4), score5Container, score5);
            colorateCellScore(5, mGameScore.par(5), score6Container, score6);
            colorateCellScore(6, mGameScore.par(6), score7Container, score7);
            colorateCellScore(7, mGameScore.par(7), score8Container, score8);
            colorateCellScore(8, mGameScore.par(8), score9Container, score9);

            if (nbHoles == 18)
            {
                colorateCellScore(9, mGameScore.par(9), score10Container, score10);
                colorateCellScore(10, mGameScore.par(10), score11Container, score11);
                colorateCellScore(11, mGameScore.par(11), score12Container, score12);
                colorateCellScore(12, mGameScore.par(12), score13Container, score13);
                colorateCellScore(13, mGameScore.par(13), score14Container, score14);
                colorateCellScore(14, mGameScore.par(14), score15Container, score15);
                colorateCellScore(15, mGameScore.par(15), score16Container, score16);
                colorateCellScore(16, mGameScore.par(16), score17Container, score17);
                colorateCellScore(17, mGameScore.par(17), score18Container, score18);

                // In uses the Retour section, Out uses Aller and Total uses Total, the same
                // mapping initGridContent uses for received.
                scoreIn.Text = calcScore(parcours.Retour).ToString();
                scoreOut.Text = calcScore(parcours.Aller).ToString();
                scoreTotal.Text = calcScore(parcours.Total).ToString();

                puttsIn.Text = calcPutts(parcours.Retour).ToString();
                puttsOut.Text = calcPutts(parcours.Aller).ToString();
                puttsTotal.Text = calcPutts(parcours.Total).ToString();

                // Under stroke play the in and out net cells are left empty.
                netIn.Text = gameSettings[GameSettingsType.Formula] == GameSettings.FormulaStrokePlay ? string.Empty : calcNet(parcours.Retour).ToString();
                netOut.Text = gameSettings[GameSettingsType.Formula] == GameSettings.FormulaStrokePlay ? string.Empty : calcNet(parcours.Aller).ToString();
                if (gameSettings[GameSettingsType.Formula] == GameSettings.FormulaStrokePlay)
                {
                    // Under stroke play the total is not a sum. It is the brut value of the last
                    // scored hole, from getLastBrutValue.
                    var brut = getLastBrutValue();
                    netTotal.Text = brut > 0 ?
                        ("+" + brut) :
                        Convert.ToString(brut);
                }
                else
                    netTotal.Text = calcNet(parcours.Total).ToString();
            }
            else
            {
                // A 9-hole round has only the front section, so the totals are computed over
                // Aller.
                scoreTotal.Text = calcScore(parcours.Aller).ToString();
                puttsTotal.Text = calcPutts(parcours.Aller).ToString();
                if (gameSettings[GameSettingsType.Formula] == GameSettings.FormulaStrokePlay)
                {
                    var brut = getLastBrutValue();
                    netTotal.Text = brut > 0 ?
                        ("+" + brut) :
                        Convert.ToString(brut);
                }
                else
                    netTotal.Text = calcNet(parcours.Aller).ToString();
            }
        }

        /// <summary>
        /// Keeps the matrix entries that have a score (score above -1) and takes the last one in
        /// matrix order. Its id is then passed to brut. For example, if the entries with ids 0 to 4
        /// are scored, brut(4) is returned. With nothing scored the result is 0, which fillGrid
        /// shows as "0".
        /// </summary>
        private int getLastBrutValue()
        {
            var scoresIndex = mGameScore.scoreMatrix.Where(x => x.score > -1).ToList();
            if (scoresIndex != null && scoresIndex.Count > 0)
            {
                var lastScoreID = scoresIndex[scoresIndex.Count - 1].id;
                return mGameScore.brut(lastScoreID);
            }
            return 0;
        }

        /// <summary>
        /// actualHole is one-based, so every lookup uses actualHole - 1. For score and putts
        /// separately, a temporary dictionary entry for that hole wins over the stored value. A
        /// null dictionary, or one without that key, falls back to mGameScore.
        /// </summary>
        private void displayScoreAndPutts()
        {
            actualScoreIndex = (temporaryGameScore != null && temporaryGameScore.ContainsKey(actualHole - 1)) ?
                               temporaryGameScore[actualHole - 1] : mGameScore.score(actualHole - 1);
            actualPuttValue = (temporaryGamePutts != null && temporaryGamePutts.ContainsKey(actualHole - 1)) ?
                              temporaryGamePutts[actualHole - 1] : mGameScore.putts(actualHole - 1);

            // An unset score (-1) is shown as "-" in the numeric label.
            scoreLabelNum.Text = actualScoreIndex == -1 ? "-" : "" + actualScoreIndex;
            // The score value itself is the position read from getScoreArray, so the text label
            // follows actualScoreIndex.
            scoreLabel.Text = getScoreArray()[actualScoreIndex];
            // Unlike the score, an unset putt count (-1) is shown as "0" rather than "-".
            puttLabel.Text = actualPuttValue == -1 ? "0" : "" + actualPuttValue;
        }
    }
}
