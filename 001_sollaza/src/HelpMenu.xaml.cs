/*
 * Builds the home help menu, a list of six app sections in which tapping an entry opens a
 * MasterPage modally for that entry's Type. When the page appears, it shows a consent or
 * interstitial ad page on its first appearance (if ads are enabled), then pushes the guide on the
 * app's first launch. Regaining connectivity asks the App to handle an empty profile. The button
 * pushes a Connection page and passes the ad flag on to it.
 */
using System;
using System.Collections.ObjectModel;
using sollaza.Models;
using Plugin.Messaging;
using Xamarin.Forms;
using sollaza.Resx;
using Plugin.Connectivity;
using Xamarin.Forms.Xaml;

namespace sollaza
{
	public partial class HelpMenu : ContentPage
	{
        private bool shouldDisplayAd;

        /// <summary>
        /// The list shows entries in insertion order, not by id, so friendlyGames (id 5) comes
        /// third.
        /// </summary>
        public ObservableCollection<HelpMenuItem> mainMenu = new ObservableCollection<HelpMenuItem>();
        /// <summary>
        /// Cleared before displayAd so the ad shows only on this instance's first appearance, even
        /// though OnAppearing fires again when a modal closes.
        /// </summary>
        bool isFirstTime = true;

		public HelpMenu (bool shouldDisplayAd = true)
		{
			InitializeComponent ();
		    this.shouldDisplayAd = shouldDisplayAd;
            CrossConnectivity.Current.ConnectivityChanged +=Current_ConnectivityChanged;
            mainMenu.Add (new HelpMenuItem () {Title = AppResources.mylicence.ToUpper (), Detail = AppResources.licenceMsg, Icon = "picto_blc_licence.png", Type = "licence", id = 0});
			mainMenu.Add (new HelpMenuItem () {Title = AppResources.myspace.ToUpper (), Detail = AppResources.mySpaceMsg, Icon = "picto_blc_golfeur_portrait_3.png"	, Type = "mySpace", id = 1});
			mainMenu.Add (new HelpMenuItem () {Title = AppResources.myFriendlyParties.ToUpper (), Detail = AppResources.friendlyGamesMenuMsg, Icon = "picto_blc_partie_amicale_3.png", Type = "friendlyGames", id = 5});
			mainMenu.Add (new HelpMenuItem () {Title = AppResources.golfs.ToUpper (), Detail = AppResources.golfMenuMsg, Icon = "picto_blc_golf.png", Type = "golfs", id = 2});
			mainMenu.Add (new HelpMenuItem () {Title = AppResources.information.ToUpper (), Detail = AppResources.checkGolfNews, Icon = "picto_blc_suivre_le_golf.png", Type = "infos", id = 4});
			mainMenu.Add (new HelpMenuItem () {Title = AppResources.golfsrules.ToUpper (), Detail = AppResources.rulesMenuMsg, Icon = "picto_blc_rules.png", Type = "rules", id = 3});
			HelpMenuListView.ItemsSource = mainMenu;
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (isFirstTime && shouldDisplayAd)
            {
                isFirstTime = false;
                displayAd();
            }
            // This runs on every appearance, but the guide is pushed only while isFirstLaunch is
            // set.
            displayGuideBook();
        }

        /// <summary>
        /// The guide opens once, over the home menu, on the app's first launch.
        /// </summary>
        private async void displayGuideBook()
        {
            var app = Xamarin.Forms.Application.Current as App;
            if (app.isFirstLaunch)
            {
                // The flag is cleared before the await, so an appearance during the push cannot
                // queue a second guide.
                app.isFirstLaunch = false;
                await Navigation.PushAsync(new GuideBook());
            }
        }

        void Current_ConnectivityChanged(object sender, Plugin.Connectivity.Abstractions.ConnectivityChangedEventArgs e)
        {
            if (e.IsConnected)
            {
                (Application.Current as App).handleEmptyProfil();
            }
        }

        async void Handle_ItemTapped (object sender, ItemTappedEventArgs e)
        {
		if (e.Item != null) {
				var optionSelected = (HelpMenuItem)e.Item;
				var app = Application.Current as App;


				var masterPage = new MasterPage(optionSelected.Type);
				// The App keeps this reference as its current master page.
				app.masterPage = masterPage;

				// On iOS the master menu is hidden before the page is shown.
				if (Device.RuntimePlatform == Device.iOS)
				{
					masterPage.setMenuVisibility (false);
				}

				await Navigation.PushModalAsync (masterPage);
			}
		}

        private async void Handle_Clicked(object sender, EventArgs e)
        {
			await Navigation.PushAsync (new Connection(){ shouldDisplayAd = this.shouldDisplayAd});
        }

        private async void displayAd()
        {
            // Only one of the two pages is shown per call, and the consent page comes first until
            // DidShowConsent is set.
            if (!(Xamarin.Forms.Application.Current as App).DidShowConsent)
            {
                await Navigation.PushModalAsync(new ConsentPage());

            }
            else
            {
                await Navigation.PushModalAsync(new InterstitialPage());
            }

        }
	}

    public class AdControlView : View { }
}
