// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init gives Xamarin.Forms its platform services (one UI
// loop, timers, ticker, "opened <uri>"), keeps Application.Properties in a file, registers the
// [assembly: Dependency] and ExportRenderer types; renderers are created for their elements as the platform
// would; the pages are shown by the phone's text screen (Phone.cs).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
	public static class Forms
	{
		public static Context Context { get; private set; }

		public static void Init(Context activity, Bundle bundle)
		{
			Context = activity;
			Device.PlatformServices = new PhonePlatformServices(activity.GetType().Assembly);
			Device.Info = new PhoneDeviceInfo();
			Device.SetIdiom(TargetIdiom.Phone);
			DependencyService.Register<ISystemResourcesProvider, PhoneSystemResources>();
			DependencyService.Register<IDeserializer, PhonePropertiesStore>();
			Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
		}
	}
}

namespace Xamarin.Forms
{
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class ExportRendererAttribute : HandlerAttribute
	{
		public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
	}
}

namespace Xamarin.Forms.Platform.Android
{
	public class FormsAppCompatActivity : global::Android.App.Activity
	{
		public int TabLayoutResource { get; set; }
		public int ToolbarResource { get; set; }

		protected void LoadApplication(Application application) => Phone.Load(application);
	}

	public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
	{
		public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
		public TElement OldElement { get; }
		public TElement NewElement { get; }
	}

	public interface IVisualElementRenderer
	{
		void SetElement(VisualElement element);
	}

	public class ViewRenderer<TView, TNativeView> : global::Android.Views.View, IVisualElementRenderer
		where TView : View where TNativeView : global::Android.Views.View
	{
		public ViewRenderer(Context context) : base(context) { }

		public TView Element { get; private set; }
		public TNativeView Control { get; private set; }

		public void SetElement(VisualElement element)
		{
			var old = Element;
			Element = (TView)element;
			OnElementChanged(new ElementChangedEventArgs<TView>(old, Element));
		}

		protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e) { }

