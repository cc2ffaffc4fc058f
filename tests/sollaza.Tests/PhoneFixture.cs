using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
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
			string data = Path.Combine(Path.GetTempPath(), "sollaza-phone-" + Guid.NewGuid().ToString("N"));
			Environment.SetEnvironmentVariable("SOLLAZA_DATA", data);
			Phone.Start(typeof(sollaza.Droid.MainActivity).Assembly);
			return Phone.Screen();
		}

		public void Dispose()
		{
			try { api.Kill(true); } catch (InvalidOperationException) { }
		}
	}

	[CollectionDefinition("phone")]
	public class PhoneCollection : ICollectionFixture<PhoneFixture> { }
}
