/*
 * Shows the profile's competitions in myResultsListView, with one advert row inserted. The list is
 * rebuilt from the App's myProfil when the page is built, on each OnAppearing, and after a
 * pull-to-refresh that first downloads the competitions through updateCompetitions. Tapping a row
 * opens its detail_url.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace sollaza
{
	public partial class MyCompetitionsPage : ContentPage
	{
		public MyCompetitionsPage ()
		{
			InitializeComponent ();

            // Display list of competitions
            displayList();
        }

        /// <summary>
        /// Pushes a new Connection page onto the navigation stack.
        /// </summary>
        async void Handle_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Connection());
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            displayList();
        }

        private void displayList() {
            // A null myCompetitions takes the advert-only branch, but an empty list takes the
            // first branch and shows just the advert.
            List<Models.Competition> matchsList = (Application.Current as App).myProfil.myCompetitions;

            if (matchsList != null) { 
                List<Models.MyCompetitionsListItem> matchToDisplay = new List<Models.MyCompetitionsListItem>();
                foreach (Models.Competition match in matchsList) {
                    Models.MyCompetitionsListItem matchItem = new Models.MyCompetitionsListItem() {
                        cpt_name = match.cpt_name,
                        club_shortname = match.club_shortname,
                        cpt_date = match.cpt_date,
                        score_ehcp = match.score_ehcp,
                        gross = match.gross,
                        net = match.net,
                        detail_url = match.detail_url,
                        isAdItem = false
                    };
                    matchToDisplay.Add(matchItem);
                }
                // Add Ad
                if (matchToDisplay.Count >= 3) {
                    // With three or more competitions the advert becomes the fourth row; e.g. 5
                    // competitions give C1, C2, C3, Ad, C4, C5, and exactly 3 give C1, C2, C3, Ad,
                    // since Insert(3) then appends.
                    matchToDisplay.Insert(3, new Models.MyCompetitionsListItem() { isAdItem = true });
                } else if (matchToDisplay.Count < 3) {
                    // With fewer than three competitions, zero included, the advert goes first;
                    // e.g. 2 competitions give Ad, C1, C2.
                    matchToDisplay.Insert(0, new Models.MyCompetitionsListItem() { isAdItem = true });
                }
                myResultsListView.ItemsSource = matchToDisplay;
            }
            else // Not connected, just display ad
            {
                List<Models.MyCompetitionsListItem> adToDisplay = new List<Models.MyCompetitionsListItem>();
                adToDisplay.Add(new Models.MyCompetitionsListItem() { isAdItem = true });
                myResultsListView.ItemsSource = adToDisplay;
            }
		}

        async void Handle_Refreshing(object sender, EventArgs e) {
            // Download Data
            await (Application.Current as App).myProfil.updateCompetitions();

            displayList();

            // The spinner is cleared only after the rebuild; if updateCompetitions throws, this
            // line is not reached and the spinner stays on.
            myResultsListView.IsRefreshing=false;
        }

        async void Handle_ItemTapped(object sender, ItemTappedEventArgs e) {
            if (e.Item == null) return;

            Models.MyCompetitionsListItem competitionItem = e.Item as Models.MyCompetitionsListItem;
                          
            // Skips advert items, which carry no detail_url. An item that is not a
            // MyCompetitionsListItem leaves competitionItem null and throws here.
            if (!String.IsNullOrEmpty(competitionItem.detail_url)) {
               Device.OpenUri(new Uri(competitionItem.detail_url));
            }
        }
    }
}
