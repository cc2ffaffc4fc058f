/*
 * Shows the signed-in member's profile from App.myProfil, or one of three blocking areas.
 * OnAppearing makes exactly one area visible, based on the app state. Only the content area is
 * filled, by fillScreen, from myProfil.mySpace and myHistory. Pull-to-refresh asks myProfil to
 * update the space and then refills; the buttons push the detail pages.
 */
using System;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace sollaza
{
    /// <summary>
    /// The member space: who the member is, index and level with their history, and the way to the
    /// results, competitions, tee times and rankings pages.
    /// </summary>
    public partial class MySpace : ContentPage
    {
        public MySpace()
        {
            InitializeComponent();
            CrossConnectivity.Current.ConnectivityChanged += (s, e) => (Application.Current as App).ViewsCurrentConnectivityChanged(s, e, this, pageName.MySpace.ToString());
        }

        public void outsideRefresh()
        {
            OnAppearing();
        }

        async void Handle_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Connection(null));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            App app = Application.Current as App;

            // The areas exclude each other: signed out shows only notConnectedArea, signed in but
            // offline only noInternetArea, online without valid access only needValidLicenseArea,
            // and content in every other case.
            notConnectedArea.IsVisible = !app.isUserConnected;
            noInternetArea.IsVisible = app.isUserConnected && !CrossConnectivity.Current.IsConnected;
            needValidLicenseArea.IsVisible = app.isUserConnected && CrossConnectivity.Current.IsConnected
                && (app.myProfil == null || !app.myProfil.isValidUserAccess);
            contentArea.IsVisible = !notConnectedArea.IsVisible && !noInternetArea.IsVisible && !needValidLicenseArea.IsVisible;

            if (contentArea.IsVisible)
                fillScreen();
        }

        async void fillScreen()
        {
            App app = Application.Current as App;
            Models.MySpace space = app.myProfil.mySpace;
            // With no space, the page alerts and returns, leaving whatever an earlier fill put on
            // screen.
            if (space == null)
            {
                await DisplayAlert(Resx.AppResources.warning, Resx.AppResources.unableToLoad, Resx.AppResources.ok);
                return;
            }

            if (!string.IsNullOrEmpty(space.photo_url))
                photo.Source = ImageSource.FromUri(new Uri(space.photo_url));
            nameLabel.Text = space.civ + " " + space.firstname + " " + space.name;
            licenceLabel.Text = Resx.AppResources.licence + " " + space.license_number;
            statusLabel.Text = space.license_status_text;
            categoryLabel.Text = space.license_category;
            indexLabel.Text = space.ehcp + " (" + space.ehcp_date + ")";
            levelLabel.Text = space.level;
            teeLabel.Text = space.preconized_tee.ToString();

            // A missing history passes null rather than throwing.
            BindableLayout.SetItemsSource(indexHistory, app.myProfil.myHistory?.ehcpList);
            BindableLayout.SetItemsSource(levelHistory, app.myProfil.myHistory?.levelList);
        }

        async void Handle_Refreshing(object sender, EventArgs e)
        {
            await (Application.Current as App).myProfil.updateMySpace();
            fillScreen();
            // This runs after the awaited update, but fillScreen itself is not awaited, so its
            // alert may still be pending.
            contentArea.IsRefreshing = false;
        }

        async void Handle_Entry(object sender, EventArgs e)
        {
            // Any other sender opens nothing.
            if (sender == resultsBtn)
                await Navigation.PushAsync(new MyResultsPage());
            else if (sender == competitionsBtn)
                await Navigation.PushAsync(new MyCompetitionsPage());
            else if (sender == departuresBtn)
                await Navigation.PushAsync(new MyDeparturePage());
            else if (sender == ranksBtn)
                await Navigation.PushAsync(new MyRankingPage());
        }
    }
}
