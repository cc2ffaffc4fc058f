// Stand-in for Plugin.Geolocator: no GPS here, so the last known position comes from the setting
// SOLLAZA_GPS ("latitude,longitude", '.' decimals); none when it is unset.
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Plugin.Geolocator.Abstractions
{
	public class Position
	{
		public double Latitude { get; set; }
		public double Longitude { get; set; }
	}
}

namespace Plugin.Geolocator
{
	using Plugin.Geolocator.Abstractions;

	public class Geolocator
	{
		public Task<Position> GetLastKnownLocationAsync()
		{
			var parts = (Environment.GetEnvironmentVariable("SOLLAZA_GPS") ?? "").Split(',');
			if (parts.Length == 2
				&& double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
				&& double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var lon))
				return Task.FromResult(new Position { Latitude = lat, Longitude = lon });
			return Task.FromResult<Position>(null);
		}
	}

	public static class CrossGeolocator
	{
		public static Geolocator Current { get; } = new Geolocator();
	}
}
