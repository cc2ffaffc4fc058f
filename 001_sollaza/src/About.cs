/*
 * Builds a page with the app name in the PrincipalBlue resource colour, the version the Version
 * plugin reports, and a button that opens the legal notice.
 */
using System;
using sollaza.Resx;
using Version.Plugin;
using Xamarin.Forms;

namespace sollaza
{
    /// <summary>
    /// The app's version, and the way to the legal notice.
    /// </summary>
    public class About : ContentPage
    {
        public About()
        {
            Title = AppResources.about;

            var legalsButton = new Button { Text = AppResources.legals1 };
            // PushAsync needs this page to sit inside a NavigationPage; pushed globally,
            // Xamarin.Forms on Android throws.
            legalsButton.Clicked += async (s, e) => await Navigation.PushAsync(new Legals());

            Content = new StackLayout
            {
                Padding = 20,
                Spacing = 15,
                Children =
                {
                    new Label { Text = "SollaZa", FontSize = 22, TextColor = (Color)Application.Current.Resources["PrincipalBlue"] },
                    new Label { Text = "Version " + CrossVersion.Current.Version },
                    legalsButton
                }
            };
        }
    }
}
