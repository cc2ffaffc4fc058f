// Stand-in for Plugin.Connectivity: the machine's real network state (its network interfaces) and their
// change event, plus a switch (Connectivity.Forced) that the launcher's offline/online commands set.
using System;
using System.Net.NetworkInformation;

namespace Plugin.Connectivity.Abstractions
{
	public class ConnectivityChangedEventArgs : EventArgs
	{
		public bool IsConnected { get; set; }
	}
}

namespace Plugin.Connectivity
{
	using Plugin.Connectivity.Abstractions;

	public class Connectivity
	{
		bool? forced;

		public Connectivity()
		{
			try { NetworkChange.NetworkAvailabilityChanged += (s, e) => { if (forced == null) Raise(); }; }
			catch (PlatformNotSupportedException) { }
		}

		public bool IsConnected => forced ?? NetworkInterface.GetIsNetworkAvailable();

		/// <summary>null follows the machine; true or false stands for a phone put online or offline.</summary>
		public bool? Forced
		{
			get => forced;
			set { bool before = IsConnected; forced = value; if (before != IsConnected) Raise(); }
		}

		public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

		void Raise() => ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = IsConnected });
	}

	public static class CrossConnectivity
	{
		/// <summary>Settable so that each phone a test starts in one process begins with no listener.</summary>
		public static Connectivity Current { get; set; } = new Connectivity();
	}
}
