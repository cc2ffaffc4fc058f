/*
 * Starts the Xamarin.Forms app and holds the state its pages share. The constructor registers
 * dependency services, sets the resource culture, subscribes to connectivity changes and then
 * blocks while the app parameters and the user profile load, before it shows a navigation page.
 * Flags and user strings are kept in Application.Properties, and each setter starts a save. The
 * profile state (myProfil, isFetchingProfil, emptyProfilFetch) is shared by FetchUserProfil,
 * handleEmptyProfil and the connectivity handler, which refetches a missing profile before it
 * refreshes a page. FetchMySpace copies the profile's names and photo into the saved properties,
 * so it only has an effect after a profile has loaded.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using sollaza.Helpers;
using sollaza.Interfaces;
using sollaza.Models;
using sollaza.Services;
using PCLStorage;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Version.Plugin;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace sollaza {
	public partial class App : Application {
		#region settingskeys
		/// <summary>
		/// The properties below store their values in Application.Properties under these keys, so
		/// renaming a key makes values saved under the old key unreachable.
		/// </summary>
		private const string IsUserConnectedKey = "IsUserConnected";
		private const string IsValidUser = "isValidUser";
		private const string IsGolfListInstalledKey = "IsGolfListInstalled";
		private const string currentUserLicenceKey = "CurrentUserLicence";
		private const string currentUserPwdKey = "CurrentUSerPwd";
		private const string currentUserNameKey = "CurrentUserName";
		private const string currentUserLastNameKey = "CurrentUserLastName";
		private const string currentUserPhotoUrlKey = "CurrentUserPhotoUrl";
		private const string isFirstLaunchKey = "IsFirstLaunch";
		private const string LicenceValidityEndDateKey = "LicenceValidityEndDate";
		private const string DidShowConsentKey = "DidShowConsent";
		#endregion

		#region privatedatas
		private const string SOLLAZA_APPSOURCE = "app-intermediaire";

		private const string SOLLAZA_PKEY = "YOUR_API_PKEY";

		private const string PASSPHRASE_CONNECTION = "YOUR_CONNECTION_PASSPHRASE";
		private const string PASSPHRASE_API = "YOUR_API_PASSPHRASE";

		/// <summary>
		/// Stays null until FetchAppParameters succeeds, so code reading appParameters must handle
		/// null.
		/// </summary>
		private sollaza.Models.Parameters AppParameters;

		/// <summary>
		/// Assigned only in FetchMySpace, from myProfil.mySpace.
		/// </summary>
		private sollaza.Models.MySpace myspace;
		#endregion

		/// <summary>
		/// Set to true when every FetchUserProfil run ends, even a skipped or failed one; only the
		/// constructor sets it back to false.
		/// </summary>
		public bool menuToUpdate;
		public bool profilIsReady;
		public MyProfil myProfil;
		public MasterPage masterPage;
		/// <summary>
		/// Written only by Current_ConnectivityChanged, so it stays false until the first
		/// connectivity event, even if the device starts online.
		/// </summary>
		public bool isConnectionUp;
		public bool isFetchingProfil;
		/// <summary>
		/// Starts as a completed task, so the first handleEmptyProfil call may start a fetch, and
		/// awaiting it when no fetch is running returns at once.
		/// </summary>
		Task emptyProfilFetch = Task.CompletedTask;

		void Current_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
		{
			isConnectionUp = e.IsConnected;
		}

		/// <summary>
		/// Acts only on iOS and needs masterPage to be set; on other platforms it does nothing.
		/// </summary>
		public void blockMasterPageGesture() {
			if (Device.RuntimePlatform == Device.iOS) {
				masterPage.IsGestureEnabled = false;
			}
		}

		public void enableMasterPageGesture() {
			if (Device.RuntimePlatform == Device.iOS) {
				masterPage.IsGestureEnabled = true;
			}
		}

		/// <summary>
		/// Runs on the thread pool and only when the device is online and isUserConnected is true.
		/// myProfil is replaced by a new, empty instance before loading, so during the load readers
		/// see a profile that may lack mySpace. Load errors are swallowed.
		/// </summary>
		public async Task FetchUserProfil()
		{
			await Task.Run(async () =>
				{
					if (CrossConnectivity.Current.IsConnected && isUserConnected) {
						try {
							// Set before myProfil is replaced, so a concurrent handleEmptyProfil
							// sees a fetch in progress and waits instead of starting another one.
							isFetchingProfil = true;
							myProfil = new MyProfil();
							await myProfil.loadMyProfil();
						} catch {
						} finally {
							// Cleared in finally so that a failed load does not block later
							// fetches.
							isFetchingProfil = false;
						}
					}
				}
			   ).ContinueWith(task =>
			   {
				   menuToUpdate = true;
			});
		}

		/// <summary>
		/// Any exception leaves AppParameters at its previous value, which is null when this runs
		/// from the constructor.
		/// </summary>
		public async Task FetchAppParameters() {
			try {
				ParametersRestClient parametersClient = new ParametersRestClient();
				sollaza.Models.Parameters parameters = await parametersClient.getParameters();

				AppParameters = parameters;
			} catch (Exception) {
			}
		}

		async void DownloadRulesFile() {
			if (SettingsPlugin.RulesVersion > SettingsPlugin.RulesCurrentVersion) {

				if (SettingsPlugin.RulesEpubStatus) {
					string epub = SettingsPlugin.RulesEpubUrl;
				} else {
					string pdf = SettingsPlugin.RulesPdfUrl;
				}

				var isEpub = SettingsPlugin.RulesEpubStatus;
			}
		}

		/// <summary>
		/// On reconnection, a missing profile is refetched before the page is refreshed. Only the page whose
		/// pageName name equals source is refreshed, and it must be of the matching type or the
		/// cast throws.
		/// </summary>
		internal async void ViewsCurrentConnectivityChanged(object sender, ConnectivityChangedEventArgs e, ContentPage page, string source)
		{
			if (e.IsConnected) {
				await handleEmptyProfil();

				// source is compared with the enum member name, for example "MySpace", so a caller
				// passes pageName.X.ToString() together with the page of that same type.
				if (source.Equals(pageName.MyFriendlyGamePage.ToString())) {
					MyFriendlyGamePage pp = (MyFriendlyGamePage)page;
					pp.outsideRefresh();
				} else if (source.Equals(pageName.MySpace.ToString())) {
					MySpace ms = (MySpace)page;
					ms.outsideRefresh();
				} else if (source.Equals(pageName.Golfs.ToString())) {
					GolfsList gl = (GolfsList)page;
					gl.outsideRefresh();
				}
			}
		}

		/// <summary>
		/// Deletes the whole SollaZa_Files folder once it holds at least one file. An empty folder
		/// is left in place.
		/// </summary>
		public async Task LoadProfilAndLicense() {
			// Reloads a profile only if one already exists; when myProfil is null, no profile is
			// created here.
			if (myProfil != null) await myProfil.loadMyProfil();

			System.Collections.Generic.IList<PCLStorage.IFile> ff;
			PCLStorage.IFolder rootFolder = await getFolderFilesAsync();
			ff = await rootFolder.GetFilesAsync();

			if (ff.Count > 0) {
				await rootFolder.DeleteAsync();
			}
		}

		/// <summary>
		/// Opens SollaZa_Files in local storage, or creates it if it is absent, and returns null if
		/// that fails.
		/// </summary>
		public async Task<PCLStorage.IFolder> getFolderFilesAsync() {
			try {
				return await PCLStorage.FileSystem.Current.LocalStorage.CreateFolderAsync("SollaZa_Files", CreationCollisionOption.OpenIfExists);
			} catch (Exception e) {
				return null;
			}
		}

		/// <summary>
		/// Does nothing when there is no profile or no mySpace, so the values saved earlier stay in
		/// place.
		/// </summary>
		public void FetchMySpace() {
			if (myProfil != null) {
				myspace = myProfil.mySpace;

				if (myspace != null) {

					// A null or empty field is saved as an empty string, so a previous user's
					// value is overwritten.
					if (!String.IsNullOrEmpty(myspace.name)) {
						currentUserLastName = myspace.name;
					} else {
						currentUserLastName = String.Empty;
					}

					if (!String.IsNullOrEmpty(myspace.firstname)) {
						currentUserName = myspace.firstname;
					} else {
						currentUserName = String.Empty;
					}

					if (!String.IsNullOrEmpty(myspace.photo_url)) {
						currentUserPhotoUrl = myspace.photo_url;
					} else {
						currentUserPhotoUrl = String.Empty;
					}
				}
			}
		}

		/// <summary>
		/// No new fetch starts while one is running; a caller meanwhile waits for the running one.
		/// A fetch runs when there is no profile or the profile has no mySpace.
		/// </summary>
		public async Task handleEmptyProfil() {
			// Example: call A finds no fetch running and starts one; call B, made meanwhile, finds
			// the flag set or the task unfinished, skips the start and awaits the same
			// emptyProfilFetch.
			if (!isFetchingProfil && emptyProfilFetch.IsCompleted) {
				// A profile that exists but has no mySpace counts as empty, as after a partial or
				// failed load.
				if (myProfil == null || (myProfil != null && myProfil.mySpace == null)) {
					emptyProfilFetch = FetchUserProfil();
				}
			}
			await emptyProfilFetch;
		}

		public void loadResxDependency() {
			foreach( string rName in this.GetType().GetTypeInfo().Assembly.GetManifestResourceNames()) {
			}

			// Only iOS and Android ask ILocalize for the culture and apply it to AppResources;
			// other platforms keep the default culture.
			if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android) {
				var ci = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
				sollaza.Resx.AppResources.Culture = ci;
				DependencyService.Get<ILocalize>().SetLocale(ci);
			}
		}

		/// <summary>
		/// Registers these types so that DependencyService.Get can resolve them later, for example
		/// ILocalize in loadResxDependency.
		/// </summary>
		private void RegisterDependencies() {
			DependencyService.Register <IBarcodeInterface>();
			DependencyService.Register<IToast>();
			DependencyService.Register<ILocationInterface>();
			DependencyService.Register<IOpenApp>();
			DependencyService.Register<ISpecificServices>();
		}

		public App()
		{
			InitializeComponent ();

			// Must run before loadResxDependency, which resolves a service through
			// DependencyService.
			RegisterDependencies ();

			loadResxDependency ();

			menuToUpdate = false;
			profilIsReady = false;
			isFetchingProfil = false;

			AppParameters = null;

			CrossConnectivity.Current.ConnectivityChanged += Current_ConnectivityChanged;

			// Blocks the calling thread until the parameters and the profile have been fetched, so
			// HelpMenu starts with them, or with nulls when offline or on failure.
			Task.Run(FetchAppParameters).Wait();
			Task.Run(FetchUserProfil).Wait();

			NavigationPage nav = new NavigationPage(new HelpMenu(true));
			nav.BarTextColor = Color.White;
			// Reads the PrincipalBlue resource, which InitializeComponent loads; the cast assumes
			// it is a Color.
			nav.BarBackgroundColor = (Color)Current.Resources["PrincipalBlue"];

			MainPage = nav;
		}

		protected override void OnStart()
		{
		}

		protected override void OnSleep()
		{
		}

		protected override void OnResume()
		{
		}

		public bool isFirstLaunch
		{
			get
			{
				// Unlike the other flags, this one defaults to true when the key is absent, so a
				// fresh install counts as a first launch.
				return (!Properties.ContainsKey(isFirstLaunchKey) || (Boolean)Properties[isFirstLaunchKey]);
			}
			set
			{
				Properties[isFirstLaunchKey] = value;
				// The save is started but not awaited, so the setter returns before the value
				// reaches storage.
				SavePropertiesAsync();
			}
		}

		public bool isUserConnected
		{
			get
			{
				// Defaults to false when the key is absent; FetchUserProfil reads it to decide
				// whether to load the profile.
				return (Properties.ContainsKey(IsUserConnectedKey) && (bool)Properties[IsUserConnectedKey]);
			}
			set
			{
				Properties[IsUserConnectedKey] = value;
				SavePropertiesAsync();
			}
		}

		public bool isValidUser
		{
			get
			{
				return (Properties.ContainsKey(IsValidUser) && (bool)Properties[IsValidUser]);
			}
			set
			{
				Properties[IsValidUser] = value;
				SavePropertiesAsync();
			}
		}

		public bool isGolfListInstalled
		{
			get
			{
				return (Properties.ContainsKey(IsGolfListInstalledKey) && (bool)Properties[IsGolfListInstalledKey]);
			}
			set
			{
				Properties[IsGolfListInstalledKey] = value;
				SavePropertiesAsync();
			}
		}

		public string currentUserLicence
		{
			get
			{
				// Returns an empty string when the key is absent; a stored value is returned
				// through ToString.
				if (Properties.ContainsKey(currentUserLicenceKey))
					return Properties[currentUserLicenceKey].ToString();
				else
					return "";
			}
			set
			{
				Properties[currentUserLicenceKey] = value;
				SavePropertiesAsync();
			}
		}

		public string currentUSerPwd
		{
			get
			{
				if (Properties.ContainsKey(currentUserPwdKey))
					return Properties[currentUserPwdKey].ToString();
				else
					return "";
			}
			set
			{
				Properties[currentUserPwdKey] = value;
				SavePropertiesAsync();
			}
		}

		public string currentUserName
		{
			get
			{
				if (Properties.ContainsKey(currentUserNameKey))
					return Properties[currentUserNameKey].ToString();
				else
					return "";
			}
			set
			{
				Properties[currentUserNameKey] = value;
				SavePropertiesAsync();
			}
		}

		public string currentUserLastName
		{
			get
			{
				if (Properties.ContainsKey(currentUserLastNameKey))
					return Properties[currentUserLastNameKey].ToString();
				else
					return "";
			}
			set
			{
				Properties[currentUserLastNameKey] = value;
				SavePropertiesAsync();
			}
		}

		public string currentUserPhotoUrl
		{
			get
			{
				if (Properties.ContainsKey(currentUserPhotoUrlKey))
					return Properties[currentUserPhotoUrlKey].ToString();
				else
					return "";
			}
			set
			{
				Properties[currentUserPhotoUrlKey] = value;
				SavePropertiesAsync();
			}
		}

		public string LicenceValidityEndDate
		{
			get
			{
				if (Properties.ContainsKey (LicenceValidityEndDateKey))
					return Properties [LicenceValidityEndDateKey].ToString();
				else
					return "";
			}
			set
			{
				Properties [LicenceValidityEndDateKey] = value;
				SavePropertiesAsync ();
			}
		}

		public bool DidShowConsent
		{
			get {
				return (Properties.ContainsKey(DidShowConsentKey) && (bool)Properties[DidShowConsentKey]);
			}
			set {
				Properties[DidShowConsentKey] = value;
				SavePropertiesAsync();
			}
		}

		/// <summary>
		/// These getters return the fixed constants declared above.
		/// </summary>
		public string getSollazaPkey {
			get {
				return SOLLAZA_PKEY;
			}
		}

		public string getSollazaAppSource {
			get {
				return SOLLAZA_APPSOURCE;
			}
		}

		public string passphraseConnexion {
			get {
				return PASSPHRASE_CONNECTION;
			}
		}

		public string passphraseApi {
			get {
				return PASSPHRASE_API;
			}
		}

		/// <summary>
		/// Null until FetchAppParameters succeeds.
		/// </summary>
		public sollaza.Models.Parameters appParameters {
			get {
				return AppParameters;
			}
		}

		/// <summary>
		/// Null until FetchMySpace finds a profile with mySpace.
		/// </summary>
		public sollaza.Models.MySpace mySpace {
			get {
				return myspace;
			}
		}
	}
}
