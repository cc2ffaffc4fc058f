/*
 * Starts the Android host activity for the Xamarin.Forms app. OnCreate sets the toolbar layouts,
 * starts App Center analytics and crash reporting, initialises image caching, Forms, plugins, ads
 * and barcode scanning, locks the screen to portrait, and finally loads App. Before loading, it
 * subscribes to the default notification topic when Google Play Services is usable and starts a
 * background copy of the bundled rules.epub asset into the documents folder. On Android 6.0 and
 * later it asks for storage read and write permission when either is missing, and the answer is
 * passed on to the Permissions plugin.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Android.Gms.Ads;
using Android.Gms.Common;
using FFImageLoading.Forms.Platform;
using sollaza.Droid;
using sollaza.Utils;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.CurrentActivity;
using Plugin.DeviceOrientation;
using Plugin.DeviceOrientation.Abstractions;
using Plugin.Permissions;
using Xamarin.Forms.Platform.Android;
using ZXing.Net.Mobile.Forms.Android;

namespace sollaza.Droid
{
	[Activity(Label = "sollaza", Theme = "@style/MyTheme", MainLauncher = false, ScreenOrientation = ScreenOrientation.SensorPortrait)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            // These are set before base.OnCreate and LoadApplication so that Forms uses these
            // layouts for its tab and navigation bars.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;
            base.OnCreate(bundle);
            AppCenter.Start("APPCENTER_APP_SECRET", typeof(Analytics), typeof(Crashes));

            CachedImageRenderer.Init(true);
            Xamarin.Forms.Forms.Init(this, bundle);
            // Plugins that look up the current activity through CrossCurrentActivity need it set
            // here, before any of them is used.
            CrossCurrentActivity.Current.Activity = this;
			// Portrait is enforced three ways: by the Activity attribute, by this property and by
			// the orientation plugin's lock below.
			RequestedOrientation = ScreenOrientation.SensorPortrait;
            CrossDeviceOrientation.Current.LockOrientation(DeviceOrientations.Portrait);
            CrossDeviceOrientation.Current.OrientationChanged += Current_OrientationChanged;
            // This is process-wide for ServicePointManager-based HTTPS: a server certificate is
            // accepted only when the platform reports no policy errors.
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; };

            firebaseSubscription();

            // copyFromAsset is async void, so this task ends at the method's first pending await,
            // and the copy goes on in the background while startup continues.
            Task task = new Task(() =>
            {
                copyFromAsset();
            });
            task.Start();


            MobileAds.Initialize(this, "ADMOB_APP_ID");
            ZXing.Net.Mobile.Forms.Android.Platform.Init();
            // 23 android Marshmallow이상 체크
            if ((int)Build.VERSION.SdkInt >= 23)
            {
                //권한 없으면 요청
                if (!CheckPermissionGranted(Android.Manifest.Permission.ReadExternalStorage)
                    || !CheckPermissionGranted(Android.Manifest.Permission.WriteExternalStorage))
                {
                    RequestPermission();
                }
            }

            // This runs last, after every Forms and plugin Init above.
            LoadApplication(new App());

        }
        void RequestPermission()
        {

            // Both permissions are requested together under request code 0, and the answer arrives
            // in OnRequestPermissionsResult.
            ActivityCompat.RequestPermissions(this, new String[] { Android.Manifest.Permission.ReadExternalStorage
            , Android.Manifest.Permission.WriteExternalStorage }, 0);
        }
        public bool CheckPermissionGranted(string Permissions)
        {
            if (ContextCompat.CheckSelfPermission(this, Permissions) != Permission.Granted)
            {
                return false;
            }
            return true;
        }


        void Current_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
        }
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Plugin.Permissions gets the result first so its pending permission requests can
            // complete, then the base activity handles it.
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public async void copyFromAsset()
        {

            string rulesPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "rules.epub");

            //rules.epub이 있으면 복사를 하지 않는다.
            if (!File.Exists(rulesPath))
            {
                // The copy goes to a ".part" file, renamed only once complete, so an interrupted
                // copy leaves no truncated rules.epub and is done again at the next start.
                using (var rulesFileStream = new FileStream(rulesPath + ".part", FileMode.Create))
                {
                    // Each pass reads at most 1024 bytes and writes only the count actually read:
                    // a 2500-byte asset goes as 1024, 1024 and 452 bytes, and a read of 0 ends the
                    // loop.
                    var buffer = new byte[1024];
                    int length = buffer.Length;

                    var rulesAssetStream = BaseContext.Assets.Open("rules.epub");
                    int count;
                    while ((count = await rulesAssetStream.ReadAsync(buffer, 0, length)) > 0)
                    {
                        await rulesFileStream.WriteAsync(buffer, 0, count);
                    }

                    rulesFileStream.Flush();
                    rulesFileStream.Close();
                    rulesAssetStream.Close();
                }
                // This runs after the using block has closed the stream. If a stale .part file was
                // left by an earlier run, FileMode.Create has already truncated it.
                File.Move(rulesPath + ".part", rulesPath);
            }
        }

        public void firebaseSubscription()
        {
            if (IsPlayServicesAvailable())
            {
                // Firebase Subscription Code Start
                NotificationHelper.subscribeToDefaultTopic();
            }
        }

        /// <summary>
        /// Check the device to make sure it has the Google Play Services APK.
        /// </summary>
        public bool IsPlayServicesAvailable()
        {
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            // Any result other than Success returns false, so no topic subscription is made. An
            // error the user can resolve is only logged, while any other error also closes this
            // activity with Finish.
            if (resultCode != ConnectionResult.Success)
            {
                if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                    Android.Util.Log.Debug(TAG, "GooglePlayServices fail : " + GoogleApiAvailability.Instance.GetErrorString(resultCode));
                else
                {
                    Android.Util.Log.Debug(GetType().Name, "GooglePlayServices is not supported");
                    Finish();
                }
                return false;
            }
            else
            {
                Android.Util.Log.Debug(TAG, "GooglePlayServices is available");
                return true;
            }
        }

        /// <summary>
        /// Log tag used by the Play Services availability messages.
        /// </summary>
        string TAG = "MainActivity";
    }
}
