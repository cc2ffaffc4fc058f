using Version.Plugin;

namespace sollaza.Util
{
    public class UrlHelper
    {
        private static readonly string URL_UNSECURE_SCHEME = "http://";
        private static readonly string URL_SCHEME = "https://";

        /// <summary>
        /// Ends with a slash, so action paths are appended without a leading one.
        /// </summary>
        public static readonly string URL_ENDPOINT = "sportfederation.example/";
        private static readonly string URL_SUBDOMAIN_API = "api-rest.";
        private static readonly string URL_SUBDOMAIN_LICENSEES = "espacelicencie.";
        private static readonly string URL_SUBDOMAIN_WWW = "www.";
        // SOLLAZA_SERVER (e.g. "http://localhost:5080/") replaces scheme + subdomain + endpoint of every address.
        private static readonly string SERVER = System.Environment.GetEnvironmentVariable("SOLLAZA_SERVER");

        public static readonly string ACTION_AUTH = "www/auth";
        public static readonly string ACTION_SIGN_UP = "inscription/";
        public static readonly string ACTION_COMPETITION = "api/competitions";
        public static readonly string ACTION_COURSES = "api/courses";
        public static readonly string ACTION_FAVORITES_COURSES = "api/favoritecourses";
        public static readonly string ACTION_FRIENDLY_GAMES = "api/friendlygames";
        public static readonly string ACTION_GOLFS = "api/golfs";
        public static readonly string ACTION_LICENSEE = "api/licensee";
        public static readonly string ACTION_MYSPACE = "api/myspace";
        public static readonly string ACTION_PARAMETERS = "api/parameters";
        public static readonly string ACTION_RESULTS = "api/results";
        public static readonly string ACTION_TEETIMES = "api/teetimes";
        public static readonly string ACTION_HISTO_INDEX = "api/licensee/histo-index";
        public static readonly string ACTION_LICENCE_RECTO = "licence_nogold_2018_recto_landscape.png";
        public static readonly string ACTION_LICENCE_VERSO = "licence_2018_verso_landscape.png";
        public static readonly string ACTION_HISTOINDEX = "api/histoindex";
        public static readonly string ACTION_HISTOLEVEL = "api/histolevel";
        public static readonly string ACTION_NEWS = "api/news";
        public static readonly string ACTION_RSS_FEED = "ffgolfcontent/displaynewsrss/311";

        /// <summary>
        /// Query parameter added by FormUrlLicensee when isV2 is true.
        /// </summary>
        public static readonly string V2 = "ver=2";

        public static string FormUrlRestAPI(string action)
        {
            // For example, ACTION_NEWS yields scheme, "api-rest." subdomain, endpoint and
            // "api/news" joined with no separator added. SERVER is read once when the class
            // initializes, so later changes to the variable are not seen.
            string rawUri = (SERVER ?? URL_SCHEME + URL_SUBDOMAIN_API + URL_ENDPOINT) + action;

            return rawUri;
        }

        public static string FormUrlLicensee(string action, bool isV2 = false)
        {
            string rawUri;

            // With isV2, "?ver=2" follows the action text as is, e.g. "inscription/" becomes
            // "inscription/?ver=2" after the base.
            if (isV2)
            {
                rawUri = (SERVER ?? URL_SCHEME + URL_SUBDOMAIN_LICENSEES + URL_ENDPOINT) + action + "?" + V2;
            }
            else
            {
                rawUri = (SERVER ?? URL_SCHEME + URL_SUBDOMAIN_LICENSEES + URL_ENDPOINT) + action;
            }

            return rawUri;
        }

        /// <summary>
        /// A null action concatenates as empty, returning just the www base.
        /// </summary>
        public static string FormUrlWWW(string action = null)
        {
            string rawUri = (SERVER ?? URL_SCHEME + URL_SUBDOMAIN_WWW + URL_ENDPOINT) + action;

            return rawUri;
        }
    }
}
