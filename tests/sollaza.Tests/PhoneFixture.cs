using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Xamarin.Forms.Platform.Android;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace sollaza.Tests
{
	/// <summary>
	/// The web service replacement on a free localhost port, and the app started as the launcher starts it,
	/// each start with a data folder of its own.
	/// </summary>
	public sealed class PhoneFixture : IDisposable
	{
		readonly Process api;
		readonly System.Collections.Generic.List<string> phones = new System.Collections.Generic.List<string>();
		public string Server { get; }

		public PhoneFixture()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			Server = "http://127.0.0.1:" + port + "/";

			api = Process.Start(new ProcessStartInfo("dotnet", "sollaza.Api.dll --Logging:LogLevel:Default=Warning --urls " + Server.TrimEnd('/'))
			{
				WorkingDirectory = AppContext.BaseDirectory,
			});
			using (var http = new HttpClient())
				for (int i = 0; i < 300; i++)
				{
					try { if (http.GetAsync(Server + "api/news").Result.StatusCode == HttpStatusCode.Forbidden) break; }
					catch (AggregateException) { }
					Thread.Sleep(100);
				}
			Environment.SetEnvironmentVariable("SOLLAZA_SERVER", Server);
		}

		/// <summary>Starts the app on a new phone (a new data folder) and returns its first screen.</summary>
		public string StartPhone()
		{
			// Work the last phone still has queued (a properties save) goes to its own data folder first.
			Phone.WaitIdle();
			string data = Path.Combine(Path.GetTempPath(), "sollaza-phone-" + Guid.NewGuid().ToString("N"));
			phones.Add(data);
			Environment.SetEnvironmentVariable("SOLLAZA_DATA", data);
			// A new phone: no push topic followed yet.
			Plugin.FirebasePushNotification.CrossFirebasePushNotification.Current.UnsubscribeAll();
			// and the machine's own network state, with no page of an earlier phone listening to it
			Plugin.Connectivity.CrossConnectivity.Current = new Plugin.Connectivity.Connectivity();
			Phone.Start(typeof(sollaza.Droid.MainActivity).Assembly);
			return Phone.Screen();
		}

		/// <summary>A new phone, past the consent and the first-launch guide: the home menu.</summary>
		public string Home()
		{
			StartPhone();
			return Do("tap 2", "back");
		}

		/// <summary>A new phone with the member signed in from the home menu's sign-in page.</summary>
		public string SignIn(string licence, string password)
		{
			Home();
			Do("tap login", "type LoginEntry " + licence, "type PwdEntry " + password);
			return Do("tap " + Handle("Connexion"));
		}

		public static string Do(params string[] commands)
		{
			string screen = null;
			foreach (var command in commands) screen = Phone.Run(command);
			return screen;
		}

		/// <summary>The handle of the view showing text on the screen now.</summary>
		public static string Handle(string text)
		{
			var m = Regex.Match(Phone.Screen(), @"(?m)(?:^\s*(\S+)  [a-z ]+: |\[(\S+)\] )" + Regex.Escape(text) + "( |$)");
			Assert.True(m.Success, "no view shows " + text);
			return m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value;
		}

		public void Dispose()
		{
			try { api.Kill(true); } catch (InvalidOperationException) { }
			foreach (var data in phones)
				try { Directory.Delete(data, true); } catch (IOException) { }
		}
	}

	[CollectionDefinition("phone")]
	public class PhoneCollection : ICollectionFixture<PhoneFixture> { }
}
