/*
 * Lets shared code ask the user to turn on location. If the GPS provider is off, it opens the
 * system location settings screen; otherwise it does nothing.
 */
using System;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.Net.Wifi;
using Android.Util;
using Java.IO;
using sollaza.Utils;
using Exception = System.Exception;
using File = System.IO.File;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(sollaza.Droid.LocationService))]

namespace sollaza.Droid
{
    public class LocationService : ILocationInterface
    {
        public LocationService()
        {
            
        }

        public void askEnableLocation()
        {
            LocationManager locationManager = (LocationManager)Forms.Context.GetSystemService(Context.LocationService);
            // Only the GPS provider is checked, so a device with just network location on still
            // gets the settings screen.
            if (!locationManager.IsProviderEnabled(LocationManager.GpsProvider))
            {
                Intent intent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
                Forms.Context.StartActivity(intent);
            }
        }
    }
}
