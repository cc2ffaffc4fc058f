/*
 * Shows the signed-in user's rankings in a list, read from the shared profile held by the running
 * App. The constructor and every OnAppearing rebuild the list from the profile as it is at that
 * moment, so returning to the page picks up newer data. Pull-to-refresh first awaits a profile
 * update, then rebuilds the list and clears the spinner. A fixed set of rank rows is built with
 * one ad placeholder among them, and rows with no label or a rank of "0" are filtered out before
 * binding.
 */
using sollaza.Models;
using sollaza.ViewCells;
using System;
using System.Linq;
using Version.Plugin;
using Xamarin.Forms;

namespace sollaza
{
    public partial class MyRankingPage : ContentPage
    {
        /// <summary>
        /// Opens the Connection page on top of this one, passing null to its constructor.
        /// </summary>
        async void Handle_Clicked(object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new Connection(null));
        }

        public MyRankingPage()
        {
            InitializeComponent();
            fillScreen();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            fillScreen();


        }

        /// <summary>
        /// One list row: a rank label, the rank value and the total it is out of; isAdItem marks
        /// the ad placeholder so the template can render it differently.
        /// </summary>
        public class rankRow
        {
            public string name { get; set; }
            public string val { get; set; }
            public string total { get; set; }
            public bool isAdItem { get; set; }
        }

        async void Handle_Refreshing(object sender, System.EventArgs e)
        {
            // The update must finish before fillScreen reads mySpace, or the list would be rebuilt
            // from the old profile data.
            await (Xamarin.Forms.Application.Current as App).myProfil.updateMySpace();
            this.fillScreen();
            // Ends the pull-to-refresh spinner only after the list has been rebuilt.
            myResultsListView.IsRefreshing = false;
        }

        async void fillScreen()
        {
            // Reads whatever mySpace the profile holds now; null means no ranking data is loaded
            // yet.
            Models.MySpace mySpace = (Xamarin.Forms.Application.Current as App).myProfil.mySpace;
            if (mySpace != null)
            {
                // Row order here is display order; the ad placeholder sits fourth, after national,
                // league and department, before the filters below remove any rows. A null label
                // becomes an empty name so the row can be dropped by the second filter.
                var source = new[] {
                new rankRow  {name = (mySpace.national_rank.label == null ? string.Empty : mySpace.national_rank.label.ToUpper()), val=mySpace.national_rank.rank, total = mySpace.national_rank.total,isAdItem=false},
                new rankRow  {name = (mySpace.league_rank.label == null ? string.Empty : mySpace.league_rank.label.ToUpper()),   val=mySpace.league_rank.rank,   total = mySpace.league_rank.total,   isAdItem=false},
                new rankRow  {name = (mySpace.dept_rank.label == null ? string.Empty : mySpace.dept_rank.label.ToUpper()),     val=mySpace.dept_rank.rank,     total = mySpace.dept_rank.total,     isAdItem=false },
                new rankRow  {name = "AD",                                                                                    val="AD",                       total = "AD", isAdItem=true},
                new rankRow  {name = (mySpace.city_rank.label == null ? string.Empty : mySpace.city_rank.label.ToUpper()),     val=mySpace.city_rank.rank,     total = mySpace.city_rank.total,     isAdItem=false },
                new rankRow  {name = (mySpace.club_rank.label == null ? string.Empty : mySpace.club_rank.label.ToUpper()),     val=mySpace.club_rank.rank,     total = mySpace.club_rank.total,     isAdItem=false },
                new rankRow  {name = (mySpace.sex_rank.label == null ? string.Empty : mySpace.sex_rank.label.ToUpper()),        val=mySpace.sex_rank.rank,      total = mySpace.sex_rank.total,      isAdItem=false },
                new rankRow  {name = (mySpace.agecategory_rank.label == null ? string.Empty : mySpace.agecategory_rank.label.ToUpper()), val=mySpace.agecategory_rank.rank, total = mySpace.agecategory_rank.total, isAdItem=false },
                new rankRow  {name = (mySpace.ma_rank.label == null ? string.Empty : mySpace.ma_rank.label.ToUpper()),        val=mySpace.ma_rank.rank,       total = mySpace.ma_rank.total,       isAdItem=false },
                new rankRow  {name = (mySpace.mj_rank.label == null ? string.Empty : mySpace.mj_rank.label.ToUpper()),         val=mySpace.mj_rank.rank,       total = mySpace.mj_rank.total,       isAdItem=false },
                new rankRow  {name = (mySpace.ms_rank.label == null ? string.Empty : mySpace.ms_rank.label.ToUpper()),          val=mySpace.ms_rank.rank,       total = mySpace.ms_rank.total,       isAdItem=false },
                new rankRow  {name = (mySpace.mma_rank.label == null ? string.Empty : mySpace.mma_rank.label.ToUpper()),       val=mySpace.mma_rank.rank,      total = mySpace.mma_rank.total,      isAdItem=false }, };
                // Keeps only rows with a rank other than "0" and a non-empty name; the ad row
                // passes both because its fields are "AD". Example: if league rank is "0" and city
                // label is null, those two rows vanish and the ad moves up to third.
                myResultsListView.ItemsSource = source.Where(x => x.val != "0").Where(x => x.name != string.Empty);
            }
            else
            {
                // Shown on each call while mySpace is null, including on every appearance of the
                // page.
                await DisplayAlert(Resx.AppResources.warning, Resx.AppResources.unableToLoad , Resx.AppResources.ok);
            }

        }
    }
}
