using System;
using System.Threading.Tasks;
using sollaza.Interfaces;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Net;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(sollaza.Droid.Services.OpenAppService))]

namespace sollaza.Droid.Services
{
	public class OpenAppService :  Activity, IOpenApp
	{
		public Task<bool> LaunchApp(string stringUri, string appIdName)
		{
			try
			{
				Intent launchIntent = Android.App.Application.Context.PackageManager.GetLaunchIntentForPackage(appIdName);

				if (launchIntent != null)
				{
					launchIntent.AddFlags(ActivityFlags.NewTask);
					Forms.Context.StartActivity(launchIntent);
				}
				else
                {
					// A null launch intent means the package has no launchable activity on this
					// device, so the market page is opened instead.
					launchIntent = new Intent(Intent.ActionView);
					launchIntent.AddFlags(ActivityFlags.NewTask);
					launchIntent.SetData(Android.Net.Uri.Parse("market://details?id=" + appIdName));
					Forms.Context.StartActivity(launchIntent);
				}

                // The task is already complete; true means only that StartActivity did not throw,
                // not that the target app actually opened.
                return Task.FromResult(true);
			}
			catch(Exception)
            {
				return Task.FromResult(false);
			}
		}
	}
}
