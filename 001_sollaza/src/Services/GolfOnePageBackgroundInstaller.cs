/*
 * Declares the callback signature that reports progress as a double percentage.
 */
using PCLStorage;
using Plugin.Connectivity;

using sollaza.Persistence;
using sollaza.Models;

namespace sollaza.Services
{
	public delegate void golfOnePageInstalled(double percentage);
}
