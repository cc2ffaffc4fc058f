/*
 * Turns a date string into long, capitalized display text. It parses with the given format or the
 * ISO-style default. It then writes a fixed pattern for French UI culture, or the culture's full
 * "F" pattern otherwise, and returns the input unchanged when parsing fails. GetDateTimeFormat
 * supplies the format from the app's news_date_format parameter, with the same default.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace sollaza.Util
{
    public class DateTimeHelper
    {
        public static string GetFormattedDateTimeForStringDateTime(string dtString, string dtFormat)
        {
            // This value equals DateTime.MinValue, and it stays set when parsing throws, so the
            // later MinValue check treats it as failure.
            DateTime dateTime = new DateTime();

            try
            {
                string newStringDateTimeFormat = string.IsNullOrEmpty(dtFormat) ? "yyyy-MM-ddTHH:mm:ssZ" : dtFormat;
                dateTime = DateTime.ParseExact(dtString, newStringDateTimeFormat, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                // Parsing error
            }

            if (dateTime != DateTime.MinValue)
            {
                // French output spells out weekday and month with a 24-hour time, e.g. a parsed
                // value becomes "Vendredi 01 mai 2020, 14:30:00" after capitalizing.
                if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.Equals("fr"))
                {
                    return CapitalizeFirstLetter(string.Format("{0:dddd dd MMMM yyyy, HH:mm:ss}", dateTime));
                }
                else
                {
                    return CapitalizeFirstLetter(string.Format("{0:F}", dateTime));
                }
            }
            else
            {
                return dtString;
            }
        }

        /// <summary>
        /// Would throw on an empty string, but the formatted dates passed here are never empty.
        /// </summary>
        private static string CapitalizeFirstLetter(string str)
        {
            return str[0].ToString().ToUpper() + str.Substring(1);
        }

        public static string GetDateTimeFormat()
        {
            string dateFormat = string.Empty;
            App _application = Application.Current as App;

            if (_application.appParameters != null && !string.IsNullOrEmpty(_application.appParameters.news_date_format))
                dateFormat = _application.appParameters.news_date_format;
            else
                dateFormat = "yyyy-MM-ddTHH:mm:ssZ";

            return dateFormat;
        }
    }
}
