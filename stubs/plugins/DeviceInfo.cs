// Stand-in for Plugin.DeviceInfo and Version.Plugin: this machine stands in for the phone.
using System;
using System.Reflection;

namespace Plugin.DeviceInfo
{
	public class DeviceInfo
	{
		public string Manufacturer => "stand-in";
		public string DeviceName => Environment.MachineName;
		public string Platform => "Android";
		public string Version => Environment.OSVersion.VersionString;
	}

	public static class CrossDeviceInfo
	{
		public static DeviceInfo Current { get; } = new DeviceInfo();
	}
}

namespace Version.Plugin
{
	public class VersionInfo
	{
		/// <summary>The version of the program that runs the app (the launcher plays the installed package).</summary>
		public string Version => (Assembly.GetEntryAssembly() ?? typeof(VersionInfo).Assembly).GetName().Version.ToString();
	}

	public static class CrossVersion
	{
		public static VersionInfo Current { get; } = new VersionInfo();
	}
}
