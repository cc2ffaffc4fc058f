namespace sollaza.Helpers
{
    /// <summary>
    /// A platform locale name ("pt-BR") and its language part ("pt").
    /// </summary>
    public class PlatformCulture
    {
        public PlatformCulture(string platformCultureString)
        {
            LanguageCode = platformCultureString.Split('-')[0];
        }

        public string LanguageCode { get; private set; }
    }
}
