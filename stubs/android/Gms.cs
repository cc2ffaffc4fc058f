// Stand-in for Google Play services and Google Mobile Ads: the services answer "available"; ads never fill
// (a load reports its failure later, on the UI loop), so no ad is ever shown.
using System;
using Android.Content;
using Xamarin.Forms.Platform.Android;

namespace Android.Gms.Common
{
	public static class ConnectionResult
	{
		public const int Success = 0;
	}

	public class GoogleApiAvailability
	{
		public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

		public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;
		public bool IsUserResolvableError(int errorCode) => false;
		public string GetErrorString(int errorCode) => "error " + errorCode;
	}
}

namespace Android.Gms.Ads
{
	public static class MobileAds
	{
		public static void Initialize(Context context, string applicationCode) { }
	}

	public class AdSize
	{
		public static AdSize Banner { get; } = new AdSize();
	}

	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build() => new AdRequest();
		}
	}

	public class AdListener : Java.Lang.Object
	{
		public virtual void OnAdClosed() { }
		public virtual void OnAdFailedToLoad(int errorCode) { }
		public virtual void OnAdLeftApplication() { }
		public virtual void OnAdLoaded() { }
		public virtual void OnAdOpened() { }
	}

	/// <summary>A banner that stays empty.</summary>
	public class AdView : Android.Views.View
	{
		public AdView(Context context) : base(context) { }
		public AdSize AdSize { get; set; }
		public string AdUnitId { get; set; }
		public void LoadAd(AdRequest request) { }
	}

	public class InterstitialAd : Java.Lang.Object
	{
		const int ErrorCodeNoFill = 3;

		public InterstitialAd(Context context) { }
		public string AdUnitId { get; set; }
		public AdListener AdListener { get; set; }
		public bool IsLoaded => false;

		/// <summary>No ad is served: the failure reaches the listener later, on the UI loop.</summary>
		public void LoadAd(AdRequest request) => Phone.PostDelayed(TimeSpan.FromMilliseconds(300), () => AdListener?.OnAdFailedToLoad(ErrorCodeNoFill));

		public void Show() { }
	}
}
