/*
 * Shows one news item on a page. The constructor copies the item's name, thumbnail and formatted
 * publication date into read-only properties, and builds an HTML document for a web view with
 * sizes chosen per platform. OnAppearing makes the page its own binding context so bindings can
 * read those properties. Link taps in the web view whose URL contains the endpoint text go to the
 * system instead of loading in the view. A button pushes a Connection page.
 */
using Xamarin.Forms;

using sollaza.Models;
using sollaza.Util;
using System;
using System.Net;

namespace sollaza
{
    public partial class NewsDetail : ContentPage
    {
        void Handle_Navigating (object sender, WebNavigatingEventArgs e)
        {
            // Only URLs containing UrlHelper.URL_ENDPOINT are intercepted; other navigations, and
            // events with no URL, go ahead inside the web view.
            if (e != null 
                && e.Url != null 
                && e.Url.Contains(UrlHelper.URL_ENDPOINT))
            {
                try
                {
                    // If Uri cannot parse the URL, it throws; the empty catch swallows that, and
                    // the navigation is still cancelled below.
                    Device.OpenUri(new Uri(e.Url));
                } catch
                {
                }
            // Cancelling keeps the web view on the generated article HTML.
            e.Cancel = true;
            }
        }

        async void Handle_Clicked (object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new Connection(null));
        }

        public HtmlWebViewSource News { get; }
        public string Title { get; }
        public string Thumbnail { get; }
        public string PubDate { get; }

        public NewsDetail(NewsModel item)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            string dateFormat = DateTimeHelper.GetDateTimeFormat();
            Title = item.name;
            Thumbnail = item.thumbnailImageUrl;
            PubDate = DateTimeHelper.GetFormattedDateTimeForStringDateTime(item.publicationDate, dateFormat);

            // iOS uses larger pixel values: padding 70px vs 15px, title 70px vs 26px, subtitle
            // 46px vs 18px.
            string topPadding = (Device.RuntimePlatform == Device.iOS) ? "70px" : "15px";
            string titleFontSize = (Device.RuntimePlatform == Device.iOS) ? "70px" : "26px";
            string subtitleFontSize = (Device.RuntimePlatform == Device.iOS) ? "46px" : "18px";
            var html = new HtmlWebViewSource();

            // Encoding the values that go into attributes and text keeps quotes or angle brackets
            // from breaking the markup.
            string encodedUrl = WebUtility.HtmlEncode(item.url);
            string encodedThumbnail = WebUtility.HtmlEncode(item.thumbnailImageUrl);
            string encodedTitle = WebUtility.HtmlEncode(Title);
            string encodedPubDate = WebUtility.HtmlEncode(PubDate);

            html.Html = @"<html><head><style> img { max-width: 100%;}</style></head><body style=""width:100%;"">" ;
            // Both the thumbnail and the title link to item.url, so tapping either one goes
            // through Handle_Navigating.
            html.Html += @"<a href=""" + encodedUrl + @""" style=""text-decoration:none;font-family: 'Arial';""><img src=""" + encodedThumbnail + @""" width=""100%"" ""/></a>";
            html.Html += @"<div style=""padding:" + topPadding + @";"">";
            html.Html += @"<h1> <a href=""" + encodedUrl + @""" style=""margin-top:-10; text-decoration:none; color:#003666; font-size:" + titleFontSize + @";font-family: 'Arial';"">" + encodedTitle + @"</a></h1>";
            html.Html += @"<h5 style=""color:#757575; font-size:" + subtitleFontSize +@";"">"+ encodedPubDate + @"</h5>";
            html.Html += @"<div style=""font-size:" + subtitleFontSize +@"; font-family: 'Arial';"">";
            // item.content is inserted without encoding, so its own HTML tags render inside the
            // styled div.
            html.Html += item.content;
            html.Html += @"</div>";
            html.Html += @"</div></body></html>";
            News = html;
        }

        protected override void OnAppearing()
        {
            // Runs each time the page appears.
            base.BindingContext = this;
        }
    }
}
