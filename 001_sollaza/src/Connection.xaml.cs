/*
 * Sign-in page that switches between a sign-in grid and a signed-in grid. The constructor builds
 * the controls, hides the loading indicator, then loads the user list and refreshes the signed-in
 * user's data, so InitializeComponent must assign the control fields before those calls.
 * OnAppearing recolors the navigation page only if one was passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Plugin.Connectivity;
using sollaza.Persistence;
using System.Threading.Tasks;
using sollaza.Util;

namespace sollaza
{
	public partial class Connection : ContentPage
	{

        public NavigationPage currentNavPage;

        /// <summary>
        /// Set by the home menu; the page is built in code (Connection.Layout.cs InitializeComponent).
        /// </summary>
        public bool shouldDisplayAd { get; set; }

        /// <summary>
        /// Only one of these two grids is visible at a time, because UpdateGridVisibilty always
        /// sets them to opposite values.
        /// </summary>
        Grid connectingGridView, connectedGridView;
        Entry LoginEntry, PwdEntry;
        Switch switchMemorize;
        Image logo;
        Label connectedUsernameLabel, connectedLicenceNumberLabel, countLabel;
        ListView usersList;
        StackLayout loadingIndexLayout;
        ActivityIndicator loadingIndex;

		private readonly string Url = Util.UrlHelper.FormUrlLicensee(Util.UrlHelper.ACTION_AUTH, true);

        private UserEntity entity;

        /// <summary>
        /// The navigation page is optional; when given, it is recolored on appearing.
        /// </summary>
        public Connection(NavigationPage navpage = null)
		{
			// This must run first, because it creates the controls that the calls below use.
			InitializeComponent ();

            this.entity = new UserEntity();
            currentNavPage = navpage;

            handleLoadingIndexVisibility(false);

            updateUsersListView();
            updateConnectedUserData();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (currentNavPage != null)
            {
                // The bar is shown and recolored only when a navigation page was passed in.
                // Otherwise the page is left as it is.
                NavigationPage.SetHasNavigationBar(this, true);
                currentNavPage.BarBackgroundColor = (Color)Application.Current.Resources["PrincipalBlue"];
                currentNavPage.BarTextColor = Color.White;
            }
        }

        private void Handle_ConnectionVisibility(object sender, EventArgs e)
        {
            // This switches the view back to the sign-in grid.
            UpdateGridVisibilty(false);
        }

        private void handleLoadingIndexVisibility(bool action)
        {
            // The indicator, its running flag and its container are switched together, so no empty
            // placeholder stays visible.
            loadingIndex.IsRunning = action;
            loadingIndex.IsVisible = action;
            loadingIndexLayout.IsVisible = action;
        }
  

        internal void updateUsersListView() {
            LoadUserList();
        }

        // Fill string while it does't have the necessary length
        private string handleLicenceNumber(string licenceNumber){
			// This pads the number with zeros on the left up to nine characters, so "1234" becomes
			// "000001234". Strings of nine or more characters are returned unchanged, and null
			// throws NullReferenceException.
			while (licenceNumber.Length < 9)
				licenceNumber = licenceNumber.Insert(0, "0");

			return licenceNumber;
		}

        private void UpdateGridVisibilty(bool isVisible)
        {
            // True shows the signed-in grid and hides the sign-in grid, and false does the
            // reverse.
            connectedGridView.IsVisible = isVisible;
            connectingGridView.IsVisible = !isVisible;
        }

		private void updateConnectedUserData(){
            SessionVisibiltyAsync();
        }
	}
}
