// The phone's screen and touch, as text: one UI loop (with its SynchronizationContext) runs the app; after the
// UI has settled the current page is printed (title, toolbar, each visible view with a handle, list rows,
// open dialogs), and typed commands act on it: tap, type, toggle, pick, item, context, refresh, menu, back,
// answer, offline, online, push, quit. Start() is what the launcher runs.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Plugin.Connectivity;
using Plugin.FirebasePushNotification;
using SkiaSharp;
using SkiaSharp.Views;
using SkiaSharp.Views.Forms;
using Xamarin.Forms.Internals;
using XFShapeView;
using XForms = Xamarin.Forms;

namespace Xamarin.Forms.Platform.Android
{
	public static class Phone
	{
		// ---- the UI loop

		static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
		static Thread uiThread;
		static int pending, httpInFlight, idleWorkers;
		static long lastActivity;
		static readonly StringWriter output = new StringWriter();

		public static bool IsUiThread => Thread.CurrentThread == uiThread;

		/// <summary>Everything the phone printed since it started (screens are not included).</summary>
		public static string Output { get { lock (output) return output.ToString(); } }

		/// <summary>Exceptions that reached the UI loop: on a phone, each would have closed the app.</summary>
		public static List<Exception> Crashes { get; } = new List<Exception>();

		public static void Print(string line) => Console.Out.WriteLine(line);

		/// <summary>The console, also kept in Output (the stand-ins print what the phone opens).</summary>
		class Tee : TextWriter
		{
			readonly TextWriter console;
			public Tee(TextWriter console) { this.console = console; }
			public override Encoding Encoding => console.Encoding;
			public override void Write(char value) { lock (output) output.Write(value); console.Write(value); }
			public override void Write(string value) { lock (output) output.Write(value); console.Write(value); }
			public override void WriteLine(string value) { lock (output) output.WriteLine(value); console.WriteLine(value); }
		}

		public static void Post(Action action)
		{
			Interlocked.Increment(ref pending);
			queue.Add(action);
		}

		/// <summary>Work the phone will do soon: counted as pending until it runs.</summary>
		public static void PostDelayed(TimeSpan delay, Action action)
		{
			Interlocked.Increment(ref pending);
			Timer timer = null;
			timer = new Timer(_ => { timer.Dispose(); queue.Add(action); }, null, delay, Timeout.InfiniteTimeSpan);
		}

		public static void StartTimer(TimeSpan interval, Func<bool> callback)
		{
			Timer timer = null;
			timer = new Timer(_ => Post(() =>
			{
				if (!callback()) timer.Dispose();
			}), null, interval, interval);
		}

		class UiContext : SynchronizationContext
		{
			public override void Post(SendOrPostCallback d, object state) => Phone.Post(() => d(state));
			public override void Send(SendOrPostCallback d, object state)
			{
				if (IsUiThread) d(state); else Invoke(() => d(state));
			}
			public override SynchronizationContext CreateCopy() => this;
		}

		static void Loop()
		{
			SynchronizationContext.SetSynchronizationContext(new UiContext());
			foreach (var action in queue.GetConsumingEnumerable())
			{
				try
				{
					action();
					SyncPages();
				}
				catch (Exception e)
				{
					// Unlike Android, where an exception nobody catches on the main thread ends
					// the process, the loop records the exception and goes on with the next queued
					// action, so the app keeps running after a crash.
					Crashes.Add(e);
					Print("crash: " + e.GetType().Name + ": " + e.Message);
				}
				finally
				{
					Interlocked.Exchange(ref lastActivity, Stopwatch.GetTimestamp());
					Interlocked.Decrement(ref pending);
				}
			}
		}

		static T Invoke<T>(Func<T> func)
		{
			if (IsUiThread) return func();
			T result = default;
			Exception error = null;
			using (var done = new ManualResetEventSlim())
			{
				Post(() => { try { result = func(); } catch (Exception e) { error = e; } finally { done.Set(); } });
				done.Wait();
			}
			if (error != null) throw new InvalidOperationException(error.Message, error);
			return result;
		}

		static void Invoke(Action action) => Invoke(() => { action(); return 0; });

