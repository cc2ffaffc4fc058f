// Stand-in for Plugin.ExternalMaps: no maps app here; a navigation prints what the phone would open.
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Plugin.ExternalMaps
{
	public class ExternalMaps
	{
		public Task<bool> NavigateTo(string name, double latitude, double longitude)
		{
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "opened map {0} ({1}, {2})", name, latitude, longitude));
			return Task.FromResult(true);
		}
	}

	public static class CrossExternalMaps
	{
		public static ExternalMaps Current { get; } = new ExternalMaps();
	}
}
