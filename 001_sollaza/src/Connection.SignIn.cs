/*
 * Signs a user in from the connection page, handles the outcome, deletes remembered users and
 * opens help links. OnUserTapped passes a saved user's licence and password to connect, then hands
 * the RequestResult to HandleConnectionReturn, which either leaves the page or shows an alert.
 * connect writes the session into the shared App instance (isUserConnected, currentUserLicence,
 * currentUSerPwd, myProfil), and OnDeleteUserClicked later compares against that state. The valid
 * field means 0 for success, -1 for a refusal the server explained, and -2 for anything else.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using sollaza.Persistence;
using Newtonsoft.Json;
using sollaza.Util;
using sollaza.Models;
using System.Net.Http;
using System.Net;
using Plugin.Connectivity;


namespace sollaza
{
    public partial class Connection : ContentPage
    {
        /************************************* Methode de connexion *****************************************/

        /***** Methode locale *****/

        public async Task<RequestResult> connect(String login, String pwd)
        {
            RequestResult result = null;
            HeaderSecurity encodage = new HeaderSecurity();
            // The security header is built from the raw password before the login is transformed.
            String header = encodage.generateHeaderForCnx(pwd);
            // The transformed licence number is used in the request and in everything stored or
            // set on the App afterwards.
            login = handleLicenceNumber(login);
            // Login and password are percent-escaped, so characters such as & or = cannot split
            // the form body into extra fields.
            String postData = "login=" + Uri.EscapeDataString(login) + "&pwd=" + Uri.EscapeDataString(pwd) + "&security=" + header;

            var request = new HttpRequestMessage(HttpMethod.Post, new Uri(Url)) { Content = new StringContent(postData, Encoding.UTF8, "application/x-www-form-urlencoded") };
            var response = await HttpClientHelper.sendRequestAsync(request);
            // The result defaults to -2 with the generic error, and a branch below overwrites it
            // only when both status and errno match. For example, a 401 with errno -3 keeps -2 and
            // the generic message.
            result = new RequestResult();
            result.error = Resx.AppResources.unexpectedConnectionError;
            result.valid = -2;

            try
            {
				App app = Xamarin.Forms.Application.Current as App;
				// When the response or its content is missing, or the status is not positive,
				// parsing is skipped and the -2 default is returned.
				if (response != null && response.Content != null && response.StatusCode > 0)
				{
					var content = response.Content.ReadAsStringAsync().Result;
					// The same LoggedUser shape is read for success and error replies, and errors
					// carry their errno in it. If deserialization gives null, the -2 default
					// stays.
					LoggedUser logged = JsonConvert.DeserializeObject<LoggedUser>(content);

					if (logged != null)
					{

						HttpStatusCode rc = response.StatusCode;

						if (rc.Equals(HttpStatusCode.OK /* 200 */))
						{
							// The session goes onto the shared App first, so code run by the steps
							// below can already see the signed-in licence.
							app.isUserConnected = true;
							app.currentUserLicence = login;
							app.currentUSerPwd = pwd;

							UserTable user = new UserTable();
							user.num_licence = login;
							user.password = pwd;
							user.isPwdStored = true;

							user.lastName = logged.lastname;
							user.firstName = logged.firstname;
							user.lastidxoff = logged.lastidxoff;

							// Only with the memorize switch on is the user written to the local
							// table. The sign-in itself succeeds either way.
							if (switchMemorize.IsToggled)
							{
								UserEntity userEntity = new UserEntity();
								userEntity.addUser(user);
							}

							// The profile load is awaited before the menu is flagged for update
							// and the personal space is fetched.
							sollaza.Utils.NotificationHelper.SubscribeToTopic(user.num_licence);
							app.myProfil = new MyProfil();
                            await app.myProfil.loadMyProfil();

                            app.menuToUpdate = true;
							app.FetchMySpace();
							
							// MAJ de la gridview cnx status
							updateConnectedUserData();

							// Success is recorded last, so an exception in any earlier step leaves
							// -2 and reaches the catch.
							result.error = "";
							result.valid = 0;
						}
						else if (rc.Equals(System.Net.HttpStatusCode.BadRequest /* 400 */))
						{
							// Status and errno pairs are 400/-1, 401/-4, 403/-5, 404/-3 and
							// 412/-2. 401 and 404 share the bad-credentials text.
							// HandleConnectionReturn recognises the 403 case by this exact message
							// string.
							if (logged.errno == -1)
							{
								result.valid = -1;
								result.error = Resx.AppResources.connectionErrorUserBadRequest;
							}
						}
						else if (rc.Equals(System.Net.HttpStatusCode.Unauthorized /* 401 */))
						{
							if (logged.errno == -4)
							{
								result.valid = -1;
								result.error = Resx.AppResources.connectionErrorBadCredentials;
							}
						}
						else if (rc.Equals(System.Net.HttpStatusCode.Forbidden /* 403 */))
						{
							if (logged.errno == -5)
							{
								result.valid = -1;
								result.error = Resx.AppResources.connectionErrorLicenceExpired;
							}
						}
						else if (rc.Equals(System.Net.HttpStatusCode.NotFound /* 404 */))
						{
							if (logged.errno == -3)
							{
								result.valid = -1;
								result.error = Resx.AppResources.connectionErrorBadCredentials;
							}
						}
						else if (rc.Equals(System.Net.HttpStatusCode.PreconditionFailed /* 412 */))
						{
							if (logged.errno == -2)
							{
								result.valid = -1;
								result.error = Resx.AppResources.connectionErrorAccessDenied;
							}
						}
					}
				}
				app = null;
            }
            catch
            {
                // A failure once this sign-in was accepted undoes it, as the failure result says.
                App app = Xamarin.Forms.Application.Current as App;
                // The flag is cleared only when the session belongs to this login, so a failed
                // attempt for another licence leaves an existing session alone.
                if (app.isUserConnected && login.Equals(app.currentUserLicence))
                    app.isUserConnected = false;
            }

            return result;
        }

        /// <summary>
        /// Always returns 0. Callers await it only to sequence the UI, not to read a status.
        /// </summary>
        async Task<int> HandleConnectionReturn(RequestResult res)
        {
            try
            {
                if (res.valid == 0)
                {
                    // if connection is ok, redirect to the first tab
                    await Navigation.PopAsync(true);
                    return 0;
                }
                else if (res.valid == -1 || res.valid == -2)
                {
                    //unabale to connect
                    if (res.error.Equals(Resx.AppResources.connectionErrorLicenceExpired))
                    {
                        var answer = await DisplayAlert(Resx.AppResources.warning, res.error, Resx.AppResources.yes, Resx.AppResources.no);
                        if (answer)
                        {
                            // renvoyer vers désinscription
                            bool bErr = false;
                            try
                            {
                                App app = Xamarin.Forms.Application.Current as App;

                                // The renewal page opens externally only when app parameters are
                                // loaded and contain a renew URL. Otherwise a generic error is
                                // shown.
                                if (app.appParameters != null && app.appParameters.default_renew_url != null)
                                {
                                    Device.OpenUri(new Uri(app.appParameters.default_renew_url));
                                }
                                else
                                {
                                    //Si pas de link on affiche une erreur générique
                                    await DisplayAlert(Resx.AppResources.warning, Resx.AppResources.unexpedErrorTryAgain, Resx.AppResources.ok);
                                }
							}
							catch
							{
								// The failure is only recorded here, and the alert is shown after
								// the try block ends.
								bErr = true;
							}
							
							if (bErr)
							{
								await DisplayAlert(Resx.AppResources.warning, Resx.AppResources.unexpedErrorTryAgain, Resx.AppResources.ok);
							}
                        }
                    }
                    else
                    {
                        await DisplayAlert(Resx.AppResources.warning, res.error, Resx.AppResources.ok);
                    }
                }

                return 0;

            }
            catch (Exception e)
            {
                // Exceptions from navigation or from the alerts above end up here as the generic
                // retry message.
                await DisplayAlert(Resx.AppResources.warning, Resx.AppResources.unexpedErrorTryAgain, Resx.AppResources.ok);
                return 0;
            }

        }

        private async void OnUserTapped(object sender, ItemTappedEventArgs e)
        {
            // A tap signs in with the credentials stored in the tapped row. Nothing happens when
            // connectivityAvailable reports no network.
            if (e.Item != null)
            {
                if (await connectivityAvailable())
                {
                    UserTable user = e.Item as UserTable;

                    // The loading indicator covers only the network call. It is hidden before any
                    // alert or navigation.
                    handleLoadingIndexVisibility(true);
                    RequestResult res = await connect(user.num_licence, user.password);
                    handleLoadingIndexVisibility(false);

                    await HandleConnectionReturn(res);
                }
            }
        }

        // Gestion des ajout/supression d'un utilisateur

		async void OnDeleteUserClicked(object sender=null, System.EventArgs e=null)
        {
            try
            {
				// The sender is the context MenuItem, whose CommandParameter carries the UserTable
				// row. With the default null sender, the method does nothing.
				if (sender != null)
				{
					MenuItem mi = (MenuItem)sender;
					UserTable user = (UserTable)mi.CommandParameter;

					if (user != null)
					{
						var del = await DisplayAlert(Resx.AppResources.confirmationRequest, Resx.AppResources.userDeletionConfirmationRemove, Resx.AppResources.yes, Resx.AppResources.no);

						if (del)
						{
                            // deleteUser returns a count of removed rows, and a count of 0 means
                            // nothing matched the licence.
                            int result = await new UserEntity().deleteUser(user.num_licence);

                            if (result > 0)
							{
								updateUsersListView();
								App app = Xamarin.Forms.Application.Current as App;
								// si l'utilisateur courant est logué on déconnecte
								if (app.isUserConnected == true && user.num_licence.Equals(app.currentUserLicence))
								{
									LogoutHelper.Logout();
								}
								// si l'utilisateur courant est logué on met a jour la grid de cnx
								if (user.num_licence.Equals(app.currentUserLicence))
								{
									UpdateGridVisibilty(false);
								}
							}
							else
							{
								await DisplayAlert(Resx.AppResources.warning, Resx.AppResources.unexpedErrorTryAgain, Resx.AppResources.ok);
							}
						}	
					}
				}
            }
			catch (Exception err)
			{
				await DisplayAlert(Resx.AppResources.warning, Resx.AppResources.unexpedErrorTryAgain, Resx.AppResources.ok);
			}
		}

        private async void OnForgotHelpClicked(object sender, EventArgs e)
        {
            // The returned string is the label the user picked, so it is matched against the same
            // resource strings. Dismissing the sheet can give null.
            var action = await DisplayActionSheet(Resx.AppResources.yourChoice, null, Resx.AppResources.cancelBtn, Resx.AppResources.helpConnectionForgotPassword, Resx.AppResources.helpConnectionForgotLicense, Resx.AppResources.helpConnectionNewAccount);
            bool urlFound = false;
            string url = String.Empty;
            // Affiche l'url pour le mdp perdu en mode externe
            App app = Xamarin.Forms.Application.Current as App;
            // Each link needs app parameters loaded and its own URL set. If parameters exist but
            // the chosen URL is null, nothing happens.
            if (action == Resx.AppResources.helpConnectionForgotPassword
                && app.appParameters != null && app.appParameters.lost_password_url != null)
            {
                urlFound = true;
                url = app.appParameters.lost_password_url;
            }
            else if (action == Resx.AppResources.helpConnectionForgotLicense
                && app.appParameters != null && app.appParameters.lost_license_url != null)
            {
                urlFound = true;
                url = app.appParameters.lost_license_url;
            }
            else if (action == Resx.AppResources.helpConnectionNewAccount
                && app.appParameters != null && app.appParameters.lost_new_account_url != null)
            {
                urlFound = true;
                url = app.appParameters.lost_new_account_url;
            }

            if (urlFound)
            {
                // The link opens in an external browser only while the device reports a
                // connection. Otherwise the user is asked to check the internet.
                if (url != null && CrossConnectivity.Current.IsConnected)
                {
                    Device.OpenUri(new Uri(url));
                }
                else
                {
                    await DisplayAlert(Resx.AppResources.warning, Resx.AppResources.checkInternetConn, Resx.AppResources.ok);
                }
            }
            else if (action != null && action != Resx.AppResources.cancelBtn && app.appParameters == null)
            {
                // soit on a pas le netus, soit on recharge les infos
                app.FetchAppParameters();
                await DisplayAlert(Resx.AppResources.warning, Resx.AppResources.checkInternetConn, Resx.AppResources.ok);
            }
        }
    }
}
