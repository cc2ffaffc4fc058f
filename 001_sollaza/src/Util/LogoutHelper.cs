/*
 * Signs the current user out on the main thread. It drops the notification topic subscription,
 * clears the session fields on the App, and refreshes the master page's login area if one exists.
 * It then replaces the root page with a new navigation page around HelpMenu. Because the work is
 * queued, Logout returns before any of it has run.
 */
using System;
using Xamarin.Forms;

namespace sollaza.Util
{
    public static class LogoutHelper
    {
            public static void Logout()
            {
                App app = Xamarin.Forms.Application.Current as App;
                Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                {

                    //Unsubscribe
                    Utils.NotificationHelper.UnsubscribeToTopic(app.currentUserLicence);
                    // The session is cleared after unsubscribing, because unsubscribing still
                    // needs the current licence number (the topic sign-in subscribed).
                    app.isUserConnected = false;
                    app.myProfil = null;
                    app.currentUserName = String.Empty;
                    app.currentUserLastName = String.Empty;
                    app.currentUserPhotoUrl = String.Empty;
                    app.currentUserLicence = String.Empty;
                    app.currentUSerPwd = String.Empty;

                    // No master page may exist yet, so its login area is refreshed only when one
                    // is present.
                    if (app.masterPage != null)
                        app.masterPage.updateLoginArea();

                    NavigationPage np = new NavigationPage(new HelpMenu(false));
                    np.BarTextColor = Color.White;
                    np.BarBackgroundColor = (Color)Xamarin.Forms.Application.Current.Resources["PrincipalBlue"];
                    app.MainPage = np;

                });
            }
        }
    }
