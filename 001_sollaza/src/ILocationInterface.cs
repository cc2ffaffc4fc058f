/*
 * Platform hook, taking no arguments, that asks to enable location.
 */
namespace sollaza
{
	public interface ILocationInterface
	{
		void askEnableLocation();
	}
}
