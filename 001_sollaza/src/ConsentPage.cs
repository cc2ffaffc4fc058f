using System;
using sollaza.Resx;
using Xamarin.Forms;

namespace sollaza
{
    /// <summary>
    /// Shown once, modally, over the home menu: the legal notice (the Legals page's web view, links
    /// opening outside) and a button that records the consent.
    /// </summary>
    public class ConsentPage : ContentPage
    {
        public ConsentPage()
        {
            var legals = new Legals();
            View notice = legals.Content;
            legals.Content = null;
            notice.VerticalOptions = LayoutOptions.FillAndExpand;

            var okButton = new Button
            {
                Text = AppResources.ok,
                BackgroundColor = (Color)Application.Current.Resources["GreenConnexionButton"],
                TextColor = Color.White
            };
            okButton.Clicked += async (s, e) =>
            {
                (Application.Current as App).DidShowConsent = true;
                await Navigation.PopModalAsync();
            };

            Content = new StackLayout { Padding = 10, Children = { notice, okButton } };
        }
    }
}
