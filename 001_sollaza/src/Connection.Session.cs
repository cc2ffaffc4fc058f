/*
 * Handles sign-in, sign-out, the user list and the signed-in user's header on the connection page,
 * with the App instance's user fields as shared state. Login checks both entries and network
 * access before calling connect, keeps the loading indicator on while that call runs, and then
 * passes the RequestResult to HandleConnectionReturn. Logout asks for confirmation through the
 * app's main page before LogoutHelper.Logout runs and the grid is hidden. SessionVisibiltyAsync
 * reads the current user fields from App, fills the labels and downloads the user photo into the
 * logo.
 */
using sollaza.Util;
using Plugin.Connectivity;
using sollaza.Models;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using sollaza.Resx;
using System.Net;
using System.Net.NetworkInformation;
using System.IO;
using Microsoft.AppCenter.Analytics;

namespace sollaza
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Connection : ContentPage
    {
        #region CONNECTION
        /// <summary>
        /// The login entry is checked before the password, so if both are empty only the licence
        /// error shows. Each failed check returns before any network call.
        /// </summary>
        private async void ConnectionButton_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(LoginEntry.Text))
            {
                await DisplayAlert(AppResources.formularError, AppResources.licenceError, AppResources.ok);
                return;
            }
            if (string.IsNullOrWhiteSpace(PwdEntry.Text))
            {
                await DisplayAlert(AppResources.formularError, AppResources.passwdError, AppResources.ok);
                return;
            }
            // connectivityAvailable already shows its own alert, so this only needs to return.
            var isConnectivityAvailable = await connectivityAvailable();
            if (!isConnectivityAvailable) return;

            // The indicator is switched off before the result is handled, so it is hidden while
            // any alert from HandleConnectionReturn is shown.
            handleLoadingIndexVisibility(true);
            RequestResult result = await this.connect(LoginEntry.Text, PwdEntry.Text);
            handleLoadingIndexVisibility(false);
            await HandleConnectionReturn(result);
        }

        /// <summary>
        /// Reads the connectivity state once, warns the user when it is false, and returns that
        /// same value.
        /// </summary>
        async Task<bool> connectivityAvailable()
        {
            var isConnected = CrossConnectivity.Current.IsConnected;
            if (!isConnected)
            {
                await DisplayAlert(AppResources.warning, AppResources.noInternetCnxRetry, AppResources.ok);
            }
            return isConnected;
        }

        /// <summary>
        /// Does nothing when no user is connected. If the user cancels, the early return leaves the
        /// grid visible, so it is hidden only after a confirmed logout.
        /// </summary>
        async void LogoutButton_Clicked(object sender, EventArgs e)
        {
            App mApp = Application.Current as App;
            if (mApp.isUserConnected)
            {
                if (await mApp.MainPage.DisplayAlert(AppResources.logout, AppResources.logoutMsg, AppResources.yes, AppResources.cancelBtn))
                {
                    LogoutHelper.Logout();
                }
                else
                {
                    return;
                }
                UpdateGridVisibilty(false);
            }

        }
        #endregion CONNECTION

        #region USER LIST
        /// <summary>
        /// The count label shows the number of returned users, for example 3 users gives "3".
        /// </summary>
        async void LoadUserList()
        {
            var lisOfUsers = await this.entity.GetAllUsers();
            this.usersList.BindingContext = lisOfUsers;
            this.usersList.ItemsSource = lisOfUsers;
            this.usersList.RowHeight = 70;
            countLabel.Text = Convert.ToString(lisOfUsers.Count);
        }



        #endregion
        /// <summary>
        /// The outer catches swallow every exception, which matters because an async void method
        /// has no caller to receive them.
        /// </summary>
        private async void SessionVisibiltyAsync()
        {
            try
            {
                App mApp = Application.Current as App;
                UpdateGridVisibilty(mApp.isUserConnected);

                try
                {
                    // The fields are compared with string.Empty, so a null field still passes this
                    // check.
                    if (mApp.isUserConnected && mApp.currentUserName != string.Empty && mApp.currentUserLastName != string.Empty && mApp.currentUserLicence != string.Empty&&mApp.currentUserPhotoUrl!=string.Empty)
                    {
                        // Shows the first name, a space, then the last name in upper case.
                        connectedUsernameLabel.Text = mApp.currentUserName + " " + mApp.currentUserLastName.ToUpper();
                        connectedLicenceNumberLabel.Text = mApp.currentUserLicence;

                        try
                        {
                            // A new client is created and disposed for each fetch. Only a 200 OK
                            // replaces the logo, and any other status or exception leaves the
                            // previous image in place.
                            using (var client = new HttpClient())
                            using (var httpResponse = await client.GetAsync(mApp.currentUserPhotoUrl))
                            {
                                if (httpResponse.StatusCode == HttpStatusCode.OK)
                                {
                                    var image = await httpResponse.Content.ReadAsByteArrayAsync();
                                    // The downloaded bytes are captured, so the factory builds a
                                    // fresh stream each time the image source is opened.
                                    var img = ImageSource.FromStream(() => new MemoryStream(image));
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
                        // The labels are cleared, but the photo fetch below still runs. Any
                        // failure there is swallowed and leaves the logo unchanged.
                        connectedUsernameLabel.Text = string.Empty;
                        connectedLicenceNumberLabel.Text = string.Empty;
                        try
                        {
                            using (var client = new HttpClient())
                            using (var httpResponse = await client.GetAsync(mApp.currentUserPhotoUrl))
                            {
                                if (httpResponse.StatusCode == HttpStatusCode.OK)
                                {
                                    var image = await httpResponse.Content.ReadAsByteArrayAsync();
                                    var img = ImageSource.FromStream(() => new MemoryStream(image));
                                    logo.Source = img;
                                }
                            }
                        }
                        catch 
                        {
                        }
                    }

                }
                catch
                {

                }
            }
            catch 
            {
            }
        }
    }
}
