// Stand-in for the Android platform (Mono.Android) and Java.*: activities with their lifecycle run on the
// phone's UI loop, intents that open something outside the app are printed as "opened ...", assets are read
// from the Assets folder beside the program, bitmaps are SkiaSharp bitmaps.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using SkiaSharp;
using Xamarin.Forms.Platform.Android;

namespace Android.Runtime
{
	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
	public class GeneratedEnumAttribute : Attribute { }

	public static class ResourceIdManager
	{
		public static void UpdateIdValues() { }
	}
}

namespace Android.Util
{
	public static class Log
	{
		/// <summary>
		/// Returns 0 here. Android's Log.Debug returns the number of bytes written and sends the
		/// text to logcat, not to the debug output.
		/// </summary>
		public static int Debug(string tag, string msg) { System.Diagnostics.Debug.WriteLine(tag + ": " + msg); return 0; }
	}
}

namespace Java.Lang
{
	public class Object : IDisposable
	{
		public void Dispose() { Dispose(true); }
		protected virtual void Dispose(bool disposing) { }
	}
}

namespace Java.IO
{
	public class File : Java.Lang.Object { }
}

namespace Java.Util
{
	public class Locale : Java.Lang.Object
	{
		readonly string name;
		public Locale(string name) { this.name = name; }

		/// <summary>The phone's locale: the launcher's setting (SOLLAZA_LOCALE), fr_FR by default.</summary>
		public static Locale Default { get; set; } = new Locale("fr_FR");

		public override string ToString() => name;
	}
}

namespace Android
{
	public static class Manifest
	{
		public static class Permission
		{
			public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
			public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
		}
	}
}

namespace Android.OS
{
	public class Bundle : Java.Lang.Object { }

	public class PersistableBundle : Java.Lang.Object { }

	public enum BuildVersionCodes { M = 23, P = 28 }

	public static class Build
	{
		public static class VERSION
		{
			/// <summary>
			/// Fixed at P (28) here; on a phone it is the device's API level.
			/// </summary>
			public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
		}
	}
}

namespace Android.Content.PM
{
	public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1, SensorPortrait = 7 }

	public enum Permission { Denied = -1, Granted = 0 }

	public class PackageManager
	{
		/// <summary>No other app is installed on this phone.</summary>
		public Android.Content.Intent GetLaunchIntentForPackage(string packageName) => null;
	}
}

namespace Android.Net
{
	public class Uri
	{
		readonly string text;
		Uri(string text) { this.text = text; }
		public static Uri Parse(string uriString) => new Uri(uriString);
		public override string ToString() => text;
	}
}

namespace Android.Net.Wifi
{
	public class WifiManager { }
}

namespace Android.Widget
{
	public class Toast { }
}

namespace Android.Provider
{
	public static class Settings
	{
		public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
	}
}

namespace Android.Locations
{
	public class LocationManager
	{
		public const string GpsProvider = "gps";

		/// <summary>The GPS is on when the launcher gives a position (SOLLAZA_GPS).</summary>
		public bool IsProviderEnabled(string provider) =>
			provider == GpsProvider && !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("SOLLAZA_GPS"));
	}
}

namespace Android.Content
{
	using Android.App;

	[Flags]
	public enum ActivityFlags { NewTask = 0x10000000 }

	public class Intent : Java.Lang.Object
	{
		public const string ActionView = "android.intent.action.VIEW";

		public Intent(string action) { Action = action; }
		public Intent(Context context, Type type) { ActivityType = type; }

		public string Action { get; }
		public Type ActivityType { get; }
		public Android.Net.Uri Data { get; private set; }

		/// <summary>
		/// Ignores the flags here; Android adds them to the intent.
		/// </summary>
		public Intent AddFlags(ActivityFlags flags) => this;
		public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
	}

	public class AssetManager
	{
		/// <summary>The app's assets: the Assets folder copied beside the program.</summary>
		public Stream Open(string fileName) =>
			File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", fileName));
	}

	public abstract class Context : Java.Lang.Object
	{
		public const string LocationService = "location";

		public AssetManager Assets { get; } = new AssetManager();
		public Android.Content.PM.PackageManager PackageManager { get; } = new Android.Content.PM.PackageManager();

		/// <summary>
		/// Any service other than location gives null here; Android returns the requested system
		/// service.
		/// </summary>
		public object GetSystemService(string name) => name == LocationService ? new Android.Locations.LocationManager() : null;