		/// <summary>Waits until the UI loop and the app's web requests have been quiet for a moment.</summary>
		public static void WaitIdle(int quietMs = 150, int maxMs = 30000)
		{
			var watch = Stopwatch.StartNew();
			int own = Math.Max(idleWorkers, Thread.CurrentThread.IsThreadPoolThread ? 1 : 0);
			while (watch.ElapsedMilliseconds < maxMs)
			{
				// Background work (the app's database and web calls) also keeps the phone busy.
				ThreadPool.GetMaxThreads(out int max, out _);
				ThreadPool.GetAvailableThreads(out int available, out _);
				if (max - available > own || ThreadPool.PendingWorkItemCount > 0) Interlocked.Exchange(ref lastActivity, Stopwatch.GetTimestamp());
				long quiet = (Stopwatch.GetTimestamp() - Interlocked.Read(ref lastActivity)) * 1000 / Stopwatch.Frequency;
				if (Volatile.Read(ref pending) == 0 && Volatile.Read(ref httpInFlight) == 0 && quiet >= quietMs)
					return;
				Thread.Sleep(10);
			}
		}

		class HttpObserver : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
		{
			public void OnNext(DiagnosticListener listener)
			{
				if (listener.Name == "HttpHandlerDiagnosticListener") listener.Subscribe(this);
			}

			public void OnNext(KeyValuePair<string, object> e)
			{
				if (e.Key == "System.Net.Http.HttpRequestOut.Start") Interlocked.Increment(ref httpInFlight);
				else if (e.Key == "System.Net.Http.HttpRequestOut.Stop") { Interlocked.Decrement(ref httpInFlight); Interlocked.Exchange(ref lastActivity, Stopwatch.GetTimestamp()); }
			}

			public void OnCompleted() { }
			public void OnError(Exception error) { }
		}

		// ---- start, as the launcher does

		/// <summary>
		/// Gives the app its data folder (SOLLAZA_DATA, HOME pointed at it, with Documents/) and locale
		/// (SOLLAZA_LOCALE, fr_FR by default), starts the UI loop and the MainLauncher activity of the app,
		/// then waits until the app has loaded and settled.
		/// </summary>
		public static void Start(Assembly androidApp)
		{
			string data = Path.GetFullPath(Environment.GetEnvironmentVariable("SOLLAZA_DATA") ?? "phone-data");
			Directory.CreateDirectory(Path.Combine(data, "Documents"));
			Environment.SetEnvironmentVariable("HOME", data);

			string locale = Environment.GetEnvironmentVariable("SOLLAZA_LOCALE") ?? "fr_FR";
			Java.Util.Locale.Default = new Java.Util.Locale(locale);
			var culture = new CultureInfo(locale.Replace('_', '-'));
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = culture;
			CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = culture;

			if (uiThread == null)
			{
				Console.SetOut(new Tee(Console.Out));
				DiagnosticListener.AllListeners.Subscribe(new HttpObserver());
				MessagingCenter.Subscribe<Page, AlertArguments>(dialogs, "Xamarin.SendAlert", (page, args) => dialogs.Add(args));
				MessagingCenter.Subscribe<Page, ActionSheetArguments>(dialogs, "Xamarin.ShowActionSheet", (page, args) => dialogs.Add(args));
				uiThread = new Thread(Loop) { IsBackground = true, Name = "UI" };
				uiThread.Start();
			}

			// Pool threads the host keeps busy before the app runs (a test runner's) are not the app's work.
			ThreadPool.GetMaxThreads(out int max, out _);
			ThreadPool.GetAvailableThreads(out int available, out _);
			idleWorkers = max - available;

			var launcher = androidApp.GetTypes().First(t => t.GetCustomAttribute<global::Android.App.ActivityAttribute>()?.MainLauncher == true);
			App = null;
			Post(() => global::Android.App.Activity.Launch(launcher, null));
			var watch = Stopwatch.StartNew();
			while (App == null && watch.ElapsedMilliseconds < 60000) Thread.Sleep(20);
			WaitIdle();
		}

		// ---- the application and its pages

		public static Application App { get; private set; }
		static readonly PhoneNavigation navigation = new PhoneNavigation();
		static List<Page> shown = new List<Page>();
		static readonly Dictionary<Page, PageRenderer> pageRenderers = new Dictionary<Page, PageRenderer>();
		static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> viewRenderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();
		static bool syncing, syncAgain;

