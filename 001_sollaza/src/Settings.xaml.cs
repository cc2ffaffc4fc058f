/*
 * Builds the settings page, wiring each button with a tap recognizer. The About button is wired at
 * once, while `checkDatas` runs asynchronously on the main thread to check the local user and golf
 * tables and the app's file folder. It attaches the delete-account and delete-data handlers only
 * when there is something to delete, and otherwise greys out those labels. It also wires the
 * rating and suggestion buttons, which open a store page or compose a support email. The tap
 * handlers share the `sollaza_folder` field and the `app` reference captured in `checkDatas`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using System.Threading.Tasks;
using sollaza.Persistence;
using sollaza.Utils;
using PCLStorage;

namespace sollaza
{
    public partial class Settings : ContentPage
    {
        /// <summary>
        /// Folder obtained from the App in `checkDatas`; it stays null until that call reaches it,
        /// and the delete-data handler later removes the whole folder.
        /// </summary>
        IFolder sollaza_folder;

        public Settings()
        {
            InitializeComponent();
            // Wired synchronously, so About works even before the data checks below have finished.
            var aboutTransition = new TapGestureRecognizer();
            aboutTransition.Tapped += (s, e) => {
                Navigation.PushAsync(new About());
            };
            aboutBtn.GestureRecognizers.Add(aboutTransition);

            // `checkDatas` awaits database and file queries and then changes gesture recognizers
            // and label colours, so it is posted to the main thread. The constructor returns
            // before it completes, and the remaining buttons do nothing until it does.
            Device.BeginInvokeOnMainThread(async () => {
                await checkDatas();
            });

        }

        /// <summary>
        /// The return value is always 0; its real effect is attaching the tap handlers.
        /// </summary>
        async Task<int> checkDatas(){

            var notificationEntity = new NotificationEntity();
            UserEntity userEntity = new UserEntity();

            GolfEntity golfEntity = new GolfEntity();
            FriendlyGamesEntity friendlyGamesEntity = new FriendlyGamesEntity();

            bool existsUserTable = await userEntity.TableExists();
            bool existsGolfTable = await golfEntity.TableExists();

            App app = Application.Current as App;

            sollaza_folder = await app.getFolderFilesAsync();
            // The file list is counted so that deleting data is offered even when no golf rows
            // exist but the folder still holds files.
            IList<IFile> files = await sollaza_folder.GetFilesAsync();

            // If the user table does not exist, no handler is attached and the label keeps its
            // normal colour, so the button simply does nothing.
            if (existsUserTable)
            {
                int userCount = await userEntity.Count();
                // A count of 0 greys the label and attaches no handler.
                if (userCount > 0)
                {
                    var deleteAccountTransition = new TapGestureRecognizer();
                    deleteAccountTransition.Tapped += async (sender, e) =>
                    {
                        var answer = await DisplayAlert(Resx.AppResources.confirmationRequest, Resx.AppResources.usersDeletionConfirmationRemove, Resx.AppResources.yes, Resx.AppResources.no);
                        if (answer)
                        {
                            // Re-reads the current App at tap time rather than relying on the
                            // earlier reference.
                            app = Application.Current as App;

                            //DeleteTable user
                            await userEntity.DeleteTable();

                            // Clears the in-memory session so the rest of the app sees no
                            // logged-in user, then refreshes the menu's login area if a master
                            // page exists.
                            app.isUserConnected = false;
                            app.myProfil = null;

                            app.currentUserName = string.Empty;
                            app.currentUserLastName = string.Empty;
                            app.currentUserPhotoUrl = string.Empty;
                            app.masterPage?.updateLoginArea();

                            NotificationHelper.UnsubscribeAll();

                            await DisplayAlert(Resx.AppResources.deletion, Resx.AppResources.usersDeletionMsg, "Ok");
                            // Greys the label and removes the recognizers so the account cannot be
                            // deleted twice from this page.
                            deleteAccountLabel.TextColor = Color.FromHex("#e0e0e0");
                            deleteAccountBtn.GestureRecognizers.Clear();

                        }
                    };
                    deleteAccountBtn.GestureRecognizers.Add(deleteAccountTransition);

                }
                else
                {
                    deleteAccountLabel.TextColor = Color.FromHex("#e0e0e0");
                }

            }

            // Either condition is enough: rows in the golf table or at least one file in the
            // folder.
            if (existsGolfTable || files.Count > 0)
            {
                int golfCount = await golfEntity.Count();

                if (golfCount > 0 || files.Count > 0)
                {

                    var deleteDataTransition = new TapGestureRecognizer();
                    deleteDataTransition.Tapped += async (sender, e) =>
                    {

                        var answer = await DisplayAlert(Resx.AppResources.confirmationRequest, Resx.AppResources.dataConfirmationRemove, Resx.AppResources.yes, Resx.AppResources.no);
                        if (answer)
                        {
                            app = Application.Current as App;
                            // Each of the three deletions sits in its own try block, so one
                            // failure does not stop the others. Errors are ignored, and the
                            // success message is shown regardless. `isGolfListInstalled` is reset
                            // only if the table deletion does not throw.
                            try { 

                                await golfEntity.DeleteTable();

                                app.isGolfListInstalled = false;
                            }
                            catch
                            {
                            }

                            try
                            {
                                // Skipped when the folder was never obtained.
                                if (sollaza_folder != null)
                                {
                                    await sollaza_folder.DeleteAsync();
                                }
                            }
                            catch
                            {

                            }


                            try
                            {

                                // The friendly games table is removed along with the rest of the
                                // data, without checking first whether it exists.
                                await friendlyGamesEntity.DeleteTable();
                            }
                            catch
                            {
                            }

                            await DisplayAlert(Resx.AppResources.deletion, Resx.AppResources.dataDeletionMsg, Resx.AppResources.ok);
                            deleteDataLabel.TextColor = Color.FromHex("#e0e0e0");
                            deleteDataBtn.GestureRecognizers.Clear();

                        }
                    };
                    deleteDataBtn.GestureRecognizers.Add(deleteDataTransition);

                }
                else
                {
                    deleteDataLabel.TextColor = Color.FromHex("#e0e0e0");
                }

            }

            var eval = new TapGestureRecognizer();
            eval.Tapped += (sender, e) =>
            {
                // Android opens the Play Store page. Any other platform opens the App Store review
                // page, and a failure there is ignored.
                if (Device.RuntimePlatform == Device.Android)
                {
                    Device.OpenUri(new Uri("https://play.google.com/store/apps/details?id=YOUR_PACKAGE_ID"));
                }
                else
                {
                    try
                    {
                        Device.OpenUri(new Uri("http://itunes.apple.com/app/idYOUR_APP_ID?action=write-review"));
                    }
                    catch (Exception)
                    {
                    }

                }
            };
            evaluateBtn.GestureRecognizers.Add(eval);

            var suggestionTransition = new TapGestureRecognizer();
            suggestionTransition.Tapped += async (sender, e) => {

                var emailMessenger = Plugin.Messaging.CrossMessaging.Current.EmailMessenger;
                app = Application.Current as App;

                // Falls back to a default address when app parameters are missing or have no
                // support email.
                string supportEmail = (app.appParameters != null && !string.IsNullOrEmpty(app.appParameters.support_email)) ? app.appParameters.support_email : "support@mobileapp.example";

                // The licence line and a blank line come first, but only if a licence is set. For
                // licence "A1", the body begins with "Licence : A1", then two newlines, then
                // "Version : …".
                string mailBody = ((!string.IsNullOrEmpty(app.currentUserLicence)) ? "Licence : " + app.currentUserLicence + Environment.NewLine + Environment.NewLine : string.Empty);

                try
                {
                    // The version and device lines are each wrapped in try, so if that information
                    // is unavailable, its line is just left out.
                    string version = string.Format("Version : {0}", Version.Plugin.CrossVersion.Current.Version);
                    mailBody += version;
                }
                catch
                {

                }

                try
                {
                    var info = Plugin.DeviceInfo.CrossDeviceInfo.Current;
                    // Example line: "Mobile : SAMSUNG name (Android 9)", with the manufacturer
                    // upper-cased.
                    string mobileInfo = "Mobile : " + info.Manufacturer.ToUpper() + " " + info.DeviceName + " (" + info.Platform + " " + info.Version + ")";

                    mailBody = mailBody + Environment.NewLine + mobileInfo;
                }
                catch
                {
                }

                var email = new Plugin.Messaging.EmailMessageBuilder()
                             .To(supportEmail)
                             .Subject("SollaZa Suggestion [Mobile] ")
                             .Body(mailBody)
                             .Build();
                // Hands the built message to the platform's email messenger.
                emailMessenger.SendEmail(email);

            };
            suggestionBtn.GestureRecognizers.Add(suggestionTransition);

            return 0;
        }

        /// <summary>
        /// Opens the connection page, passing null to its constructor.
        /// </summary>
        async void Handle_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Connection(null));
        }
    }
}
