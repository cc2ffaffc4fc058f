/*
 * Lets shared code read and set the current culture through platform code.
 */
using System.Globalization;


namespace sollaza
{
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();
        void SetLocale(CultureInfo ci);
    }
}
