using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Plugin.Connectivity;
using sollaza.Persistence;
using System.Threading.Tasks;
using sollaza.Messages;
using sollaza.Util;

namespace sollaza
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Connection : ContentPage
	{

        public NavigationPage currentNavPage;

		private readonly string Url = Util.UrlHelper.FormUrlLicensee(Util.UrlHelper.ACTION_AUTH, true);

        private UserEntity entity;

        /// <summary>
        /// The navigation page is optional; when given, it is recolored on appearing and passed on
        /// to the map page.
        /// </summary>
        public Connection(NavigationPage navpage = null)
		{
			InitializeComponent ();

            this.entity = new UserEntity();
            currentNavPage = navpage;

            handleLoadingIndexVisibility(false);

            updateUsersListView();
            updateConnectedUserData();
        }

       
        private async void Handle_Help_Actions(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new HelpWindow());
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (currentNavPage != null)
            {
                NavigationPage.SetHasNavigationBar(this, true);
                // Requires a "PrincipalBlue" color in the application resources.
                currentNavPage.BarBackgroundColor = (Color)Application.Current.Resources["PrincipalBlue"];
                currentNavPage.BarTextColor = Color.White;
            }
        }

        private async void OnDelete(object sender, EventArgs e)
        {
            EntityActionResult result = EntityActionResult.NONE;
            // Only menu items whose parameter is a User delete anything.
            User user = ((MenuItem)sender).CommandParameter as User;

            if (user != null) {
                result = entity.Delete(user);
                if (result == EntityActionResult.SUCCESS)
                    Console.WriteLine("success");
                else
                    Console.WriteLine("problem");
	            updateUsersListView();
            }

            // Runs even when nothing was deleted, so any pending saved queries are purged after
            // the user confirms the message.
            var toPurgeData = await UserActionsHelper.Instance.IsSavedQueriesAvailable();
            if (toPurgeData)
            {
                await MessageShow("Toutes les requêtes n'ont pas pu être envoyées au serveur. Elles vont être purgées. Pouvez vous contacter rapidement nos services? Merci");
                await UserActionsHelper.Instance.MainSavedQueriesPurge();
                updateConnectedUserData();
            }

        }

		private async Task<RequestResult> connect(string login, string pwd) {
            DeviceActiveInfos infoHandler = new DeviceActiveInfos();

            // Device details are sent along with the credentials; the install date uses the
            // round-trip "o" format.
            var queryParams = new Dictionary<string, String>();
            queryParams.Add("androidVersion", infoHandler.Version.ToShortString());
            queryParams.Add("androidModel", infoHandler.Model);
            queryParams.Add("androidSerial", infoHandler.SerialNumber);
            queryParams.Add("installDate", infoHandler.InstallDate.ToString("o"));

            RequestHandler handler = new RequestHandler(Url, RequestMethodType.POST, queryParams);
            RequestResult requestResult = await handler.Auth(login, pwd);

            return requestResult;
		}

		/// <summary>
		/// Returns the message index for the four known server codes, or -1 for any other code, in
		/// which case no dialog is shown here.
		/// </summary>
		private async Task<int> HandleConnectionReturn(RequestResult res) {
			var result = -1;

            switch (res.Code) {
                case API_CONSTANTS.Code.SUCCESS_CODE:
                    result = ConnectedMessageKit.ADD_CONNECTION_SUCCESS;
                    break;
                case API_CONSTANTS.Code.InvalidLogin:
                    result = ConnectedMessageKit.LICENSEE_NUMBER_INCORRECT;
                    break;
                case API_CONSTANTS.Code.InvalidPassword:
                    result = ConnectedMessageKit.LICENSEE_PASSWORD_INCORRECT;
                    break;
                case API_CONSTANTS.Code.AlreadyActivated:
                    result = ConnectedMessageKit.LICENSEE_ALREADY_ACTIVE;
                    break;
            }

            if (result > -1) {
                string message = ConnectedMessageKit.MessageAt(result);
                await MessageShow(message);
            }

            // Every code except an invalid licence number refreshes the signed-in panel, including
            // unknown codes that showed no message.
            if (res.Code != API_CONSTANTS.Code.InvalidLogin)
                await Task.Run(() => updateConnectedUserData());

            handleLoadingIndexVisibility(false);

            return result;
		}

		private async void Handle_ItemTapped(object sender, ItemTappedEventArgs e) {

			var licensee = e.Item as User;

            string message1 = ConnectedMessageKit.MessageAt(ConnectedMessageKit.LICENSEE_IN_USING);
            string message2 = ConnectedMessageKit.MessageAt(ConnectedMessageKit.LICENSEE_IN_DISABLED);

            bool result = await DisplayAlert(message1, "" + message2, ConnectedMessageKit.ACCEPT, ConnectedMessageKit.CANCEL);

			if (result == false)
				return;

			// The tapped account becomes the active one and its credentials become the device
			// credentials, so the list and the signed-in panel are rebuilt afterwards.
			this.entity.KeepActive(licensee);

            Settings.DeviceUsername = licensee.Login;
            Settings.DevicePassword = licensee.Password;
            updateUsersListView();
            updateConnectedUserData();
        }

        private void Handle_ConnectionVisibility(object sender, EventArgs e)
        {
            UpdateGridVisibilty(false);
        }

        private async void Handle_Logout(object sender, EventArgs e)
        {
            string message1 = ConnectedMessageKit.MessageAt(ConnectedMessageKit.LICENSEE_DISABLE_WARN);
            string message2 = ConnectedMessageKit.MessageAt(ConnectedMessageKit.LICENSEE_DISABLE_ENTIRELY);
            bool result = await DisplayAlert(message1, "" + message2, ConnectedMessageKit.ACCEPT, ConnectedMessageKit.CANCEL);

            if (result == false)
                return;

            // Clearing the stored credentials makes the signed-in lookup match no row, which hides
            // the connected panel.
            Settings.DeviceUsername = "";
            Settings.DevicePassword = "";

            updateUsersListView();
            updateConnectedUserData();
        }

        private async void Handle_Clicked(object sender, EventArgs e) {
            // Shows the spinner and locks both fields while the server is asked;
            // HandleConnectionReturn hides the spinner again.
            handleLoadingIndexVisibility(true);

            LoginEntry.IsEnabled = false;
            PwdEntry.IsEnabled = false;

            string messageTitle = ConnectedMessageKit.MessageAt(ConnectedMessageKit.LICENSEE_WAITING_SERVER);
            int messageError = -1;

            if (await connectivityAvailable()) {
                var connectionResult = await connect(LoginEntry.Text, PwdEntry.Text);
                messageError = await HandleConnectionReturn(connectionResult);
            } else {
                string message1 = ConnectedMessageKit.MessageAt(ConnectedMessageKit.LICENSEE_NO_CONNEXION);
                string[] messageBefore = { message1 };
                await MessageShow(messageBefore);

                messageError = ConnectedMessageKit.LICENSEE_NO_PB;
            }

			// Only a success index opens the map; every other index, including the one set when
			// the network is down, is shown as a message.
			if (messageError == ConnectedMessageKit.ADD_CONNECTION_SUCCESS) {
                SynchronousLogin(LoginEntry.Text);

                if ((currentNavPage) != null)
                    await Navigation.PushAsync(new ExploreMap(currentNavPage));
                else
                    await Navigation.PushAsync(new ExploreMap());

            } else {
				string message = ConnectedMessageKit.MessageAt(messageError);
			    await MessageShow(message);
			}

        }

        private void handleLoadingIndexVisibility(bool action)
        {
            loadingIndex.IsRunning = action;
            loadingIndex.IsVisible = action;
            loadingIndexLayout.IsVisible = action;
        }
  

        internal async void updateUsersListView() {
            IEnumerable<User> res = await this.entity.GetAll();

            // Reuses the result if it is already a list, so the query result is enumerated only
            // once.
            var allUserSaved = res as IList<User> ?? res.ToList();
            int num = allUserSaved.Count();

            countLabel.IsVisible = (num > 0);
            countLabel.Text = "Licencés sauvegardés: (" + num + ")";
	        // This assignment overwrites the text set just above, so only this line decides the
	        // label.
	        countLabel.Text = num == 0 ? "Aucun licencié n'est sauvegardé sur ce téléphoner" : "Licencés sauvegardés: (" + num + ")";
            usersList.ItemsSource = allUserSaved;

			// Prevent extra height space at the bottom of the list
            usersList.HeightRequest = allUserSaved.Count * 60;

			(usersList.ItemsSource as IList<User>).ToList().ForEach(
                (User) => {
				    Console.WriteLine("This user is active : " + User.Active);
			    }
            );

		}

        private async Task<bool> connectivityAvailable() {

            if (!NetworkCheck.IsInternet())
                return false;

            return true;
        }

        // Fill string while it does't have the necessary length
        private string handleLicenceNumber(string licenceNumber){
			// Pads with leading zeros up to nine characters, so "12345" becomes "000012345";
			// longer input is returned unchanged.
			while (licenceNumber.Length < 9)
				licenceNumber = licenceNumber.Insert(0, "0");

			return licenceNumber;
		}

        /// <summary>
        /// Exactly one of the two grids is visible at any time.
        /// </summary>
        private void UpdateGridVisibilty(bool isVisible)
        {
            connectedGridView.IsVisible = isVisible;
            connectingGridView.IsVisible = !isVisible;
        }

		private async void updateConnectedUserData(){

            // Quotes inside the stored username are doubled before being placed in the filter, so
            // a login containing an apostrophe still forms a valid string literal; a null username
            // is treated as empty and matches no row.
            List<User> activeUser = (await this.entity.Get(where: " licensee = '" + (Settings.DeviceUsername ?? "").Replace("'", "''") + "'")) as List<User>;

            // The first matching row supplies the displayed name and licence number.
            if (activeUser.Count > 0)
            {
                connectedUsernameLabel.Text = activeUser[0].Name.ToString();
                connectedLicenceNumberLabel.Text = activeUser[0].Login.ToString();

                await UserActionsHelper.Instance.AddToColUser();
                handleLoadingIndexVisibility(false);
                UpdateGridVisibilty(true);
            }
            else
            {
                connectedLicenceNumberLabel.Text = "";
                UpdateGridVisibilty(false);
            }
        }
	}
}