		internal static void Load(Application application)
		{
			application.NavigationProxy.Inner = navigation;
			navigation.Modals.Clear();
			dialogs.Clear();
			shown = new List<Page>();
			application.PropertyChanged += (s, e) =>
			{
				// A new MainPage replaces the whole window, modal pages included.
				if (e.PropertyName == nameof(Application.MainPage)) navigation.Modals.Clear();
			};
			App = application;
			application.SendStart();
			SyncPages();
		}

		/// <summary>The page in front: the top modal page, else the main page.</summary>
		static Page Root => navigation.Modals.LastOrDefault() ?? App?.MainPage;

		static IEnumerable<Page> Chain(Page page)
		{
			if (page == null) yield break;
			yield return page;
			IEnumerable<Page> inner = Enumerable.Empty<Page>();
			if (page is FlyoutPage flyout)
				inner = (flyout.IsPresented ? Chain(flyout.Flyout) : Enumerable.Empty<Page>()).Concat(Chain(flyout.Detail));
			else if (page is IPageContainer<Page> container)
				inner = Chain(container.CurrentPage);
			foreach (var p in inner) yield return p;
		}

		/// <summary>Sends Disappearing to the pages no longer on screen and Appearing to the new ones, creating and
		/// releasing the renderers the app registered, as the platform does when pages come and go.</summary>
		internal static void SyncPages()
		{
			if (App == null) return;
			if (syncing) { syncAgain = true; return; }
			syncing = true;
			try
			{
				do
				{
					syncAgain = false;
					var now = Chain(Root).ToList();
					var gone = shown.Where(p => !now.Contains(p)).Reverse().ToList();
					var added = now.Where(p => !shown.Contains(p)).ToList();
					shown = now;
					foreach (var page in gone)
					{
						page.SendDisappearing();
						if (pageRenderers.TryGetValue(page, out var renderer) && !navigation.Modals.Contains(page))
						{
							pageRenderers.Remove(page);
							renderer.Detach();
						}
					}
					foreach (var page in added)
					{
						page.IsPlatformEnabled = true;
						if (!pageRenderers.ContainsKey(page) && CreateRenderer(page) is PageRenderer renderer)
						{
							pageRenderers[page] = renderer;
							renderer.Attach();
						}
						page.SendAppearing();
					}
				}
				while (syncAgain);
			}
			finally { syncing = false; }
		}

		static IVisualElementRenderer CreateRenderer(VisualElement element)
		{
			var type = Registrar.Registered.GetHandlerType(element.GetType());
			if (type == null || !typeof(IVisualElementRenderer).IsAssignableFrom(type)) return null;
			var renderer = (IVisualElementRenderer)Activator.CreateInstance(type, Forms.Context);
			renderer.SetElement(element);
			return renderer;
		}

		// ---- the text screen

		static readonly List<object> dialogs = new List<object>();
		static readonly Dictionary<string, object> handles = new Dictionary<string, object>();
		static readonly HashSet<VisualElement> focusable = new HashSet<VisualElement>();
		static Dictionary<object, string> names = new Dictionary<object, string>();
		static int counter;

		/// <summary>The x:Name fields of the pages on screen (and their focus requests, as a platform handles them).</summary>
		static void CollectNames()
		{
			names = new Dictionary<object, string>(ReferenceEqualityComparer.Instance);
			foreach (var page in shown)
				for (var type = page.GetType(); type != null && type.Assembly != typeof(Page).Assembly; type = type.BaseType)
					foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (!typeof(Element).IsAssignableFrom(field.FieldType) && !typeof(ToolbarItem).IsAssignableFrom(field.FieldType)) continue;
						var value = field.GetValue(page);
						if (value == null || names.ContainsKey(value)) continue;
						names[value] = field.Name;
						if (value is VisualElement ve && focusable.Add(ve))
							ve.FocusChangeRequested += (s, e) => { e.Result = true; SetFocused(ve, e.Focus); };
					}
		}

