/*
 * Lists the signed-in user's friendly golf games and lets them open, delete or start one. Each
 * time the page appears it sets which notice area is shown, from sign-in, network and licence
 * state, then rebuilds the list from the app profile's cached games with one ad row added.
 * Refreshing pulls the games again from the server before rebuilding. Tapping a game loads its
 * details and course through REST clients before navigating, and deleting removes it on the server
 * first, then from the profile cache and the visible list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using sollaza.Models;

namespace sollaza
{
	public partial class MyFriendlyGamePage : ContentPage
	{
		/// <summary>
		/// Replaced by a new collection on every displayList call, so OnDelete removes from
		/// whichever list is currently bound to the ListView.
		/// </summary>
		public ObservableCollection<MyFriendlyGamesListItem> listItems;

		//Handle_Clicked:Part qui gere le click du bouton "Acces"
		async void Handle_Clicked(object sender, EventArgs e)
		{
			await Navigation.PushAsync(new Connection(null)); //NavigationPage wil be added in NavigationStack else GotIt button does not work
		}

		//Handle_Actions:Part qui gere le click de la bouton "Actions"
		async void Handle_Actions(object sender, EventArgs e)
		{		
				App app = Application.Current as App;
				// Both a connected flag and a loaded profile are required; otherwise only a
				// warning is shown.
				if (app.isUserConnected && app.myProfil!=null)
				{
					try
					{
						// The action sheet returns the tapped button's text, so the choice is
						// found by comparing against the localized label; Cancel returns its own
						// label and does nothing.
						var action = await this.DisplayActionSheet(sollaza.Resx.AppResources.yourChoice, null, sollaza.Resx.AppResources.cancelBtn, sollaza.Resx.AppResources.newScoreCard);
						if (action == sollaza.Resx.AppResources.newScoreCard)
						{
							await Navigation.PushAsync(new GolfsList(true));
						}
					}
					catch { }
				}
				else
				{
					await DisplayAlert(sollaza.Resx.AppResources.warning, sollaza.Resx.AppResources.serviceReservedMsg, sollaza.Resx.AppResources.ok);
				}
		}

		/// <summary>
		/// Lets other code rerun the OnAppearing steps, updating the notice areas and rebuilding
		/// the list, without the page being shown again.
		/// </summary>
		public void outsideRefresh()
		{
			OnAppearing();
		}

		public MyFriendlyGamePage()
		{

			InitializeComponent();
			// The handler keeps a reference to this page and passes it with the page name, so the
			// app can react to network changes on its behalf.
			CrossConnectivity.Current.ConnectivityChanged += (sender, e) => (Application.Current as App).ViewsCurrentConnectivityChanged(sender, e, this, pageName.MyFriendlyGamePage.ToString());
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Notice areas are updated before the list is rebuilt; both read the same App state.
			HandleElementsVisibility();
			displayList();
		}

		//HandleElementsVisibility:Mise a jour de l'affichage en fonction de la connexion, du reseau et de la licence
		void HandleElementsVisibility()
		{
			App app = Application.Current as App;

			// Checks run in order, sign-in, network, then licence, so at most one notice is shown;
			// for example, a signed-in user who is offline sees only the no-internet area,
			// whatever the licence.
			if (app.isUserConnected && app.myProfil!=null)
			{
				if (CrossConnectivity.Current.IsConnected)
				{
					if(app.myProfil.isValidUserAccess)
					{
					notConnectedArea.IsVisible = false;
					noInternetArea.IsVisible = false;
					needValidLicenseArea.IsVisible = false;
					}else{
					needValidLicenseArea.IsVisible = true;
					notConnectedArea.IsVisible = false;
					noInternetArea.IsVisible = false;
					}
				}else{
					noInternetArea.IsVisible = true;
					notConnectedArea.IsVisible = false;
					needValidLicenseArea.IsVisible = false;
				}
			}else{
				notConnectedArea.IsVisible = true;
				noInternetArea.IsVisible = false;
				needValidLicenseArea.IsVisible = false;
			}
			
		}

		private void displayList()
		{
			App app = Application.Current as App;
			// When there is no profile, this new list is never bound, and the ListView keeps
			// showing its previous items.
			listItems = new ObservableCollection<sollaza.Models.MyFriendlyGamesListItem>();

            if (app.myProfil != null)
            {
                if (app.myProfil.myFriendlyGames != null)
                { 
                    var myScoreCardList = new ObservableCollection<sollaza.Models.FriendlyGames>(app.myProfil.myFriendlyGames);

                    if (myScoreCardList != null)
                    {
                        foreach (sollaza.Models.FriendlyGames scoreCard in myScoreCardList)
                        {
                            // An ehcp_type of "0" labels the row with the new-index text; any
                            // other value uses the level-played text.
                            listItems.Add(new sollaza.Models.MyFriendlyGamesListItem { course_name = scoreCard.course_name, club_shortname = scoreCard.club_shortname, game_date = scoreCard.game_date, idxLabel = scoreCard.ehcp_type == "0" ? sollaza.Resx.AppResources.newIndex : sollaza.Resx.AppResources.levelPlayed, ehcp = scoreCard.ehcp, gross = scoreCard.gross, net = scoreCard.net, friendlygame_id = scoreCard.friendlygame_id, club_id = scoreCard.club_id, course_id = scoreCard.course_id, isAdItem = false });
                        }

					//Emplacement pub native
					if (listItems.Count >= 3)
					     listItems.Insert(3, new MyFriendlyGamesListItem() { isAdItem = true });
					else if (listItems.Count < 3)
						 listItems.Insert(0, new MyFriendlyGamesListItem() { isAdItem = true });
                    }
                }else{
					listItems.Add(new sollaza.Models.MyFriendlyGamesListItem() { isAdItem = true });
				}
				myResultsListView.ItemsSource = listItems;
            	// Every branch above adds the ad row, so only the game rows are counted.
            	noFriendlyGameArea.IsVisible = listItems.Count(item => !item.isAdItem) == 0;
            }
           
		}

		async void Handle_Refreshing(object sender, EventArgs e)
		{

			// When offline nothing is fetched, but the spinner is still stopped below.
			if (CrossConnectivity.Current.IsConnected)
			{
					await (Application.Current as App).myProfil.updateFriendlyGames() ;
					displayList();
			}
			myResultsListView.IsRefreshing = false;
		}

		async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			
				if (e.Item == null)
					return;

				if (CrossConnectivity.Current.IsConnected)
				{
					try
					{
							var selectedFriendlyGame = e.Item as sollaza.Models.MyFriendlyGamesListItem;

							if (selectedFriendlyGame != null) 
							{
								// Fetches the game by id and uses only the first result; an empty
								// result shows the unable-to-load alert.
								var mygame = await new sollaza.Services.FriendlyGamesRestClient().getMyFriendlyGames(selectedFriendlyGame.friendlygame_id);
								var selectedGame = mygame.FirstOrDefault();

								if (selectedGame != null)
								{
                                    var lstCourse = await new sollaza.Services.CoursesRestClient().getCoursesByClubId(selectedFriendlyGame.club_id);

									int courseIdAsInt = 0;

                                    // A course_id that does not parse, or parses to zero or less,
                                    // skips navigation with no alert, though both REST calls have
                                    // already run.
                                    int.TryParse(selectedFriendlyGame.course_id, out courseIdAsInt);

									if (courseIdAsInt > 0)
									{
										// The course is matched by comparing course_id as strings,
										// not as the parsed number.
										var selectedCourse = lstCourse.FirstOrDefault(x => x.course_id.Equals(selectedFriendlyGame.course_id));
										if (selectedCourse != null)
										{
											await Navigation.PushAsync(new FriendlyParty(selectedCourse, selectedGame));
										}
										else
											await DisplayAlert(sollaza.Resx.AppResources.warning, sollaza.Resx.AppResources.unexpedErrorTryAgain, sollaza.Resx.AppResources.ok);
									}
								}
								else
									await DisplayAlert(sollaza.Resx.AppResources.warning, sollaza.Resx.AppResources.unableToLoad, sollaza.Resx.AppResources.ok);

							}
							else
								await DisplayAlert(sollaza.Resx.AppResources.warning, sollaza.Resx.AppResources.unableToLoad, sollaza.Resx.AppResources.ok);
					}
					catch (Exception ex)
					{
						// Any exception from the REST calls or the navigation leaves the page as it
						// is, with the loading error shown.
						await DisplayAlert(sollaza.Resx.AppResources.warning, sollaza.Resx.AppResources.unableToLoad, sollaza.Resx.AppResources.ok);
					}
				}
				else
                    await DisplayAlert(sollaza.Resx.AppResources.connectionError, sollaza.Resx.AppResources.noInternetCnxRetry, sollaza.Resx.AppResources.ok);
		}

		async void OnDelete(object sender, EventArgs e)
		{
				var menuItem = ((MenuItem)sender);

				try
				{
					var response = await DisplayAlert(sollaza.Resx.AppResources.confirmationRequest, sollaza.Resx.AppResources.friendlyGameConfirmationRemove, sollaza.Resx.AppResources.yes, sollaza.Resx.AppResources.no);

					if (response)
					{
						// The tapped row's list item is read from the menu item's
						// CommandParameter.
						var selectedFriendlyGame = (sollaza.Models.MyFriendlyGamesListItem)menuItem.CommandParameter;

						// Local data changes only after the server reports success; on failure the
						// cache and list are left as they were.
						var isUpdated = await new sollaza.Services.FriendlyGamesRestClient().removeFriendlyGame(selectedFriendlyGame.friendlygame_id);

						if (isUpdated)
						{
							App app = Application.Current as App;

							// The game is removed from the profile cache as well as the bound
							// list, so the next rebuild does not bring it back.
							var localItem = app.myProfil.myFriendlyGames.FindIndex(x => x.friendlygame_id.Equals(selectedFriendlyGame.friendlygame_id));
							app.myProfil.myFriendlyGames.RemoveAt(localItem);

							var myItem = listItems.Where(x => x.friendlygame_id.Equals(selectedFriendlyGame.friendlygame_id)).FirstOrDefault();

							if (myItem != null)
								listItems.Remove(myItem);
								
							if (app.myProfil != null)
								await app.myProfil.updateMySpace();
						}
						else
							await DisplayAlert(sollaza.Resx.AppResources.warning, sollaza.Resx.AppResources.unexpedErrorTryAgain, sollaza.Resx.AppResources.ok);
					}
				}
				catch (Exception ex)
				{
					// Any exception, from the confirmation through the server call to the space
					// update, ends in the same generic error alert.
					await DisplayAlert(sollaza.Resx.AppResources.warning, sollaza.Resx.AppResources.unexpedErrorTryAgain, sollaza.Resx.AppResources.ok);
				}
		}
	}
}
