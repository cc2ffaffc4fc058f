/*
 * Hosts the app's side menu and swaps the detail page according to the entry the user picks. Each
 * menu entry carries a Type string that the selection handler maps to a page, to login or logout,
 * or to an external kiosk link. The constructor builds the menu and selects the entry whose Type
 * matches the given type. The login area (name, status, avatar) refreshes when the page appears,
 * and also when the menu opens or closes if the app's menuToUpdate flag is set. Every refresh
 * rebuilds the menu, so its labels follow the login state.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using sollaza.Models;
using sollaza.theme;
using sollaza.Resx;
using sollaza.Util;

namespace sollaza
{
	public partial class MasterPage : MasterDetailPage
	{
		/// <summary>
		/// Holds the array last built by updateMenuList; showMainView searches it by Type, so it
		/// must be filled before that lookup.
		/// </summary>
		MainMenuItem[] myItems;

		public MasterPage(string type)
		{
			InitializeComponent();
			MasterBehavior = MasterBehavior.SplitOnLandscape;

			showMainView(type);

			// App.menuToUpdate is a one-shot request: it is reset after the refresh, so later menu
			// toggles skip the refresh until the flag is set again.
			this.IsPresentedChanged +=
			(object sender, EventArgs e) =>
			{
				// On iOS, every change in menu presentation makes the main layout visible again.
				if (Device.RuntimePlatform == Device.iOS)
				{
					setMenuVisibility(true);
				}

				App app = Application.Current as App;
				if (app.menuToUpdate)
				{
					updateLoginArea();
					app.menuToUpdate = false;
				}
			};

			this.Appearing +=
			(object sender, EventArgs e) =>
			{
				updateLoginArea();
			};
		}

		/**
         * Menu items processing
         */
		async void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			MainMenuItem item = (e.SelectedItem as MainMenuItem);
			App currentApp = Application.Current as App;
			bool isUserLogged = currentApp.isUserConnected;

			// Clearing the selection at the end of this handler reports a null item, which this
			// check skips.
			if (e.SelectedItem != null)
			{
				// These strings must match the Type values set in updateMenuList; an unmatched
				// Type changes nothing but still closes the menu.
				if (item.Type.Equals("infos"))
				{
					Detail = new DefaultNavigation(new NewsList());
				}
				else if (item.Type.Equals("licence"))
				{
					Detail = new DefaultNavigation(new Licence());

				}
				else if (item.Type.Equals("mySpace"))
				{
					Detail = new DefaultNavigation(new MySpace());

				}
				else if (item.Type.Equals("friendlyGames"))
				{
					Detail = new DefaultNavigation(new MyFriendlyGamePage());
				}
				else if (item.Type.Equals("golfs"))
				{
					Detail = new DefaultNavigation(new GolfsList(false));
				}
				else if (item.Type.Equals("settings"))
				{
					Detail = new DefaultNavigation(new Settings());
				}
				else if (item.Type.Equals("rules"))
				{
					Detail = new DefaultNavigation(new RulesViewerSelection());
				}
				else if (item.Type.Equals("deconnection"))
				{
					// display the login screen
					if (!isUserLogged)
					{
						// When logged out, the login page is pushed onto the current detail
						// navigation instead of replacing the detail page.
						Detail.Navigation.PushAsync(new Connection(null));
					}
					else
					{
						// When logged in, logout happens only if the user confirms the alert.
						if (await currentApp.MainPage.DisplayAlert(AppResources.logout, AppResources.logoutMsg, AppResources.yes, AppResources.cancelBtn))
						{
							LogoutHelper.Logout();
						}
					}
				}
				else if (item.Type.Equals("news"))
				{
					if (isUserLogged)
					{
                        // The kiosk link opens only when the profile, its space, valid access and
                        // the URL are all present; any gap shows the reserved-service warning
                        // instead.
                        if ((currentApp.myProfil != null) && (currentApp.myProfil.mySpace != null) && (currentApp.myProfil.isValidUserAccess) && 
                            (currentApp.myProfil.mySpace.sollaza_kiosque != null)) 
						{
							try
							{
								// A malformed URI throws here; the exception is swallowed so the
								// menu still closes.
								Device.OpenUri(new Uri(currentApp.myProfil.mySpace.sollaza_kiosque));
							}
							catch (Exception)
							{
								// Nothing to do
							}
						}
						else
						{
							await DisplayAlert(AppResources.warning, AppResources.serviceReservedMsg, AppResources.ok);
						}
					}
					else
					{
						await DisplayAlert(AppResources.warning, AppResources.serviceReservedMsg, AppResources.ok);
					}					
				}
				// Closes the drawer and clears the selection, so the same entry can be tapped
				// again later.
				IsPresented = false;
				menuList.SelectedItem = null;
			}
		}

		/// <summary>
		/// Displays the interstitial page modally
		/// </summary>
		async void displayAd()
		{
			await Navigation.PushModalAsync(new InterstitialPage());
		}

		/**
         * Display main view
         */
		void showMainView(string type)
		{
			updateMenuList();
			// An unknown type yields null, which leaves no entry selected.
			menuList.SelectedItem = myItems.Where(x => x.Type.Equals(type)).FirstOrDefault();
		}

		/**
         * Update the menu items
         */
		void updateMenuList()
		{
			App app = Application.Current as App;

			// The array order is the display order. The first label depends on
			// isSollaZaAccessUser, and the last shows logout or login according to the connection
			// state.
			var myMenuItems = new[]
				{
				new MainMenuItem { Name = ((app.myProfil !=null) && app.myProfil.isSollaZaAccessUser ?  AppResources.mySollaZaAccess.ToUpper() : AppResources.myLicenceStr.ToUpper()), Icon="picto_blc_licence.png", Type = "licence" },
				new MainMenuItem { Name = AppResources.mySpaceStr.ToUpper(), Icon="picto_blc_golfeur_portrait_3.png", Type = "mySpace" },
				new MainMenuItem { Name = AppResources.myFriendlyParties.ToUpper(), Icon="picto_blc_partie_amicale_3.png", Type = "friendlyGames" },
				new MainMenuItem { Name = AppResources.golfsStr.ToUpper(), Icon="picto_blc_golf.png", Type = "golfs" },
				new MainMenuItem { Name = AppResources.golfsRulesStr.ToUpper(), Icon="picto_blc_rules.png", Type = "rules" },
				new MainMenuItem { Name = AppResources.infoStr.ToUpper(), Icon="picto_blc_information.png", Type = "infos" },
				new MainMenuItem { Name = AppResources.kiosk.ToUpper(), Icon="picto_blc_suivre_le_golf.png", Type = "news" },
				new MainMenuItem { Name = AppResources.settingsStr.ToUpper(), Icon="picto_blc_engrenage.png", Type = "settings" },
				new MainMenuItem { Name = (app.isUserConnected ? AppResources.logoutStr.ToUpper() : AppResources.loginStr.ToUpper()), Icon="picto_blc_connexion.png", Type = "deconnection" }
			};

			myItems = myMenuItems;
			menuList.ItemsSource = myMenuItems;
		}

		/**
         * Updates login area info
         */
		public async void updateLoginArea()
		{
			App app = Application.Current as App;

			// Details appear only when the user is connected and the first name, last name and
			// photo URL are all non-empty; otherwise the area is blanked and the logo hidden.
			if (app.isUserConnected && app.currentUserName != string.Empty &&
			   app.currentUserLastName != string.Empty &&
			   app.currentUserPhotoUrl != string.Empty)
			{
				// We change title and description
				userName.Text = app.currentUserName + " " + app.currentUserLastName.ToUpper();
                if ((app.myProfil != null) && (app.myProfil.myLicence != null) && (app.myProfil.myLicence.license_sex != null) && (app.myProfil.myLicence.license_sex != string.Empty))
                {
					// "M" gives the male status; any other non-empty value gives the female one.
					connectedStatus.Text = app.myProfil.myLicence.license_sex.Equals("M") ? AppResources.connectedStatusMale : AppResources.connectedStatusFemale;    
                }
                else 
                {
					connectedStatus.Text = "";
                }

				// Any request failure is swallowed, which leaves the logo visible with its
				// previous source.
				try
				{
					logo.IsVisible = true;

					// Load the avatar picture
					using (HttpClient resultClient = new HttpClient())
                    using (HttpResponseMessage response = await resultClient.GetAsync(app.currentUserPhotoUrl))
                    {
                        // A non-OK response leaves the logo unchanged.
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            byte[] bytesArray = await response.Content.ReadAsByteArrayAsync();
                            // Keeping the byte array lets the factory hand out a fresh stream each
                            // time the image is read.
                            ImageSource img = ImageSource.FromStream(() => new MemoryStream(bytesArray));
                            logo.Source = img;
                        }
                    }
				}
				catch
				{
				}
			}
			else
			{
				userName.Text = "";
				connectedStatus.Text = "";
				logo.IsVisible = false;
			}

			// Rebuilding replaces ItemsSource, which also drops any current selection.
			updateMenuList();
		}

		/// <summary>
		/// Sets the menu visibility.
		/// </summary>
		/// <param name="value">Value.</param>
		public void setMenuVisibility(bool value)
		{
			MainLayout.IsVisible = value;
		}
	}
}