		/// <summary>An activity of the app is started on the UI loop; any other intent is printed as what the phone opens.</summary>
		public virtual void StartActivity(Intent intent)
		{
			if (intent.ActivityType != null)
				Phone.Post(() => Activity.Launch(intent.ActivityType, this as Activity));
			else
				Phone.Print("opened " + (intent.Data?.ToString() ?? intent.Action));
		}
	}
}

namespace Android.App
{
	using Android.Content;
	using Android.Content.PM;
	using Android.OS;

	[AttributeUsage(AttributeTargets.Class)]
	public class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public bool MainLauncher { get; set; }
		public bool NoHistory { get; set; }
		public ScreenOrientation ScreenOrientation { get; set; }
	}

	public static class Application
	{
		/// <summary>The application context: the activity in front.</summary>
		public static Context Context => Activity.Current;
	}

	public class Activity : Context
	{
		public static Activity Current { get; private set; }
		static readonly List<Activity> stack = new List<Activity>();

		public ScreenOrientation RequestedOrientation { get; set; }
		/// <summary>
		/// The activity itself here; on Android it is the wrapped base context, a different object.
		/// </summary>
		public Context BaseContext => this;

		/// <summary>Creates the activity and runs OnCreate, OnStart and OnResume; a NoHistory caller leaves the stack.</summary>
		internal static void Launch(Type type, Activity caller)
		{
			var activity = (Activity)System.Activator.CreateInstance(type);
			if (caller != null && caller.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
				caller.Finish();
			stack.Add(activity);
			Current = activity;
			activity.OnCreate(null);
			activity.OnStart();
			activity.OnResume();
		}

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		public virtual void OnCreate(Bundle savedInstanceState, PersistableBundle persistentState) { }
		protected virtual void OnStart() { }
		protected virtual void OnResume() { }

		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

		public void Finish()
		{
			stack.Remove(this);
			// Only removes the activity from the stack here; Android also takes it through its
			// pause, stop and destroy callbacks.
			if (Current == this) Current = stack.LastOrDefault();
		}
	}
}

namespace Android.Graphics
{
	/// <summary>A bitmap held as a SkiaSharp bitmap.</summary>
	public class Bitmap : Java.Lang.Object
	{
		public enum CompressFormat { Jpeg, Png }

		public Bitmap(SKBitmap bitmap) { Skia = bitmap; }

		public SKBitmap Skia { get; }

		public bool Compress(CompressFormat format, int quality, Stream stream)
		{
			using (var data = Skia.Encode(format == CompressFormat.Png ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Jpeg, quality))
				data.SaveTo(stream);
			return true;
		}
	}
}

namespace Android.Views
{
	using Android.Content;

	public class MotionEvent : Java.Lang.Object
	{
		readonly float x, y;
		public MotionEvent(float x, float y) { this.x = x; this.y = y; }
		public float GetX() => x;
		public float GetY() => y;
	}

	/// <summary>A native view: touches reach it through Touch and GenericMotion.</summary>
	public class View : Java.Lang.Object
	{
		public class TouchEventArgs : EventArgs
		{
			public TouchEventArgs(MotionEvent e) { Event = e; }
			public MotionEvent Event { get; }
		}

		public class GenericMotionEventArgs : EventArgs
		{
			public GenericMotionEventArgs(MotionEvent e) { Event = e; }
			public MotionEvent Event { get; }
		}

		public View(Context context) { Context = context; }

		public Context Context { get; }

#pragma warning disable CS0067 // no finger on this screen
		public event EventHandler<TouchEventArgs> Touch;
		public event EventHandler<GenericMotionEventArgs> GenericMotion;
#pragma warning restore CS0067
	}

	/// <summary>Turns a finger's down and up events into a fling for its listener.</summary>
	public class GestureDetector : Java.Lang.Object
	{
		public class SimpleOnGestureListener : Java.Lang.Object
		{
			public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;
		}

		readonly SimpleOnGestureListener listener;
		MotionEvent down;

		public GestureDetector(SimpleOnGestureListener listener) { this.listener = listener; }

		public bool OnTouchEvent(MotionEvent e)
		{
			if (down == null) { down = e; return true; }
			var start = down;
			down = null;
			// Any second event ends a fling here, with velocity taken as ten times the distance.
			// Android measures velocity over time and ignores slow moves.
			return listener.OnFling(start, e, (e.GetX() - start.GetX()) * 10, (e.GetY() - start.GetY()) * 10);
		}
	}
}
