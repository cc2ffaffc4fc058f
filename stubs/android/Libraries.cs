// Stand-ins for the Android parts of outside libraries: AndroidX permissions (granted), FFImageLoading and
// ZXing.Net.Mobile initialisation, ZXing.Mobile's Bitmap writer built on the served ZXing.Net, and the Android
// halves of Plugin.CurrentActivity, Plugin.DeviceOrientation and Plugin.Permissions.
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using SkiaSharp;
using Xamarin.Forms.Platform.Android;
using ZXing.Common;
using ZXing.Rendering;

namespace AndroidX.Core.Content
{
	public static class ContextCompat
	{
		public static Permission CheckSelfPermission(Context context, string permission) => Permission.Granted;
	}
}

namespace AndroidX.Core.App
{
	public static class ActivityCompat
	{
		/// <summary>Every permission is granted; the answer reaches the activity later, as on a phone.</summary>
		public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) =>
			Phone.Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, Array.ConvertAll(permissions, p => Permission.Granted)));
	}
}

namespace FFImageLoading.Forms.Platform
{
	public static class CachedImageRenderer
	{
		public static void Init(bool? enableFastRenderer) { }
	}
}

namespace ZXing.Net.Mobile.Forms.Android
{
	public static class Platform
	{
		public static void Init() { }
	}
}

namespace ZXing.Mobile
{
	public class BarcodeWriter : ZXing.BarcodeWriter<Bitmap> { }

	/// <summary>Draws the barcode matrix black on white.</summary>
	public class BitmapRenderer : IBarcodeRenderer<Bitmap>
	{
		public Bitmap Render(BitMatrix matrix, ZXing.BarcodeFormat format, string content) => Render(matrix, format, content, null);

		public Bitmap Render(BitMatrix matrix, ZXing.BarcodeFormat format, string content, EncodingOptions options)
		{
			var bitmap = new SKBitmap(matrix.Width, matrix.Height);
			for (int y = 0; y < matrix.Height; y++)
				for (int x = 0; x < matrix.Width; x++)
					bitmap.SetPixel(x, y, matrix[x, y] ? SKColors.Black : SKColors.White);
			return new Bitmap(bitmap);
		}
	}
}

namespace Plugin.CurrentActivity
{
	public class CurrentActivity
	{
		public Activity Activity { get; set; }
	}

	public static class CrossCurrentActivity
	{
		public static CurrentActivity Current { get; } = new CurrentActivity();
	}
}

namespace Plugin.DeviceOrientation.Abstractions
{
	public enum DeviceOrientations { Undefined, Landscape, Portrait }

	public class OrientationChangedEventArgs : EventArgs { }
}

namespace Plugin.DeviceOrientation
{
	using Plugin.DeviceOrientation.Abstractions;

	/// <summary>The phone stays upright: a lock does nothing.</summary>
	public class DeviceOrientation
	{
		public void LockOrientation(DeviceOrientations orientation) { }
#pragma warning disable CS0067 // the phone is never turned
		public event EventHandler<OrientationChangedEventArgs> OrientationChanged;
#pragma warning restore CS0067
	}

	public static class CrossDeviceOrientation
	{
		public static DeviceOrientation Current { get; } = new DeviceOrientation();
	}
}

namespace Plugin.Permissions
{
	public class PermissionsImplementation
	{
		public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

		/// <summary>No permission request of the plug-in is ever pending here.</summary>
		public void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
	}
}
