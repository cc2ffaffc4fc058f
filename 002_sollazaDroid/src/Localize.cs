/*
 * Maps the device's Android locale to a .NET CultureInfo, and applies a chosen culture to the
 * current thread. GetCurrentCultureInfo turns the Java locale string into a .NET name, first
 * rewriting a few Android codes that .NET does not accept. It then tries that name, then a
 * language-only fallback built from PlatformCulture, and finally English. SetLocale changes only
 * the calling thread's culture and UI culture.
 */
using System;
using System.Globalization;
using System.Threading;
using Java.Util;
using sollaza.Helpers;

[assembly: Xamarin.Forms.Dependency(typeof(sollaza.Droid.Localize))]

namespace sollaza.Droid
{
    public class Localize : ILocalize
    {
        public void SetLocale(CultureInfo ci)
        {
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
        }

        public CultureInfo GetCurrentCultureInfo()
        {
            var netLanguage = "en";
            Locale androidLocale = Java.Util.Locale.Default;
            // Java locale strings use underscores, so "en_US" becomes "en-US" before the mapping
            // step.
            netLanguage = AndroidToDotnetLanguage(androidLocale.ToString().Replace("_", "-"));

            CultureInfo ci = null;
            try
            {
                ci = new CultureInfo(netLanguage);
            }
            catch (CultureNotFoundException)
            {
                try
                {
                    var fallback = ToDotnetFallbackLanguage(new PlatformCulture(netLanguage));
                    ci = new CultureInfo(fallback);
                }
                catch (CultureNotFoundException)
                {
                    // English is the last resort, so a culture-not-found failure never leaves ci
                    // null.
                    ci = new CultureInfo("en");
                }
            }

            return ci;
        }

        private string AndroidToDotnetLanguage(string androidLanguage)
        {
            var netLanguage = androidLanguage;
            // Only these exact strings are rewritten; any other locale name, including one with an
            // extra variant part, passes through unchanged.
            switch (androidLanguage)
            {
                case "ms-BN": // "Malay (Brunei)"
                case "ms-MY": // "Malay (Malaysia)"
                case "ms-SG": // "Malay (Singapore)"
                    netLanguage = "ms";
                    break;
                case "in-ID": // Indonesian (Indonesia)
                    netLanguage = "id-ID";
                    break;
                case "gsw-CH": // Schwiizertüütsch (Swiss German)
                    netLanguage = "de-CH"; // German (Switzerland)
                    break;
                default:
                    break;
            }

            return netLanguage;
        }

        private string ToDotnetFallbackLanguage(PlatformCulture platCulture)
        {
            var netLanguage = platCulture.LanguageCode; // use the first part of the identifier (two chars, usually);

            switch (platCulture.LanguageCode)
            {
                case "gsw":
                    netLanguage = "de-CH";
                    break;
            }

            return netLanguage;
        }
    }
}
