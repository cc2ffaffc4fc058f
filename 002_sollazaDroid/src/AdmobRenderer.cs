/*
 * Renders the shared AdControlView as a native banner ad view on Android. When the renderer gets
 * an element, it locks the hosting activity to portrait. On the first element it also builds one
 * banner-sized ad view, starts loading an ad with a plain request and hands the view to the
 * platform as the native control.
 */
using Android.Gms.Ads;
using Android.Content;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using sollaza.Droid;

[assembly: ExportRenderer(typeof(sollaza.AdControlView), typeof(sollaza.Droid.AdmobRenderer))]

namespace sollaza.Droid
{
    public class AdmobRenderer : ViewRenderer<AdControlView, Android.Gms.Ads.AdView>
    {

        Context myContext;
        public AdmobRenderer(Context context) : base(context)
        {
            this.myContext = context;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<AdControlView> e)
        {
            base.OnElementChanged(e);

            var activity = (Android.App.Activity)Context;
            activity.RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;

            // Control is null only until SetNativeControl has run, so the ad view is built and
            // loaded once per renderer rather than on every element change.
            if (Control == null)
            {
                AdView adView = new AdView(myContext);
                adView.AdSize = AdSize.Banner;
                adView.AdUnitId = "YOUR_BANNER_AD_UNIT_ID";
                
                var requestbuilder = new AdRequest.Builder();
                adView.LoadAd(requestbuilder.Build());                
                SetNativeControl(adView);
            }
        }
    }
}
