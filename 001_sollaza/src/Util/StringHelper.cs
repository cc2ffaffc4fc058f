using System;
using System.Globalization;
using System.Linq;
using System.Net;

namespace sollaza.Util
{
    public static class StringHelper
    {
        public static string ReplaceUnicodeCurrencies(string content)
        {
            if (content.Contains("\\u0080"))
                content = content.Replace("\\u0080", "€");

            if (content.Contains("\\u0024"))
                content = content.Replace("\\u0024", "$");

            return content;
        }

        public static string DecodeHtml(string strFrom)
        {
            string strTo = strFrom;
            try
            {
                strTo = WebUtility.HtmlDecode(strFrom);
            }
            catch { }
            return strTo;
        }
        public static double parseDouble(string val)
        {
            double result = 0;
            // Maps the Unicode minus sign to '-' first, and a failed parse leaves 0. For example,
            // "−3.5" gives -3.5, but "1,000" gives 0 because thousands separators are not allowed.
            double.TryParse(val.Replace("−", "-"), System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowTrailingSign | System.Globalization.NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out result);
            return result;
        }
    }
}
