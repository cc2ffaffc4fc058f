/*
 * Lists the user's golf results from the shared profile, with one ad placeholder mixed in, and
 * opens a result's detail link when it is tapped. The list is rebuilt on construction and on every
 * appearance from the profile's current results. Pull-to-refresh awaits a results update before
 * rebuilding, then clears the spinner.
 */
using sollaza.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace sollaza
{
    public partial class MyResultsPage: ContentPage
    {

        private async void Handle_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Connection(null));
        }

        public MyResultsPage()
        {
            InitializeComponent();
            displayList();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            displayList();
        }

        /// <summary>
        /// Copies each GolfResult into a display item in the same order, then places the ad row.
        /// </summary>
        private  void displayList()
        {
            MyProfil profil = ((Xamarin.Forms.Application.Current as App).myProfil);
            List<GolfResult> results = profil.myResults;
            

            if (results != null)
            {
                List<MyResultsListItem> itemSource = new List<MyResultsListItem>();
                foreach (var res in results)
                {
                    itemSource.Add(new MyResultsListItem
                    {
                        cpt_name = res.cpt_name,
                        club_shortname = res.club_shortname,
                        cpt_date = res.cpt_date,
                        gross = res.gross,
                        net = res.net,
                        detail_url = res.detail_url,
                        isAdItem = false
                    });
                }

                // With three or more results the ad becomes the fourth row; with exactly three it
                // is appended at the end. Example: five results give rows 1, 2, 3, ad, 4, 5.
                if (itemSource.Count >= 3 )
                {
                    itemSource.Insert(3, new MyResultsListItem
                    {
                        isAdItem = true
                    });
                }
                else if (itemSource.Count < 3 )
                {
                    // With fewer than three results, including none, the ad goes first: two
                    // results give ad, 1, 2.
                    itemSource.Insert(0, new MyResultsListItem
                    {
                        isAdItem = true
                    });
                }
                
                myResultsListView.ItemsSource = itemSource;
            }
            else
            {
                // With no results list at all, the page still shows the lone ad row.
                List<MyResultsListItem> itemSource = new List<MyResultsListItem>();
                itemSource.Add(new MyResultsListItem
                {
                    isAdItem = true
                });
                myResultsListView.ItemsSource = itemSource;
            }
            
        }

        private async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;

            var selectedResult = e.Item as MyResultsListItem;
            // Ad rows carry no detail_url, so tapping them does nothing here.
            if (!String.IsNullOrEmpty(selectedResult.detail_url))
            {
                Device.OpenUri(new Uri(selectedResult.detail_url));
            }
        }

        private async void Handle_Refreshing(object sender, System.EventArgs e)
        {
            // Awaited so displayList reads the refreshed results rather than the previous ones.
            await (Xamarin.Forms.Application.Current as App).myProfil.updateResults();
            this.displayList();
            myResultsListView.IsRefreshing = false;
        }
    }
}
