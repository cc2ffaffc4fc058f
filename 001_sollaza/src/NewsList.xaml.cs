/*
 * Shows a news feed whose layout depends on network connectivity. OnAppearing shows exactly one of
 * three areas (not connected, connected, empty list) and loads news when online, and a
 * connectivity change runs it again. ReadNewsListAsync picks a feed based on the app's user state,
 * keeps the full models in mList, and binds a simplified copy with an ad marker to the list view.
 * Tapping an item finds its full model in mList by id and opens its url.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using sollaza.Services;
using sollaza.Models;
using Xamarin.Forms;
using Plugin.Connectivity;
using sollaza.Util;

namespace sollaza
{
	public partial class NewsList : ContentPage
	{
		/// <summary>
		/// The models from the most recent load; getNewsById searches this list when an item is
		/// tapped.
		/// </summary>
		List<NewsModel> mList;

        async void Handle_Clicked(object sender, System.EventArgs e)
        {
            
            await Navigation.PushAsync(new Connection(null));
            
        }


        /// <summary>
        /// Pull-to-refresh reloads the list; ReadNewsListAsync clears IsRefreshing when it
        /// finishes.
        /// </summary>
        async void Handle_Refreshing(object sender, EventArgs e)
        {
            await ReadNewsListAsync();
        }

        async void Handle_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {                  
                if(e.Item == null) return;

            // The ad marker has a null id, so tapping it does nothing.
            if (e.Item as NewsSimplifiedItem != null && (e.Item as NewsSimplifiedItem).id != null)
            {
                NewsSimplifiedItem simplifiedItem = (e.Item as NewsSimplifiedItem);
                NewsModel newsItem = getNewsById(simplifiedItem.id);

                new NewsDetail(newsItem);

                //OpenUri
                 Device.OpenUri(new Uri(newsItem.url));
            }
        }


        public NewsList()
        {
            InitializeComponent();
            CrossConnectivity.Current.ConnectivityChanged += Current_ConnectivityChanged;

            //initially, all areas are hidden
            notConnectedArea.IsVisible = false;
            emptyListArea.IsVisible = false;
            connectedArea.IsVisible = false;

        }

        //WHEN THE CONNEXION IS UPDATED
        void Current_ConnectivityChanged(object sender, Plugin.Connectivity.Abstractions.ConnectivityChangedEventArgs e)
        {
            // Runs the same area switching and reload that happen when the page appears.
            OnAppearing();
        }



        protected async override void OnAppearing()
        {
           
            
            base.OnAppearing();
            // Each branch hides two areas and shows one, so only one area is ever visible.
            if (CrossConnectivity.Current.IsConnected)
            {
                notConnectedArea.IsVisible = false;
                emptyListArea.IsVisible = false;
                connectedArea.IsVisible = true;
                await ReadNewsListAsync();
            }
            else
            {
                connectedArea.IsVisible = false;
                emptyListArea.IsVisible = false;
                notConnectedArea.IsVisible = true;
            }
        }


        /// <summary>
        /// Linear search through mList that returns the first model whose id compares equal
        /// (culture-sensitive String.Compare), or null if none matches.
        /// </summary>
        protected NewsModel getNewsById(string id)
        {
            foreach (var i in mList)
            {
                if (0 == String.Compare(i.id, id))
                {
                    return i;
                }
            }
            return null;
        }


       
        List<NewsSimplifiedItem> createSimplifiedList()
        {
            List<NewsSimplifiedItem> newList = new List<NewsSimplifiedItem>();
            if (mList != null)
            {
                String format = DateTimeHelper.GetDateTimeFormat();
                        // Null models are skipped, and a model whose conversion throws is silently
                        // dropped by the empty catch.
                        foreach (var i in mList)
                        {
                            try
                            {
                                if (i != null)
                                {
                                    NewsSimplifiedItem item = new NewsSimplifiedItem
                                    {
                                        id = i.id,
                                        name = StringHelper.DecodeHtml(i.name),
                                        mobileImageUrl = i.thumbnailImageUrl,
                                        publicationDate = DateTimeHelper.GetFormattedDateTimeForStringDateTime(i.publicationDate, format),
                                        isAdItem=false
                                    };

                                    newList.Add(item);
                                }
                            }
                            catch { }
                        }
            }
            //we add a non empty item after a position, corresponding to adMob Item
            if(newList.Count>2)
            newList.Insert(3, new NewsSimplifiedItem { id=null , name = null, mobileImageUrl = null, publicationDate = null ,isAdItem=true});

            // The ad marker goes at index 3 only when there are more than two real items: with 3
            // items it becomes the 4th and last entry, with 10 it sits between the 3rd and 4th,
            // and with 2 or fewer nothing is added, so an empty feed stays empty.
            return newList;
        }


        private async Task ReadNewsListAsync()
        {
            loadingInex.IsVisible = true;    
            loadingInex.IsRunning = true;

            App a = Application.Current as App;
            List<NewsModel> n = new List<NewsModel>();
            // A signed-in user gets the configured feed when appParameters provides one and
            // getNews(1) otherwise, while an anonymous user gets getNews(0).
            if (a.isUserConnected)
            {
                //read News for userConnected
                if (a.appParameters!=null && a.appParameters.sollaza_rssfeed!=null)
                n = await new NewsRestClient().getNewsForConnectedUSer(a.appParameters.sollaza_rssfeed);
                else
                 n = await new NewsRestClient().getNews(1);
            }
            else
            {
                n = await new NewsRestClient().getNews(0);
            }
            mList = n;
            List<NewsSimplifiedItem> newList = createSimplifiedList();
            NewsListView.ItemsSource = newList;
            NewsListView.IsRefreshing = false;
            loadingInex.IsRunning = false;

            loadingInex.IsVisible = false;

            // A count of zero means no real items, because the ad marker is only added after more
            // than two; otherwise the areas set by OnAppearing stay as they are.
            if (newList.Count == 0)
            {
                notConnectedArea.IsVisible = false;
                connectedArea.IsVisible = false;
                emptyListArea.IsVisible = true;
            }
        }


    }
}