		protected void SetNativeControl(TNativeView control) => Control = control;
	}

	public class ViewRenderer : ViewRenderer<View, global::Android.Views.View>
	{
		public ViewRenderer(Context context) : base(context) { }
	}

	public class PageRenderer : global::Android.Views.View, IVisualElementRenderer
	{
		public PageRenderer(Context context) : base(context) { }

		public VisualElement Element { get; private set; }

		public void SetElement(VisualElement element)
		{
			var old = Element as Page;
			if (old != null) old.PropertyChanged -= OnElementPropertyChanged;
			Element = element;
			element.PropertyChanged += OnElementPropertyChanged;
			OnElementChanged(new ElementChangedEventArgs<Page>(old, (Page)element));
		}

		protected virtual void OnElementChanged(ElementChangedEventArgs<Page> e) { }
		protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }
		protected virtual void OnAttachedToWindow() { }
		protected virtual void OnDetachedFromWindow() { }

		internal void Attach() => OnAttachedToWindow();

		internal void Detach()
		{
			Element.PropertyChanged -= OnElementPropertyChanged;
			OnDetachedFromWindow();
			Dispose();
		}
	}

	class PhonePlatformServices : IPlatformServices
	{
		readonly Assembly appAssembly;
		static readonly HttpClient http = new HttpClient();

		public PhonePlatformServices(Assembly appAssembly) { this.appAssembly = appAssembly; }

		public bool IsInvokeRequired => !Phone.IsUiThread;
		public string RuntimePlatform => Device.Android;
		/// <summary>
		/// Always Light here; Android reports the system's dark or light setting.
		/// </summary>
		public OSAppTheme RequestedTheme => OSAppTheme.Light;

		public void BeginInvokeOnMainThread(Action action) => Phone.Post(action);
		public Ticker CreateTicker() => new PhoneTicker();

		/// <summary>The app's assemblies: the Android head and the assemblies it references.</summary>
		public Assembly[] GetAssemblies()
		{
			var names = appAssembly.GetReferencedAssemblies().Select(n => n.Name).ToHashSet();
			return new[] { appAssembly }.Concat(AppDomain.CurrentDomain.GetAssemblies().Where(a => names.Contains(a.GetName().Name))).ToArray();
		}

		public string GetHash(string input) => GetMD5Hash(input);
		public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

		public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
		{
			switch (size)
			{
				case NamedSize.Micro: return 10;
				case NamedSize.Small: return 12;
				case NamedSize.Medium: return 17;
				case NamedSize.Large: return 22;
				case NamedSize.Title: return 24;
				case NamedSize.Subtitle: return 16;
				case NamedSize.Caption: return 12;
				case NamedSize.Header: return 96;
				default: return 14;
			}
		}

		public Color GetNamedColor(string name) => Color.Default;
		public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => http.GetStreamAsync(uri, cancellationToken);
		public IIsolatedStorageFile GetUserStoreForApplication() => new PhoneStorage();
		/// <summary>
		/// Prints the address here; Android starts an ACTION_VIEW activity for it.
		/// </summary>
		public void OpenUriAction(Uri uri) => Phone.Print("opened " + uri);
		public void StartTimer(TimeSpan interval, Func<bool> callback) => Phone.StartTimer(interval, callback);
		public void QuitApplication() => Phone.Print("app closed");
		/// <summary>
		/// Every view measures 0 × 0 here; Android measures the native view.
		/// </summary>
		public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
	}

	/// <summary>The app's own storage (Forms' image cache): the data folder's cache/.</summary>
	class PhoneStorage : IIsolatedStorageFile
	{
		static string Full(string path) => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "cache", path);

		public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(Full(path)); return Task.CompletedTask; }
		public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
		public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
		public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult((DateTimeOffset)File.GetLastWriteTimeUtc(Full(path)));
		public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
		public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
			Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
	}

	class PhoneTicker : Ticker
	{
		Timer timer;
		/// <summary>
		/// Fires every 16 ms from a thread-pool timer and is posted to the UI loop; Android drives
		/// the Forms ticker from a ValueAnimator.
		/// </summary>
		protected override void EnableTimer() => timer = new Timer(_ => Phone.Post(() => SendSignals(16)), null, 16, 16);
		protected override void DisableTimer() { timer?.Dispose(); timer = null; }
	}

	class PhoneDeviceInfo : DeviceInfo
	{
		/// <summary>
		/// A fixed 1080 × 1920 screen at scale 3 here; Android reads the real display.
		/// </summary>
		public override Size PixelScreenSize => new Size(1080, 1920);
		public override Size ScaledScreenSize => new Size(360, 640);
		public override double ScalingFactor => 3;
	}

	class PhoneSystemResources : ISystemResourcesProvider
	{
		/// <summary>
		/// Empty here; the Android provider supplies the Device.Styles text styles.
		/// </summary>
		public IResourceDictionary GetSystemResources() => new ResourceDictionary();
	}

	/// <summary>Application.Properties in PropertyStore.forms of the data folder (read without the UI loop).</summary>
	class PhonePropertiesStore : IDeserializer
	{
		static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "PropertyStore.forms");
		static readonly object gate = new object();

		public Task<IDictionary<string, object>> DeserializePropertiesAsync()
		{
			IDictionary<string, object> properties = new Dictionary<string, object>();
			lock (gate)
			{
				if (File.Exists(FilePath))
					foreach (var e in XDocument.Load(FilePath).Root.Elements("property"))
					{
						string type = (string)e.Attribute("type"), value = e.Value;
						// Only Boolean, Int32 and Double values come back typed here; others, such
						// as Int64 or DateTime, come back as strings. The Forms store keeps types
						// through a DataContractSerializer.
						properties[(string)e.Attribute("key")] = type == "Boolean" ? bool.Parse(value)
							: type == "Int32" ? int.Parse(value, CultureInfo.InvariantCulture)
							: type == "Double" ? double.Parse(value, CultureInfo.InvariantCulture) : (object)value;
					}
			}
			return Task.FromResult(properties);
		}

		public Task SerializePropertiesAsync(IDictionary<string, object> properties)
		{
			lock (gate)
			{
				var root = new XElement("properties", properties.Where(p => p.Value != null).Select(p => new XElement("property",
					new XAttribute("key", p.Key), new XAttribute("type", p.Value.GetType().Name), Convert.ToString(p.Value, CultureInfo.InvariantCulture))));
				Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
				new XDocument(root).Save(FilePath);
			}
			return Task.CompletedTask;
		}
	}

	/// <summary>The app's modal stack, as the Android platform keeps it.</summary>
	class PhoneNavigation : INavigation
	{
		internal readonly List<Page> Modals = new List<Page>();

		public IReadOnlyList<Page> ModalStack => Modals.ToList();
		public IReadOnlyList<Page> NavigationStack => new List<Page>();

		public Task PushModalAsync(Page modal) => PushModalAsync(modal, true);

		/// <summary>
		/// Ignores animated and completes at once here; on Android the task ends after the page is
		/// shown.
		/// </summary>
		public Task PushModalAsync(Page modal, bool animated)
		{
			Modals.Add(modal);
			Phone.SyncPages();
			return Task.CompletedTask;
		}

		public Task<Page> PopModalAsync() => PopModalAsync(true);

		public Task<Page> PopModalAsync(bool animated)
		{
			if (Modals.Count == 0) throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
			var page = Modals[Modals.Count - 1];
			Modals.RemoveAt(Modals.Count - 1);
			Phone.SyncPages();
			return Task.FromResult(page);
		}

		public void InsertPageBefore(Page page, Page before) => throw new InvalidOperationException("Use a NavigationPage.");
		public Task<Page> PopAsync() => throw new InvalidOperationException("PopAsync is not supported globally on Android, please use a NavigationPage.");
		public Task<Page> PopAsync(bool animated) => PopAsync();
		public Task PopToRootAsync() => PopAsync();
		public Task PopToRootAsync(bool animated) => PopAsync();
		public Task PushAsync(Page page) => throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
		public Task PushAsync(Page page, bool animated) => PushAsync(page);
		public void RemovePage(Page page) => throw new InvalidOperationException("Use a NavigationPage.");
	}
}
