using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace sollaza
{
	public partial class MyDeparturePage : ContentPage
	{
		public MyDeparturePage ()
		{
			InitializeComponent ();

            // Display list of departures
            displayList();
        }

        async void Handle_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Connection());
        }

        /// <summary>
        /// Runs on every return to the page, so tee times changed elsewhere, such as after signing
        /// in, show without a manual refresh.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            displayList();
        }
        /// <summary>
        /// Rebuilds the list from the profile's cached tee times; it never downloads. With three or
        /// more entries the advert goes fourth, otherwise first, so an empty list still shows the
        /// advert.
        /// </summary>
        private void displayList() {
            List<Models.TeeTime> teeTimeList = (Application.Current as App).myProfil.myTeeTimes;

            if (teeTimeList != null) {
                List<Models.MyDeparturesListItem> matchToDisplay = new List<Models.MyDeparturesListItem>();
                foreach (Models.TeeTime teeTime in teeTimeList) {
                    Models.MyDeparturesListItem teeTimeItem = new Models.MyDeparturesListItem() {
                        cpt_name = teeTime.cpt_name,
                        club_shortname= teeTime.club_shortname,
                        cpt_date = teeTime.cpt_date,
                        tee_time = teeTime.tee_time,
                        detail_url = teeTime.detail_url,
                        isAdItem = false
                    };
                    matchToDisplay.Add(teeTimeItem);
                }
                // Add Ad
                if (matchToDisplay.Count >= 3) {
                    // Insert at index 3 is valid when the count is exactly 3, where it appends the
                    // advert at the end.
                    matchToDisplay.Insert(3, new Models.MyDeparturesListItem() { isAdItem = true });
                } else if (matchToDisplay.Count < 3) {
                    matchToDisplay.Insert(0, new Models.MyDeparturesListItem() { isAdItem = true });
                }
                myResultsListView.ItemsSource = matchToDisplay;
            }
            else {// no tee time, just display ad
                List<Models.MyDeparturesListItem> adToDisplay = new List<Models.MyDeparturesListItem>();
                adToDisplay.Add(new Models.MyDeparturesListItem() { isAdItem = true });
                myResultsListView.ItemsSource = adToDisplay;
            }
        }

        /// <summary>
        /// Refreshes the member's tee times (updateTeeTimes), then rebuilds the list from them.
        /// </summary>
        async void Handle_Refreshing(object sender, EventArgs e)
        {
            // Download Data
            await (Application.Current as App).myProfil.updateTeeTimes();

            displayList();

            // The spinner is cleared only after the list is rebuilt; if updateTeeTimes throws,
            // this line is never reached and the spinner stays.
            myResultsListView.IsRefreshing=false;
        }

        async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null) return;

            Models.MyDeparturesListItem teeTimeItem = e.Item as Models.MyDeparturesListItem;

            // Advert items have no detail_url, so tapping one opens nothing. A tapped item of
            // another type makes teeTimeItem null and this line throws.
            if (!String.IsNullOrEmpty(teeTimeItem.detail_url)) {
                Device.OpenUri(new Uri(teeTimeItem.detail_url));
            }
        }
    }
}