		static void SetFocused(VisualElement element, bool focused)
		{
			var key = (BindablePropertyKey)typeof(VisualElement).GetField("IsFocusedPropertyKey", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			((IElementController)element).SetValueFromRenderer(key, focused);
		}

		static string Handle(object element)
		{
			if (!names.TryGetValue(element, out var name)) name = (++counter).ToString();
			handles[name] = element;
			return name;
		}

		/// <summary>What the phone shows now.</summary>
		public static string Screen() => Invoke(() =>
		{
			var text = new StringBuilder();
			handles.Clear();
			counter = 0;
			CollectNames();
			var page = shown.LastOrDefault();
			if (page == null) return "(no page)";

			var flyout = shown.OfType<FlyoutPage>().FirstOrDefault();
			text.AppendLine("=== " + (string.IsNullOrEmpty(page.Title) ? page.GetType().Name : page.Title) + " ===" + (flyout != null ? "  (menu)" : ""));
			var items = shown.SelectMany(p => p.ToolbarItems).ToList();
			if (items.Count > 0)
				text.AppendLine("toolbar: " + string.Join("  ", items.Select(i => "[" + Handle(i) + "] " + i.Text)));
			if (flyout != null && flyout.IsPresented)
			{
				text.AppendLine("--- menu ---");
				Describe(flyout.Flyout, text, "");
				text.AppendLine("--- page ---");
			}
			Describe(page, text, "");

			foreach (var picker in focusable.Where(v => v.IsFocused && (v is DatePicker || v is TimePicker || v is Picker)))
				text.AppendLine("[open " + Handle(picker) + "] " + Value(picker) + "  (pick " + names.GetValueOrDefault(picker, "?") + " VALUE)");
			var dialog = dialogs.FirstOrDefault();
			if (dialog is AlertArguments alert)
				text.AppendLine("[alert] " + alert.Title + " - " + alert.Message + "  buttons: " + string.Join(" | ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null)));
			else if (dialog is ActionSheetArguments sheet)
				text.AppendLine("[sheet] " + sheet.Title + "  buttons: " + string.Join(" | ", sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel }).Where(b => b != null)));
			return text.ToString().TrimEnd();
		});

		static IEnumerable<Element> Children(Element element)
		{
			if (element is ContentPage cp) return cp.Content == null ? Enumerable.Empty<Element>() : new[] { cp.Content };
			return ((IElementController)element).LogicalChildren;
		}

		static string Value(VisualElement view)
		{
			switch (view)
			{
				// The date is always shown as dd/MM/yyyy and the time as hh:mm, whatever the
				// picker's Format and the locale, unlike Xamarin, which formats with
				// DatePicker.Format and TimePicker.Format ("d" and "t" by default).
				case DatePicker d: return d.Date.ToString("dd/MM/yyyy");
				case TimePicker t: return t.Time.ToString(@"hh\:mm");
				case Picker p: return (p.SelectedItem?.ToString() ?? "") + " of " + string.Join(", ", p.Items);
				default: return "";
			}
		}

		/// <summary>The line of a view, or null for a view that shows nothing by itself.</summary>
		static string Line(VisualElement view)
		{
			switch (view)
			{
				case Label l: return string.IsNullOrEmpty(l.Text) && l.FormattedText == null ? null : "label: " + (l.Text ?? l.FormattedText.ToString());
				case Button b: return "button: " + b.Text + (b.IsEnabled ? "" : " (disabled)");
				case ImageButton ib: return "image button: " + Source(ib.Source);
				case SearchBar sb: return "search: " + (string.IsNullOrEmpty(sb.Text) ? "(" + sb.Placeholder + ")" : sb.Text);
				case Entry e: return "entry: " + (string.IsNullOrEmpty(e.Text) ? "(" + e.Placeholder + ")" : e.IsPassword ? new string('*', e.Text.Length) : e.Text);
				case Editor ed: return "editor: " + ed.Text;
				case Switch s: return "switch: " + (s.IsToggled ? "on" : "off");
				case DatePicker _: case TimePicker _: case Picker _: return "picker: " + Value(view);
				case Image i: return i.Source == null ? null : "image: " + Source(i.Source);
				case ActivityIndicator a: return a.IsRunning ? "loading..." : null;
				case ProgressBar pb: return "progress: " + (int)Math.Round(pb.Progress * 100) + " %";
				case WebView w: return "web: " + WebText(w.Source);
				case SKCanvasView canvas: return "canvas: " + (canvas.Snapshot == null ? "(not painted)" : canvas.Snapshot.Width + "x" + canvas.Snapshot.Height + " painted") + (canvas.EnableTouchEvents ? " (tap to touch)" : "");
				case ShapeView shape: return "shape: " + shape.ShapeType.ToString().ToLowerInvariant() + " " + shape.Color.ToHex();
				default:
					if (view.GetType().Name == "AdControlView")
					{
						if (!viewRenderers.TryGetValue(view, out _)) viewRenderers.Add(view, CreateRenderer(view));
						return "ad: (no ad)";
					}
					return view is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any() ? "tap: " + Texts(view) : null;
			}
		}

		static string Source(ImageSource source)
		{
			switch (source)
			{
				case FileImageSource f: return f.File;
				case UriImageSource u: return u.Uri?.ToString();
				case StreamImageSource _: return "(picture)";
				default: return source?.ToString() ?? "";
			}
		}

		static string WebText(WebViewSource source)
		{
			if (source is UrlWebViewSource url) return url.Url;
			if (source is HtmlWebViewSource html && html.Html != null)
			{
				var text = Regex.Replace(Regex.Replace(html.Html, @"<(script|style)[^>]*>.*?</\1>", " ", RegexOptions.Singleline), "<[^>]+>", " ");
				text = Regex.Replace(WebUtility.HtmlDecode(text), @"\s+", " ").Trim();
				return text.Length > 300 ? text.Substring(0, 300) + "..." : text;
			}
			return "";
		}

		/// <summary>The texts shown inside a view, joined; with handles, what can be tapped gets one.</summary>
		static string Texts(Element element) => Texts(element, false);

		/// <summary>With handles (a cell of a grid row), what can be tapped gets one and the texts are joined by spaces.</summary>
		static string Texts(Element element, bool withHandles)
		{
			var parts = new List<string>();
			void Walk(Element e)
			{
				if (e is VisualElement v && !v.IsVisible) return;
				if (e is Label l && !string.IsNullOrEmpty(l.Text)) parts.Add(l.Text);
				else if (e is Button b) parts.Add(withHandles ? "[" + Handle(b) + "] " + b.Text : b.Text);
				else if (withHandles && e is View tv && tv.GestureRecognizers.Count > 0) parts.Add("[" + Handle(tv) + "]");
				else if (e is Image i && i.Source != null) parts.Add("[" + Source(i.Source) + "]");
				else if (e is ShapeView s) parts.Add("(" + s.ShapeType.ToString().ToLowerInvariant() + " " + s.Color.ToHex() + ")");
				else if (e.GetType().Name == "AdControlView") parts.Add("(ad)");
				foreach (var c in Children(e)) Walk(c);
			}
			Walk(element);
			return string.Join(withHandles ? " " : " | ", parts);
		}

		static void Describe(Element element, StringBuilder text, string indent)
		{
			foreach (var child in Children(element))
			{
				if (!(child is VisualElement view) || !view.IsVisible) continue;
				if (view is ListView list) { DescribeList(list, text, indent); continue; }
				if (view is Grid grid && grid.Children.Count > 12)
				{
					text.AppendLine(indent + Handle(grid) + ": grid");
					foreach (var row in grid.Children.Where(c => c.IsVisible).GroupBy(Grid.GetRow).OrderBy(g => g.Key))
						text.AppendLine(indent + "  row " + row.Key + ": " + string.Join(" | ", row.OrderBy(Grid.GetColumn).Select(c => Texts(c, true))));
					continue;
				}
				var line = Line(view);
				if (line != null) text.AppendLine(indent + Handle(view) + "  " + line);
				// A shape or a tapped layout already shows the texts inside it.
				if (line == null || !(view is ShapeView || line.StartsWith("tap: "))) Describe(view, text, indent);
			}
		}

		/// <summary>The cell of a row, made from the list's template as the platform makes it.</summary>
		static Cell CellFor(ListView list, object item)
		{
			var template = list.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : list.ItemTemplate;
			var cell = template?.CreateContent() as Cell ?? new TextCell { Text = item?.ToString() };
			cell.Parent = list;
			cell.BindingContext = item;
			return cell;
		}

		static void DescribeList(ListView list, StringBuilder text, string indent)
		{
			var rows = list.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
			text.AppendLine(indent + Handle(list) + ": list, " + rows.Count + " rows" + (list.IsRefreshing ? " (refreshing)" : ""));
			for (int i = 0; i < rows.Count; i++)
			{
				var cell = CellFor(list, rows[i]);
				string line;
				switch (cell)
				{
					case ImageCell ic: line = string.Join(" | ", new[] { ic.Text, ic.Detail, Source(ic.ImageSource) }.Where(s => !string.IsNullOrEmpty(s))); break;
					case TextCell tc: line = string.Join(" | ", new[] { tc.Text, tc.Detail }.Where(s => !string.IsNullOrEmpty(s))); break;
					case ViewCell vc: line = vc.View == null ? "" : Texts(vc.View); break;
					default: line = ""; break;
				}
				var actions = cell.ContextActions.Select(a => a.Text).ToList();
				text.AppendLine(indent + "  " + (i + 1) + ". " + line + (actions.Count > 0 ? "  (context: " + string.Join(", ", actions) + ")" : ""));
			}
		}

		// ---- commands

		/// <summary>Runs one typed command on the UI loop, waits for the UI to settle and returns the screen.</summary>
		public static string Run(string command)
		{
			command = command.Trim();
			if (command.Length == 0) return Screen();
			string error;
			try { error = Invoke(() => Execute(command)); }
			catch (InvalidOperationException e)
			{
				// An exception out of the app's handler: on a phone, the app would close.
				Crashes.Add(e.InnerException);
				error = "crash: " + e.InnerException.GetType().Name + ": " + e.InnerException.Message;
			}
			if (error != null) Print(error);
			WaitIdle();
			return Screen();
		}

		static object Find(string handle)
		{
			if (handles.TryGetValue(handle, out var element)) return element;
			CollectNames();
			return names.FirstOrDefault(n => n.Value == handle).Key;
		}

		static string Execute(string command)
		{
			var words = command.Split(' ', 2);
			string verb = words[0], rest = words.Length > 1 ? words[1].Trim() : "";
			string handle = rest.Split(' ')[0], arg = rest.Length > handle.Length ? rest.Substring(handle.Length).Trim() : "";
			switch (verb)
			{
				case "menu":
					var flyout = shown.OfType<FlyoutPage>().FirstOrDefault();
					if (flyout == null) return "no menu on this page";
					flyout.IsPresented = !flyout.IsPresented;
					return null;
				case "back": return Back();
				case "answer": return Answer(rest);
				case "offline": CrossConnectivity.Current.Forced = false; return null;
				case "online": CrossConnectivity.Current.Forced = true; return null;
				case "push":
					var parts = rest.Split('|', 2);
					CrossFirebasePushNotification.Current.Deliver(new Dictionary<string, object> { ["title"] = parts[0].Trim(), ["body"] = parts.Length > 1 ? parts[1].Trim() : "" });
					return null;
			}

			var target = Find(handle);
			if (target == null) return "no view " + handle;
			switch (verb)
			{
				case "tap": return Tap(target);
				case "type":
					// The whole text is set in one assignment and Completed follows at once,
					// unlike a keyboard on the platform, which changes Text one keystroke at a
					// time, so TextChanged runs once here instead of once per character.
					if (target is Entry entry) { entry.Text = arg; entry.SendCompleted(); return null; }
					if (target is SearchBar search) { search.Text = arg; search.OnSearchButtonPressed(); return null; }
					if (target is Editor editor) { editor.Text = arg; editor.SendCompleted(); return null; }
					return handle + " takes no text";
				case "toggle":
					if (target is Switch sw) { sw.IsToggled = !sw.IsToggled; return null; }
					return handle + " is not a switch";
				case "pick": return Pick((VisualElement)target, arg);
				case "item":
				case "context":
					if (!(target is ListView list)) return handle + " is not a list";
					var words2 = arg.Split(' ', 2);
					var rows = list.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
					if (!int.TryParse(words2[0], out int n) || n < 1 || n > rows.Count) return "no row " + words2[0];
					var cell = CellFor(list, rows[n - 1]);
					if (verb == "item") { list.NotifyRowTapped(n - 1, cell); return null; }
					var action = cell.ContextActions.FirstOrDefault(a => a.Text == (words2.Length > 1 ? words2[1] : ""));
					if (action == null) return "no action " + (words2.Length > 1 ? words2[1] : "");
					((IMenuItemController)action).Activate();
					return null;
				case "refresh":
					if (target is ListView lv) { lv.SendRefreshing(); return null; }
					if (target is RefreshView rv) { rv.IsRefreshing = true; return null; }
					return handle + " cannot be refreshed";
				default: return "unknown command " + verb;
			}
		}

		static string Tap(object target)
		{
			switch (target)
			{
				case ToolbarItem item: ((IMenuItemController)item).Activate(); return null;
				// Only Clicked is sent, without the Pressed and Released that a finger on the
				// platform raises before it, so handlers of those two events never run from a tap
				// command.
				case Button button: if (!button.IsEnabled) return "disabled"; ((IButtonController)button).SendClicked(); return null;
				// Unlike the Button case above, a disabled ImageButton is still clicked here; on
				// the platform a view with IsEnabled false takes no touch.
				case ImageButton imageButton: ((IButtonController)imageButton).SendClicked(); return null;
				// Only Pressed is sent, at the fixed point (10, 10); a tap on the platform also
				// sends Released, so a handler that waits for the finger to lift never sees it.
				case SKCanvasView canvas: canvas.SendTouch(SKTouchAction.Pressed, new SKPoint(10, 10)); return null;
				case View view:
					var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
					if (taps.Count == 0) return "nothing happens";
					// Every tap recognizer of the view fires on one tap, whatever its
					// NumberOfTapsRequired, unlike Xamarin, where a recognizer that asks for two
					// taps does not fire on a single one.
					foreach (var tap in taps) tap.SendTapped(view);
					return null;
				default: return "nothing happens";
			}
		}

		static string Pick(VisualElement target, string value)
		{
			var fr = CultureInfo.GetCultureInfo("fr-FR");
			switch (target)
			{
				case DatePicker d:
					// Dates are read only as dd/MM/yyyy and times only as HH:mm with the fr-FR
					// culture, whatever the app's locale; a Picker choice must match the item text
					// exactly, case included.
					if (!DateTime.TryParseExact(value, "dd/MM/yyyy", fr, DateTimeStyles.None, out var date)) return "date as dd/MM/yyyy";
					d.Date = date;
					break;
				case TimePicker t:
					if (!TimeSpan.TryParseExact(value, @"hh\:mm", fr, out var time)) return "time as HH:mm";
					t.Time = time;
					break;
				case Picker p:
					int index = p.Items.IndexOf(value);
					if (index < 0) return "no choice " + value;
					p.SelectedIndex = index;
					break;
				default: return "not a picker";
			}
			// Focus is given and taken back at once, so the picker's Focused and Unfocused
			// handlers both run within one command, whereas on the platform the picker's dialog
			// stays open between the two.
			SetFocused(target, true);
			SetFocused(target, false);
			return null;
		}

		static string Back()
		{
			var flyout = shown.OfType<FlyoutPage>().FirstOrDefault();
			if (flyout != null && flyout.IsPresented) { flyout.IsPresented = false; return null; }
			var root = Root;
			if (root == null) return null;
			if (root.SendBackButtonPressed()) return null;
			if (navigation.Modals.Count > 0) { _ = navigation.PopModalAsync(); return null; }
			// Nothing is closed or paused here: the app stays on the same page and gets no
			// OnSleep, whereas on Android an unhandled back press on the last page leaves the
			// activity.
			return "the app goes to the background";
		}

		static string Answer(string button)
		{
			var dialog = dialogs.FirstOrDefault();
			if (dialog is AlertArguments alert)
			{
				if (button != alert.Accept && button != alert.Cancel) return "no button " + button;
				dialogs.RemoveAt(0);
				alert.SetResult(button == alert.Accept);
				return null;
			}
			if (dialog is ActionSheetArguments sheet)
			{
				if (!sheet.Buttons.Contains(button) && button != sheet.Cancel && button != sheet.Destruction) return "no button " + button;
				dialogs.RemoveAt(0);
				sheet.SetResult(button);
				return null;
			}
			return "no dialog open";
		}
	}
}
