/*
 * Lists golfs from the local Golfs table, which is filled once from the web service. OnAppearing
 * either shows the current tab, installs, or shows the no-internet area. install clears the table,
 * stores all golfs behind a progress bar, then shows the tab. showTab rebuilds the whole list on
 * every tab change, search or refresh, and adds one ad row. A tap opens the golf's card modally
 * and passes forNewGame on.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Geolocator;
using sollaza.Models;
using sollaza.Persistence;
using sollaza.Resx;
using sollaza.Services;
using sollaza.Util;
using Xamarin.Forms;

namespace sollaza
{
    /// <summary>
    /// The golf list, installed once from the web service into the Golfs table, shown around the
    /// phone's position, as the member's favourites or by search. A tapped golf opens its card;
    /// forNewGame makes a tapped course start a friendly game.
    /// </summary>
    public partial class GolfsList : ContentPage
    {
        bool forNewGame;
        buttons currentTab = buttons.aroundMe;
        /// <summary>
        /// True for the whole install, so an OnAppearing or Reset that arrives mid-download returns
        /// at once.
        /// </summary>
        bool isInstalling;

        public GolfsList(bool forNewGame)
        {
            InitializeComponent();
            this.forNewGame = forNewGame;
            Title = forNewGame ? AppResources.newGameLabel : AppResources.golfs;
            selectCourseLabel.IsVisible = forNewGame;
            // Each connectivity change goes to App.ViewsCurrentConnectivityChanged along with this
            // page and the name "Golfs".
            CrossConnectivity.Current.ConnectivityChanged += (s, e) => (Application.Current as App).ViewsCurrentConnectivityChanged(s, e, this, pageName.Golfs.ToString());
        }

        public void outsideRefresh()
        {
            OnAppearing();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            App app = Application.Current as App;
            noInternetArea.IsVisible = false;

            // Installed shows the tab; not installed but online installs; offline clears the list.
            if (app.isGolfListInstalled)
            {
                showTab();
            }
            else if (CrossConnectivity.Current.IsConnected)
            {
                await install();
            }
            else
            {
                golfsListView.ItemsSource = null;
                noInternetArea.IsVisible = true;
            }
        }

        async System.Threading.Tasks.Task install()
        {
            if (isInstalling) return;
            isInstalling = true;
            installProgress.Progress = 0;
            installArea.IsVisible = true;

            // A row per club: an earlier, interrupted install is cleared first.
            await new GolfEntity().DeleteAll();
            // Progress is posted to the main thread and capped at 1, the ProgressBar's top, so a
            // report of 1.05 shows as 1.
            int result = await new GolfListInstallation().storeAllGolfs(p =>
                Device.BeginInvokeOnMainThread(() => installProgress.Progress = Math.Min(1, p)));

            installArea.IsVisible = false;
            isInstalling = false;
            // A result of 0 or less counts as a failure: the flag stays false, so the next
            // OnAppearing while online installs again.
            if (result > 0)
            {
                (Application.Current as App).isGolfListInstalled = true;
                showTab();
            }
            else
            {
                await DisplayAlert(AppResources.insufficientNetworkGolfList, AppResources.pleaseRefreshGolfList, AppResources.ok);
            }
        }

        void Handle_Tab(object sender, EventArgs e)
        {
            currentTab = sender == favoritesBtn ? buttons.myFavorites : sender == searchBtn ? buttons.search : buttons.aroundMe;
            showTab();
        }

        void Handle_Search(object sender, EventArgs e)
        {
            showTab();
        }

        async void showTab()
        {
            foreach (var b in new[] { aroundMeBtn, favoritesBtn, searchBtn })
            {
                bool selected = (b == aroundMeBtn && currentTab == buttons.aroundMe) || (b == favoritesBtn && currentTab == buttons.myFavorites)
                    || (b == searchBtn && currentTab == buttons.search);
                b.BackgroundColor = selected ? (Color)Application.Current.Resources["SecondaryBlue"] : (Color)Application.Current.Resources["BackgroundGrey"];
                b.TextColor = selected ? Color.White : (Color)Application.Current.Resources["PrincipalBlue"];
            }
            searchBar.IsVisible = currentTab == buttons.search;
            emptyLabel.IsVisible = false;

            // Each call reads the whole table again; a null result counts as an empty table.
            List<GolfTable> rows = await new GolfEntity().GetAllGolfs() ?? new List<GolfTable>();
            List<GolfInMemory> items;

            if (currentTab == buttons.myFavorites)
            {
                items = GolfInMemory.fromGolfTableList(GolfInMemory.searchByFavoriteId(rows));
                emptyLabel.Text = AppResources.noFavorites;
            }
            else if (currentTab == buttons.search)
            {
                string text = (searchBar.Text ?? string.Empty).Trim();
                // Matches when the club name, city, postal code or department contains the text,
                // ignoring case: "  lyon " trims to "lyon" and matches the city "Lyon". Empty text
                // gives no rows, not all of them.
                items = GolfInMemory.fromGolfTableList(rows.Where(g => text.Length > 0 && new[] { g.club_name, g.city, g.postal_code, g.dept_name }
                    .Any(v => v != null && v.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0)).ToList());
                emptyLabel.Text = AppResources.noElement;
            }
            else
            {
                // Only the cached last fix is used. When there is none, the page alerts, asks to
                // enable location and lists every golf unsorted.
                var position = await CrossGeolocator.Current.GetLastKnownLocationAsync();
                if (position == null)
                {
                    await DisplayAlert(AppResources.needLocation, AppResources.needToEnableGPS, AppResources.ok);
                    DependencyService.Get<ILocationInterface>()?.askEnableLocation();
                }
                else
                {
                    foreach (var g in rows)
                    {
                        // A null gps column becomes "null", which deserializes to null, and the
                        // row is skipped. lat and lon are read with a dot as the decimal
                        // separator.
                        var gps = JsonConvert.DeserializeObject<Gps>(g.gps ?? "null");
                        if (gps == null) continue;
                        g.dist = DistanceCalculation.haversineKm(position.Latitude, position.Longitude,
                            Convert.ToDouble(gps.lat, CultureInfo.InvariantCulture), Convert.ToDouble(gps.lon, CultureInfo.InvariantCulture));
                        g.distFromMe = g.dist + " km";
                    }
                }
                items = GolfInMemory.fromGolfTableList(rows);
                if (position != null)
                    items.Sort();
                emptyLabel.Text = AppResources.noElement;
            }

            emptyLabel.IsVisible = items.Count == 0;
            // The ad goes after the third golf when there are three or more, otherwise first: 2
            // golfs give ad, golf, golf. An empty list gets no ad.
            if (items.Count > 0)
                items.Insert(items.Count >= 3 ? 3 : 0, new GolfInMemory { isAdItem = true });
            golfsListView.ItemsSource = items;
        }

        void Handle_Refreshing(object sender, EventArgs e)
        {
            showTab();
            // showTab is not awaited, so the spinner stops at its first await, before the list is
            // rebuilt.
            golfsListView.IsRefreshing = false;
        }

        async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as GolfInMemory;
            if (item == null || item.isAdItem) return;

            // The full row is read again by club_id; if no row is found, no card opens.
            GolfTable golf = await new GolfEntity().getGolfById(item.club_id);
            if (golf != null)
                await Navigation.PushModalAsync(new NavigationPage(new GolfCard(golf, forNewGame)));
        }

        async void Handle_Reset(object sender, EventArgs e)
        {
            // Online, the flag is cleared and install empties and refills the table; offline, only
            // a warning shows. During an install, install returns at once.
            if (CrossConnectivity.Current.IsConnected)
            {
                (Application.Current as App).isGolfListInstalled = false;
                await install();
            }
            else
            {
                await DisplayAlert(AppResources.warning, AppResources.resetGolfInternetNeeded, AppResources.ok);
            }
        }
    }
}
