using System;
using System.IO;
using sollaza.Helpers;
using sollaza.Interfaces;
using sollaza.Resx;
using Xamarin.Forms;

namespace sollaza
{
    /// <summary>
    /// The three ways to the rules of golf: the official rules app, the e-book copied to the phone
    /// at start (MyDocuments/rules.epub) and the hard card, with the addresses the app parameters
    /// gave.
    /// </summary>
    public class RulesViewerSelection : ContentPage
    {
        public RulesViewerSelection()
        {
            Title = AppResources.golfsrulesTitle;

            var officialApp = new Button { Text = AppResources.accessOfficialRandaApp };
            officialApp.Clicked += async (s, e) =>
                await DependencyService.Get<IOpenApp>().LaunchApp(SettingsPlugin.RulesAndroidUrl, SettingsPlugin.RulesAndroidKey);

            var embeddedRules = new Button { Text = AppResources.accessEmbeddedRules };
            embeddedRules.Clicked += async (s, e) =>
            {
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "rules.epub");
                if (File.Exists(path))
                    Device.OpenUri(new Uri(path));
                else
                    await DisplayAlert(AppResources.warning, AppResources.errorRetrievingRules, AppResources.ok);
            };

            var hardCard = new Button { Text = SettingsPlugin.HardCardText };
            hardCard.Clicked += (s, e) =>
            {
                if (!string.IsNullOrEmpty(SettingsPlugin.HardCardURL))
                    Device.OpenUri(new Uri(SettingsPlugin.HardCardURL));
            };

            Content = new StackLayout { Padding = 20, Spacing = 15, Children = { officialApp, embeddedRules, hardCard } };
        }
    }
}
