/*
 * Platform hook that opens the given URL in a browser.
 */
namespace sollaza.Interfaces
{
	public interface ISpecificServices
	{
		void OpenBrowser(string url);
	}
}
