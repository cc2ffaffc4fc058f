// Stand-in for Microsoft.AppCenter (Analytics, Crashes): no analytics service here; Start only records the call.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
	public static class AppCenter
	{
		public static List<Type> StartedServices { get; } = new List<Type>();

		public static void Start(string appSecret, params Type[] services) => StartedServices.AddRange(services);
	}
}

namespace Microsoft.AppCenter.Analytics
{
	public static class Analytics { }
}

namespace Microsoft.AppCenter.Crashes
{
	public static class Crashes { }
}
