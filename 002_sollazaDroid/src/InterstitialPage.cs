/*
 * Shows a full-screen interstitial ad while the shared InterstitialPage is displayed, and signals
 * with the "AdsDone" message when the page may move on. The constructor locks the activity to
 * portrait and starts a timer that sends "AdsDone" after a configured delay. It then starts
 * loading the ad. The nested listener shows the ad as soon as it loads, and sends "AdsDone" again
 * when the ad closes or fails to load. A subscriber may therefore receive the message more than
 * once, first from the timer or from the ad.
 */
using Android.App;
using Android.Content.PM;
using Android.Gms.Ads;
using Xamarin.Forms;
using sollaza.Helpers;
using System;

[assembly: ExportRenderer(typeof(sollaza.InterstitialPage), typeof(sollaza.Droid.InterstitialPage))]


namespace sollaza.Droid
{
    public class InterstitialPage : Xamarin.Forms.Platform.Android.PageRenderer
    {
        protected InterstitialAd mInterstitialAd;

        public InterstitialPage(Android.Content.Context context) : base(context)
        {
            var activity = (Activity)Context;
            activity.RequestedOrientation = ScreenOrientation.Portrait;

            try
            {
                // A stored delay of zero or less counts as unset; for example, AdsDelay 0 with a
                // default of 5 gives a timer that fires after 5 seconds.
                int delay = SettingsPlugin.AdsDelay > 0 ? SettingsPlugin.AdsDelay : SettingsPlugin.AdsDefaultDelay;
                Device.StartTimer(TimeSpan.FromSeconds(delay), () => 
                {
                    MessagingCenter.Send("something", "AdsDone");
                    // Returning false stops the timer, so this send happens only once.
                    return false;
                });
            }
            catch (Exception)
            {
            }

            mInterstitialAd = new InterstitialAd(context);
            mInterstitialAd.AdUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";
            // The listener is given the ad object so it can show that same ad from OnAdLoaded.
            mInterstitialAd.AdListener = new InterstitialListener(mInterstitialAd, this);
            mInterstitialAd.LoadAd(new AdRequest.Builder().Build());
        }

        protected void RequestNewInterstitial()
        {
            AdRequest adRequest = new AdRequest.Builder().Build();
            mInterstitialAd.LoadAd(adRequest);
        }

        class InterstitialListener : Android.Gms.Ads.AdListener
        { 
            InterstitialAd mAd;
            Xamarin.Forms.Platform.Android.PageRenderer mRenderer;

            public InterstitialListener(InterstitialAd ad, Xamarin.Forms.Platform.Android.PageRenderer renderer)
            {
                this.mAd = ad;
                this.mRenderer = renderer;
            }

            public override void OnAdClosed()
            {
                base.OnAdClosed();
                MessagingCenter.Send("something", "AdsDone");
            }

            /// <summary>
            /// Sends the same message as a closed ad, so a failed load signals completion just as a
            /// dismissed ad does.
            /// </summary>
            public override void OnAdFailedToLoad(int errorCode)
            {
                MessagingCenter.Send("something", "AdsDone");
            }

            public override void OnAdLeftApplication()
            {
            }

            public override void OnAdLoaded()
            {
                // Show is called only when the ad reports it has content loaded.
                if (mAd.IsLoaded)
                {
                    mAd.Show();
                }
            }


            public override void OnAdOpened()
            {

                 Console.WriteLine("OnAdOpened() : ");
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Page> e)
        {
            base.OnElementChanged(e);
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
        }

        private void closeAd()
        {
        }
    }
}
