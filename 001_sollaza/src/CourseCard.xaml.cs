/*
 * Shows the scorecard page for one Course. The constructor wires the tee-switching taps and the
 * favourite icon, and when the course is not 18 holes it trims the hole grid to nine columns plus
 * a totals column. Each time the page appears, OnAppearing picks a starting tee from the player's
 * profile, builds a colour list parallel to mCourse.tees, and calls fillScoreMatrix.
 * fillScoreMatrix fills every label for the tee at mTeeIndex, including the strokes received per
 * hole, which GetCoupRecu derives from the player's index. The arrow taps move mTeeIndex with
 * wrap-around and refill the grid, and the actions sheet opens a new card for the course while
 * keeping the master-page gesture blocked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using sollaza.Models;
using sollaza.Util;
using sollaza.Resx;
using Xamarin.Forms;

namespace sollaza {
	public partial class CourseCard : ContentPage {
		private GolfCourse course;

		/// <summary>
		/// Colours for one tee's header, kept as hex strings that fillScoreMatrix passes to
		/// Color.FromHex; entries are built from mCourse.tees in the same order, so an index into
		/// mTeeList also indexes mCourse.tees.
		/// </summary>
		private class TeeHeader {
			public String fontColor { get; set; }
			public String backgroundColor { get; set; }

			public TeeHeader() {
			}
		}

		Course mCourse;
		/// <summary>
		/// Position in mCourse.tees (and mTeeList) of the tee currently shown; every tee-specific
		/// label in fillScoreMatrix reads from this tee.
		/// </summary>
		int mTeeIndex;
		/// <summary>
		/// Set just before pushing a FriendlyParty so that OnDisappearing leaves the master-page
		/// gesture blocked; OnAppearing clears it again when the user returns.
		/// </summary>
		bool pushingToNewFriendlyParty;
		bool isSwiping;
		const int _minPage = 1;
		const int _maxPage = 3;

		/// <summary>
		/// These are tee_number values, not list positions; SelectTeeIndexBySex looks up the tee
		/// carrying this number and converts it to an index.
		/// </summary>
		private int maleDefaultIndex = 3;
		private int femaleDefaultIndex = 5;

		/// <summary>
		/// Rebuilt on every OnAppearing; the arrow handlers use its Count for wrap-around, so they
		/// rely on the page having appeared at least once.
		/// </summary>
		List<TeeHeader> mTeeList;

		public CourseCard(Course c) {
			InitializeComponent();
			mCourse = c;

			// Left arrow steps to the previous tee and right arrow to the next; clearing the
			// recognizers first keeps exactly one tap handler on each image.
			TapGestureRecognizer leftTap = new TapGestureRecognizer();
			leftTap.Tapped += (object s, EventArgs e) => {
				decrementTeeHeader();
			};
			sortLeft.GestureRecognizers.Clear();
			sortLeft.GestureRecognizers.Add(leftTap);

			TapGestureRecognizer rightTap = new TapGestureRecognizer();
			rightTap.Tapped += (object s, EventArgs e) => {
				incrementTeeHeader();
			};
			sortRight.GestureRecognizers.Clear();
			sortRight.GestureRecognizers.Add(rightTap);

			// Favourite state and its toggle are keyed by club and course ids, so the icon
			// reflects that pair and not the tee shown.
			FavoritesHelper.initFavoriteImage(ImageLike, mCourse.club_id, mCourse.course_id);
            ImageLike.GestureRecognizers.Add(FavoritesHelper.favoriteImageTouchAction(ImageLike, mCourse.club_id, mCourse.course_id));

			if (mCourse != null) {
				hideUselessScrollColumns();
			}
		}

		/*
		 * Hide useless scroll columns
		*/
		private async void hideUselessScrollColumns() {
			// Any hole count other than 18 is laid out as nine holes: the columns after the ninth
			// hole are dropped and the total cells are moved next to hole 9.
			if (mCourse.course_holes != 18) {
				// Removing at a fixed index deletes consecutive items because each removal shifts
				// the later ones down; this loop runs 11 times and removes both column definitions
				// and the first row's children after the ninth.
				for (int i = 9; i < 20; i++) {
					gridHoleColumns.ColumnDefinitions.RemoveAt(9);
					gridHoleColumns.Children.RemoveAt(9);
				}
				// The next five groups are trimmed the same way, 11 children each; the start index
				// moves on by 10 per group because the earlier groups have already shortened the
				// Children list.
				for (int i = 29; i < 40; i++) {
					gridHoleColumns.Children.RemoveAt(19);
				}
				for (int i = 49; i < 60; i++) {
					gridHoleColumns.Children.RemoveAt(29);
				}
				for (int i = 69; i < 80; i++) {
					gridHoleColumns.Children.RemoveAt(39);
				}
				for (int i = 89; i < 100; i++) {
					gridHoleColumns.Children.RemoveAt(49);
				}
				for (int i = 109; i < 120; i++) {
					gridHoleColumns.Children.RemoveAt(59);
				}
				// The six total layouts are re-placed at column 9, rows 0 to 5, so they sit right
				// after the ninth hole in the shortened grid.
				gridHoleColumns.Children.Add(holeLayoutTotal, 9, 0);
				gridHoleColumns.Children.Add(parLayoutTotal, 9, 1);
				gridHoleColumns.Children.Add(hcpLayoutTotal, 9, 2);
				gridHoleColumns.Children.Add(cpLayoutTotal, 9, 3);
				gridHoleColumns.Children.Add(dstLayoutTotal, 9, 4);
				gridHoleColumns.Children.Add(tpsLayoutTotal, 9, 5);
			}

            // Runs for both layouts: Android columns get a width of 51, other platforms 60.
            foreach (ColumnDefinition def in gridHoleColumns.ColumnDefinitions) {
                def.Width = Device.RuntimePlatform == Device.Android? 51:60;
            }
		}

		protected async override void OnAppearing() {
			base.OnAppearing();
			App mApp = App.Current as App;
			// Blocked while the card is visible; OnDisappearing re-enables it unless a
			// FriendlyParty is being pushed.
			mApp.blockMasterPageGesture();

			// Must run before fillScoreMatrix so the first tee shown follows the player's sex or
			// recommended tee.
			SelectTeeIndexBySex();

			isSwiping = false;
			pushingToNewFriendlyParty = false;

			// Rebuilt from scratch each time, so returning to the page does not stack duplicate
			// entries.
			mTeeList = new List<TeeHeader>();
			foreach (var Tee in mCourse.tees) {
				mTeeList.Add(new TeeHeader() { fontColor = Tee.tee_font_color, backgroundColor = Tee.tee_color });
			}

			courseNameLabel.Text = "Parcours : " + mCourse.course_name;
			golfNameLabel.Text = mCourse.club_name;
			holeNbrLabel.Text = mCourse.course_holes.ToString();

			if (mCourse != null) {
				fillScoreMatrix();
			}
		}

		/// <summary>
		/// Fills the whole grid for the tee at mTeeIndex; it runs on appearing and after every tee
		/// switch, overwriting each label it sets. On a course that is not 18 holes it fills only
		/// the first nine holes and the total column.
		/// </summary>
		private void fillScoreMatrix() {
			departureHeader.BackgroundColor = Color.FromHex(mTeeList[mTeeIndex].backgroundColor);
			sssHeader.BackgroundColor = departureHeader.BackgroundColor;
			slopeHeader.BackgroundColor = departureHeader.BackgroundColor;
			departureLabel.TextColor = Color.FromHex(mTeeList[mTeeIndex].fontColor);
			sssLabel.TextColor = departureLabel.TextColor;
			slopeLabel.TextColor = departureLabel.TextColor;

			// A 9-hole course has only the front nine, so its 'aller' par and distance serve as
			// the totals.
			var parTotal = mCourse.course_holes == 9 ? mCourse.tees[mTeeIndex].par_aller : mCourse.tees[mTeeIndex].par_total;
			var dstTotal = mCourse.course_holes == 9 ? mCourse.tees[mTeeIndex].dst_aller : mCourse.tees[mTeeIndex].dst_total;
			departureLabel.Text = "PAR " + Convert.ToString(parTotal) + " - " + Convert.ToString(dstTotal) + "m";

			// Set sort left and right image header depending on font color
			FileImageSource sortLeftGolfImage = (FileImageSource)ImageSource.FromFile("sort_left.png");
			FileImageSource sortLeftBlackImage = (FileImageSource)ImageSource.FromFile("sort_left_black.png");
			FileImageSource sortRightGolfImage = (FileImageSource)ImageSource.FromFile("sort_right.png");
			FileImageSource sortRightBlackImage = (FileImageSource)ImageSource.FromFile("sort_right_black.png");
			// Dark arrow images are chosen when the tee's text colour is black, so the arrows
			// match the header text; ToUpper makes the hex comparison ignore letter case.
			if (mTeeList[mTeeIndex].fontColor.ToUpper().Equals("#000000")) {
				sortLeft.Source = sortLeftBlackImage;
				sortRight.Source = sortRightBlackImage;
			} else {
				sortLeft.Source = sortLeftGolfImage;
				sortRight.Source = sortRightGolfImage;
			}

			par1Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t1.par);
			par2Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t2.par);
			par3Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t3.par);
			par4Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t4.par);
			par5Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t5.par);
			par6Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t6.par);
			par7Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t7.par);
			par8Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t8.par);
			par9Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t9.par);

			hcp1Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t1.hcp);
			hcp2Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t2.hcp);
			hcp3Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t3.hcp);
			hcp4Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t4.hcp);
			hcp5Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t5.hcp);
			hcp6Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t6.hcp);
			hcp7Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t7.hcp);
			hcp8Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t8.hcp);
			hcp9Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t9.hcp);

			App mApp = App.Current as App;
			// 0 only when the licence says "F"; no profile, no licence or any other value counts
			// as 1.
			var maleFlag = (mApp.myProfil != null && mApp.myProfil.myLicence != null && mApp.myProfil.myLicence.license_sex != null && mApp.myProfil.myLicence.license_sex.Equals("F")) ? 0 : 1;
			string sssFrontWoman = mCourse.tees[mTeeIndex].sss_dam_aller;
			string sssBackWoman = mCourse.tees[mTeeIndex].sss_dam;
			string slopFrontWoman = mCourse.tees[mTeeIndex].slp_dam_aller;
			string slopBackWoman = mCourse.tees[mTeeIndex].slp_dam;
			string sssFrontMan = mCourse.tees[mTeeIndex].sss_hom_aller;
			string sssBackMan = mCourse.tees[mTeeIndex].sss_hom;
			string slopFrontMan = mCourse.tees[mTeeIndex].slp_hom_aller;
			string slopBackMan = mCourse.tees[mTeeIndex].slp_hom;
			double sssfvalue;
			// Ratings arrive as strings with a point and are read whatever the phone's culture;
			// a value that fails to parse becomes 0.
			sssfvalue = StringHelper.parseDouble(maleFlag != 0 ? sssFrontMan : sssFrontWoman);
			double slopfvalue;
			slopfvalue = StringHelper.parseDouble(maleFlag != 0 ? slopFrontMan : slopFrontWoman);
			double sssbvalue;
			sssbvalue = StringHelper.parseDouble(maleFlag != 0 ? sssBackMan : sssBackWoman);
			double slopbvalue;
			slopbvalue = StringHelper.parseDouble(maleFlag != 0 ? slopBackMan : slopBackWoman);

			// iplay becomes the strokes received: over 18 holes from the full-course ratings and
			// total par, otherwise from the front-nine ratings and front par.
			int iplay = 0;
			// Maps hole number to its hole data; only played holes are added, so the distribution
			// below never touches holes 10 to 18 on a short course.
			var parsHash = new Dictionary<int, TeeHole> { };
			if (mCourse.course_holes == 18) {
				iplay = GetCoupRecu(slopbvalue, sssbvalue, mCourse.tees[mTeeIndex].par_total);
				parsHash.Add(1, mCourse.tees[mTeeIndex].t1);
				parsHash.Add(2, mCourse.tees[mTeeIndex].t2);
				parsHash.Add(3, mCourse.tees[mTeeIndex].t3);
				parsHash.Add(4, mCourse.tees[mTeeIndex].t4);
				parsHash.Add(5, mCourse.tees[mTeeIndex].t5);
				parsHash.Add(6, mCourse.tees[mTeeIndex].t6);
				parsHash.Add(7, mCourse.tees[mTeeIndex].t7);
				parsHash.Add(8, mCourse.tees[mTeeIndex].t8);
				parsHash.Add(9, mCourse.tees[mTeeIndex].t9);
				parsHash.Add(10, mCourse.tees[mTeeIndex].t10);
				parsHash.Add(11, mCourse.tees[mTeeIndex].t11);
				parsHash.Add(12, mCourse.tees[mTeeIndex].t12);
				parsHash.Add(13, mCourse.tees[mTeeIndex].t13);
				parsHash.Add(14, mCourse.tees[mTeeIndex].t14);
				parsHash.Add(15, mCourse.tees[mTeeIndex].t15);
				parsHash.Add(16, mCourse.tees[mTeeIndex].t16);
				parsHash.Add(17, mCourse.tees[mTeeIndex].t17);
				parsHash.Add(18, mCourse.tees[mTeeIndex].t18);
			} else {
				iplay = GetCoupRecu(slopfvalue, sssfvalue, mCourse.tees[mTeeIndex].par_aller);
				parsHash.Add(1, mCourse.tees[mTeeIndex].t1);
				parsHash.Add(2, mCourse.tees[mTeeIndex].t2);
				parsHash.Add(3, mCourse.tees[mTeeIndex].t3);
				parsHash.Add(4, mCourse.tees[mTeeIndex].t4);
				parsHash.Add(5, mCourse.tees[mTeeIndex].t5);
				parsHash.Add(6, mCourse.tees[mTeeIndex].t6);
				parsHash.Add(7, mCourse.tees[mTeeIndex].t7);
				parsHash.Add(8, mCourse.tees[mTeeIndex].t8);
				parsHash.Add(9, mCourse.tees[mTeeIndex].t9);
			}
			var spots = new Dictionary<int, int> {};
			// Holes ordered by ascending hcp value, so position 0 is the hole that receives a
			// stroke first; the query is re-evaluated at each ElementAt call.
			var orderHash = from t in parsHash orderby t.Value.hcp ascending select t;
			var nbCpsRecus = iplay;
			var parTrou = 1;
			var nbrTrous = mCourse.course_holes == 18 ? 18 : 9;
			// Turns true once the received strokes are used up; from then on, holes not yet in
			// spots are added with 0 and none is incremented, so every played hole still gets a
			// key for the label lookups.
			var needMax = false;
			// if iPlay is inf to nbr holes 18 or 9, fake for loop to 18 or 9 to keep ref to hcp
			if (iplay < nbrTrous) iplay = nbrTrous;
			// Strokes are dealt one per hole in hcp order, restarting at the first hole after the
			// last. On 18 holes, 20 strokes give every hole 1 and the two lowest-hcp holes 2; 5
			// strokes give the five lowest-hcp holes 1, set needMax on the sixth pass and leave
			// the other 13 at 0; 0 strokes give 0 everywhere.
			for (int tcr = 1; tcr <= iplay; tcr++) {
				if(nbCpsRecus <= 0 && nbCpsRecus >= nbrTrous) {
					break;
				} else if (nbCpsRecus <= 0 && nbCpsRecus < nbrTrous) {
					needMax = true;
				}
				if(parTrou > nbrTrous) {
					parTrou = 1;
				}
				// Hole number at position parTrou in the hcp order; parTrou runs 1 to nbrTrous and
				// wraps.
				var key = orderHash.ElementAt(parTrou-1).Key;
				if (spots.ContainsKey(key)) {
					if(!needMax) spots[key]++;
				} else {
					if(!needMax) {
						spots.Add(key, 1);
					} else {
						spots.Add(key, 0);
					}
				}
				parTrou++;
				nbCpsRecus--;
			}
			// Once the loop has run, spots holds one entry per played hole, so these lookups find
			// holes 1 to 9.
			cp1label.Text = spots.Count > 0 ? Convert.ToString(spots[1]) : "0";
			cp2label.Text = spots.Count > 0 ? Convert.ToString(spots[2]) : "0";
			cp3label.Text = spots.Count > 0 ? Convert.ToString(spots[3]) : "0";
			cp4Label.Text = spots.Count > 0 ? Convert.ToString(spots[4]) : "0";
			cp5Label.Text = spots.Count > 0 ? Convert.ToString(spots[5]) : "0";
			cp6Label.Text = spots.Count > 0 ? Convert.ToString(spots[6]) : "0";
			cp7Label.Text = spots.Count > 0 ? Convert.ToString(spots[7]) : "0";
			cp8Label.Text = spots.Count > 0 ? Convert.ToString(spots[8]) : "0";
			cp9Label.Text = spots.Count > 0 ? Convert.ToString(spots[9]) : "0";

			distance1Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t1.dst);
			distance2Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t2.dst);
			distance3Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t3.dst);
			distance4Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t4.dst);
			distance5Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t5.dst);
			distance6Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t6.dst);
			distance7Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t7.dst);
			distance8Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t8.dst);
			distance9Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t9.dst);

			tps1Label.Text = mCourse.tees[mTeeIndex].t1.tps;
			tps2Label.Text = mCourse.tees[mTeeIndex].t2.tps;
			tps3Label.Text = mCourse.tees[mTeeIndex].t3.tps;
			tps4Label.Text = mCourse.tees[mTeeIndex].t4.tps;
			tps5Label.Text = mCourse.tees[mTeeIndex].t5.tps;
			tps6Label.Text = mCourse.tees[mTeeIndex].t6.tps;
			tps7Label.Text = mCourse.tees[mTeeIndex].t7.tps;
			tps8Label.Text = mCourse.tees[mTeeIndex].t8.tps;
			tps9Label.Text = mCourse.tees[mTeeIndex].t9.tps;

			if (mCourse.course_holes == 18) {
				par10Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t10.par);
				par11Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t11.par);
				par12Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t12.par);
				par13Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t13.par);
				par14Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t14.par);
				par15Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t15.par);
				par16Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t16.par);
				par17Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t17.par);
				par18Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t18.par);

				hcp10Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t10.hcp);
				hcp11Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t11.hcp);
				hcp12Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t12.hcp);
				hcp13Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t13.hcp);
				hcp14Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t14.hcp);
				hcp15Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t15.hcp);
				hcp16Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t16.hcp);
				hcp17Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t17.hcp);
				hcp18Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t18.hcp);

				cp10Label.Text = spots.Count > 0 ? Convert.ToString(spots[10]) : "0";
				cp11Label.Text = spots.Count > 0 ? Convert.ToString(spots[11]) : "0";
				cp12Label.Text = spots.Count > 0 ? Convert.ToString(spots[12]) : "0";
				cp13Label.Text = spots.Count > 0 ? Convert.ToString(spots[13]) : "0";
				cp14Label.Text = spots.Count > 0 ? Convert.ToString(spots[14]) : "0";
				cp15Label.Text = spots.Count > 0 ? Convert.ToString(spots[15]) : "0";
				cp16Label.Text = spots.Count > 0 ? Convert.ToString(spots[16]) : "0";
				cp17Label.Text = spots.Count > 0 ? Convert.ToString(spots[17]) : "0";
				cp18Label.Text = spots.Count > 0 ? Convert.ToString(spots[18]) : "0";

				distance10Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t10.dst);
				distance11Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t11.dst);
				distance12Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t12.dst);
				distance13Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t13.dst);
				distance14Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t14.dst);
				distance15Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t15.dst);
				distance16Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t16.dst);
				distance17Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t17.dst);
				distance18Label.Text = Convert.ToString(mCourse.tees[mTeeIndex].t18.dst);

				tps10Label.Text = mCourse.tees[mTeeIndex].t10.tps;
				tps11Label.Text = mCourse.tees[mTeeIndex].t11.tps;
				tps12Label.Text = mCourse.tees[mTeeIndex].t12.tps;
				tps13Label.Text = mCourse.tees[mTeeIndex].t13.tps;
				tps14Label.Text = mCourse.tees[mTeeIndex].t14.tps;
				tps15Label.Text = mCourse.tees[mTeeIndex].t15.tps;
				tps16Label.Text = mCourse.tees[mTeeIndex].t16.tps;
				tps17Label.Text = mCourse.tees[mTeeIndex].t17.tps;
				tps18Label.Text = mCourse.tees[mTeeIndex].t18.tps;

				// Out column: front-nine par, distance and time, plus strokes from the front
				// ratings; the hcp cells are left blank.
				parOutLabel.Text = "" + mCourse.tees[mTeeIndex].par_aller;
				hcpOutLabel.Text = " ";
				cpOutLabel.Text = "" + GetCoupRecu(slopfvalue, sssfvalue, mCourse.tees[mTeeIndex].par_aller);
				distanceOutLabel.Text = "" + mCourse.tees[mTeeIndex].dst_aller;
				tpsOutLabel.Text = "" + mCourse.tees[mTeeIndex].tps_aller;

				parInLabel.Text = "" + mCourse.tees[mTeeIndex].par_retour;
				hcpInLabel.Text = " ";
				// Back-nine strokes are total minus front, each rounded separately: with 20 total
				// and 10 front, 10 is shown.
				cpInLabel.Text = "" + (GetCoupRecu(slopbvalue, sssbvalue, mCourse.tees[mTeeIndex].par_total) - GetCoupRecu(slopfvalue, sssfvalue, mCourse.tees[mTeeIndex].par_aller)); //champ correspondant a banque de coups = IPLAY
				distanceInLabel.Text = "" + mCourse.tees[mTeeIndex].dst_retour;
				tpsInLabel.Text = "" + mCourse.tees[mTeeIndex].tps_retour;

				parTotalLabel.Text = "" + mCourse.tees[mTeeIndex].par_total;
				hcpTotalLabel.Text = " ";
				// Same value as iplay used for the per-hole distribution on 18 holes.
				cpTotalLabel.Text = "" + GetCoupRecu(slopbvalue, sssbvalue, mCourse.tees[mTeeIndex].par_total);
				distanceTotalLabel.Text = "" + mCourse.tees[mTeeIndex].dst_total;
				tpsTotalLabel.Text = "" + mCourse.tees[mTeeIndex].tps_total;
			} else {
				// On a short course only the total column remains after the grid trim, and it
				// receives the front-nine figures.
				parTotalLabel.Text = "" + mCourse.tees[mTeeIndex].par_aller;
				hcpTotalLabel.Text = " ";
				cpTotalLabel.Text = "" + GetCoupRecu(slopfvalue, sssfvalue, mCourse.tees[mTeeIndex].par_aller);
				distanceTotalLabel.Text = "" + mCourse.tees[mTeeIndex].dst_aller;
				tpsTotalLabel.Text = "" + mCourse.tees[mTeeIndex].tps_aller;
			}

			//FOOTER - STROKES SCORE

			sssAllerWomenLabel.Text = mCourse.tees[mTeeIndex].sss_dam_aller;
			sssRetourWoman.Text = mCourse.tees[mTeeIndex].sss_dam_retour;
			sssTotalWomen.Text = mCourse.tees[mTeeIndex].sss_dam;

			slopAllerWoman.Text = mCourse.tees[mTeeIndex].slp_dam_aller;
			slopRetourWoman.Text = mCourse.tees[mTeeIndex].slp_dam_retour;
			slopTotalWoman.Text = mCourse.tees[mTeeIndex].slp_dam;

			// Both women's and men's ratings are shown as the raw strings received, whatever the
			// player's sex; only the stroke counts above depend on maleFlag.
			sssAllerManLabel.Text = mCourse.tees[mTeeIndex].sss_hom_aller;
			sssRetourMan.Text = mCourse.tees[mTeeIndex].sss_hom_retour;
			sssTotalMan.Text = mCourse.tees[mTeeIndex].sss_hom;

			slopAllerMan.Text = mCourse.tees[mTeeIndex].slp_hom_aller;
			slopRetourMan.Text = mCourse.tees[mTeeIndex].slp_hom_retour;
			slopTotalMan.Text = mCourse.tees[mTeeIndex].slp_hom;

		}

		/// <summary>
		/// Strokes received = index × slope / 113 + (sss − par), rounded, with negatives clamped to
		/// 0. With index 18.4, slope 130, sss 71.2 and par 72, this gives 21.17 − 0.8 = 20.37, so
		/// 20. Math.Round with 0 digits rounds midpoints to even, so 12.5 becomes 12.
		/// </summary>
		int GetCoupRecu(double slope, double sss, int par) {
			Models.MySpace mySpace = (App.Current as App).myProfil?.mySpace;
			double vindex;
			// The index comes from the profile's personal space; a missing profile, space or index
			// yields an empty string.
			string ind = mySpace == null || string.IsNullOrEmpty(mySpace.ehcp) ? string.Empty : mySpace.ehcp;
			// The index has a decimal point whatever the phone's culture; if parsing fails, vindex
			// is 0 and only sss - par counts.
			vindex = StringHelper.parseDouble(ind);

			var iplay = (int)Math.Round(vindex * slope / 113 + (sss - par), 0);

			if (iplay <= 0) { iplay = 0; };
			return iplay;
		}

		/// <summary>
		/// Sums the hcp values of the front nine, the back nine (only on 18-hole courses) or both,
		/// as requested; any exception, such as a missing hole, yields 0.
		/// </summary>
		int getHcp(parcours parcoursNeeded) {
			int hcpAller = 0, hcpRetour = 0, hcpTotal = 0;
			try {
				hcpAller += mCourse.tees[mTeeIndex].t1.hcp;
				hcpAller += mCourse.tees[mTeeIndex].t2.hcp;
				hcpAller += mCourse.tees[mTeeIndex].t3.hcp;
				hcpAller += mCourse.tees[mTeeIndex].t4.hcp;
				hcpAller += mCourse.tees[mTeeIndex].t5.hcp;
				hcpAller += mCourse.tees[mTeeIndex].t6.hcp;
				hcpAller += mCourse.tees[mTeeIndex].t7.hcp;
				hcpAller += mCourse.tees[mTeeIndex].t8.hcp;
				hcpAller += mCourse.tees[mTeeIndex].t9.hcp;

				if (mCourse.course_holes == 18) {
					hcpRetour += mCourse.tees[mTeeIndex].t10.hcp;
					hcpRetour += mCourse.tees[mTeeIndex].t11.hcp;
					hcpRetour += mCourse.tees[mTeeIndex].t12.hcp;
					hcpRetour += mCourse.tees[mTeeIndex].t13.hcp;
					hcpRetour += mCourse.tees[mTeeIndex].t14.hcp;
					hcpRetour += mCourse.tees[mTeeIndex].t15.hcp;
					hcpRetour += mCourse.tees[mTeeIndex].t16.hcp;
					hcpRetour += mCourse.tees[mTeeIndex].t17.hcp;
					hcpRetour += mCourse.tees[mTeeIndex].t18.hcp;
				}
				hcpTotal = hcpAller + hcpRetour;

				switch (parcoursNeeded) {
					case parcours.Aller:
						return hcpAller;

					case parcours.Retour:
						return hcpRetour;

					case parcours.Total:
						return hcpTotal;
				}
			}
			catch {
			}
			return 0;
		}

		enum parcours {
			Aller,
			Retour,
			Total
		};

		/// <summary>
		/// Leaves the gesture blocked while a FriendlyParty is being pushed on top; otherwise it
		/// restores the gesture for the pages underneath.
		/// </summary>
		protected override void OnDisappearing() {
			base.OnDisappearing();
			App mApp = App.Current as App;
			if (!pushingToNewFriendlyParty) mApp.enableMasterPageGesture();
			
		}

		async void Handle_Clicked(object sender, System.EventArgs e) {
			await Navigation.PushAsync(new Connection(null));
		}

		async void Handle_Actions(object sender, System.EventArgs e) {
			App mApp = App.Current as App;
			// Only a connected user with a loaded profile may start a card; anyone else gets the
			// reserved-service alert.
			if (mApp.isUserConnected && mApp.myProfil != null) {
				string action;
				try {
					// Cancel returns the cancel text, which matches no option, so nothing happens;
					// exceptions from the sheet or the push are swallowed.
					action = await DisplayActionSheet(AppResources.yourChoice, null, AppResources.cancelBtn, AppResources.newScoreCard);
					if (action == AppResources.newScoreCard && mCourse != null) {
						// The block and the flag are set before the push because OnDisappearing
						// can run as part of it and must already see the flag.
						mApp.blockMasterPageGesture();
						pushingToNewFriendlyParty = true;
						await Navigation.PushAsync(new FriendlyParty(mCourse, null));
					}
				} catch {
				}
			} else {
				await DisplayAlert(AppResources.warning, sollaza.Resx.AppResources.serviceReservedMsg, AppResources.ok);
			}
		}

		#region SWITCH PLAYER'S TEE MANAGEMENT

		/// <summary>
		/// Picks the starting tee in three steps, each guarded so that a failure keeps the previous
		/// result. It starts from a default tee number by sex, replaces it with the profile's
		/// recommended tee when that is 0 or more, then takes the position of the first tee with
		/// that number. If no tee carries the number, First throws and mTeeIndex stays 0.
		/// </summary>
		void SelectTeeIndexBySex() {
			mTeeIndex = 0;
			int defaultIndex = 0;
			var mApp = App.Current as App;

			// Get default tee number 
			try {
				// As in fillScoreMatrix, only "F" selects the female default (tee number 5); every
				// other case gives 3.
				var gender = mApp.myProfil != null && mApp.myProfil.myLicence != null && mApp.myProfil.myLicence.license_sex != null && mApp.myProfil.myLicence.license_sex.Equals("F") ? 0 : 1;
				defaultIndex = gender == 1 ? maleDefaultIndex : femaleDefaultIndex;
			} catch {

			}

			// Or get player's preconized tee number
			try {
				if (mApp.myProfil != null && mApp.myProfil.mySpace != null && mApp.myProfil.mySpace.preconized_tee >= 0) {
					defaultIndex = mApp.myProfil.mySpace.preconized_tee;
				}
			} catch {

			}

			// Get tee index from tee number
			try {
				var mTee = mCourse.tees.Where(x => x.tee_number == defaultIndex).First();
				if (mTee != null) mTeeIndex = mCourse.tees.IndexOf(mTee);
			} catch {

			}
		}

		/// <summary>
		/// Cycles forward through the tees and returns to 0 after the last; with 4 tees, index 3
		/// goes to 0.
		/// </summary>
		private void incrementTeeHeader() {
			if (mTeeIndex < mTeeList.Count - 1) {
				mTeeIndex++;
			} else {
				mTeeIndex = 0;
			}
			fillScoreMatrix();
		}

		/// <summary>
		/// Cycles backward and jumps from 0 to the last tee; with 4 tees, index 0 goes to 3.
		/// </summary>
		private void decrementTeeHeader() {
			if (mTeeIndex > 0) {
				mTeeIndex--;
			} else {
				mTeeIndex = mTeeList.Count - 1;
			}
			fillScoreMatrix();
		}
		#endregion
	}
}
