/*
 * Platform hook that shows a text message as a long or short alert.
 */
namespace sollaza
{
    public interface IToast
    {
        void LongAlert(string message);
        void ShortAlert(string message);
    }
}
