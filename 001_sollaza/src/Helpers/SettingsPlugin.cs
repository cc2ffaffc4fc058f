/*
 * Exposes the shared store of Plugin.Settings as typed static properties; each one reads and
 * writes the value kept under a key equal to its own property name. A getter gives 0, false or an
 * empty string when nothing was stored. Setters write through at once and nothing is cached, so
 * every read goes to the store.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace sollaza.Helpers
{
    /// <summary>
    /// Values from the app parameters (ads delay, rules, hard card), kept by Plugin.Settings so that
    /// they survive a restart.
    /// </summary>
    public static class SettingsPlugin
    {
        private static ISettings AppSettings
        {
            // Fetched on each access; this class holds nothing itself.
            get { return CrossSettings.Current; }
        }

        /// <summary>
        /// Seconds the interstitial waits when the parameters give no delay.
        /// </summary>
        public static int AdsDefaultDelay
        {
            // A constant, not stored: it stays 5 whatever the parameters say, and nothing here
            // links it to AdsDelay.
            get { return 5; }
        }

        public static int AdsDelay
        {
            // The key is the text "AdsDelay" from nameof, so renaming this property would lose the
            // value already kept on phones. An unset value gives 0.
            get { return AppSettings.GetValueOrDefault(nameof(AdsDelay), 0); }
            set { AppSettings.AddOrUpdateValue(nameof(AdsDelay), value); }
        }

        public static int RulesVersion
        {
            get { return AppSettings.GetValueOrDefault(nameof(RulesVersion), 0); }
            set { AppSettings.AddOrUpdateValue(nameof(RulesVersion), value); }
        }

        /// <summary>
        /// Version of the rules file on the phone.
        /// </summary>
        public static int RulesCurrentVersion
        {
            // There is no setter here: this reads 0 until the "RulesCurrentVersion" key is written
            // some other way. RulesVersion is a separate key.
            get { return AppSettings.GetValueOrDefault(nameof(RulesCurrentVersion), 0); }
        }

        public static bool RulesEpubStatus
        {
            // False until set.
            get { return AppSettings.GetValueOrDefault(nameof(RulesEpubStatus), false); }
            set { AppSettings.AddOrUpdateValue(nameof(RulesEpubStatus), value); }
        }

        public static string RulesName
        {
            // An unset value gives an empty string, as do the other string settings below.
            get { return AppSettings.GetValueOrDefault(nameof(RulesName), string.Empty); }
            set { AppSettings.AddOrUpdateValue(nameof(RulesName), value); }
        }

        public static string RulesPdfUrl
        {
            get { return AppSettings.GetValueOrDefault(nameof(RulesPdfUrl), string.Empty); }
            set { AppSettings.AddOrUpdateValue(nameof(RulesPdfUrl), value); }
        }

        public static string RulesEpubUrl
        {
            get { return AppSettings.GetValueOrDefault(nameof(RulesEpubUrl), string.Empty); }
            set { AppSettings.AddOrUpdateValue(nameof(RulesEpubUrl), value); }
        }

        public static string RulesIosUrl
        {
            get { return AppSettings.GetValueOrDefault(nameof(RulesIosUrl), string.Empty); }
            set { AppSettings.AddOrUpdateValue(nameof(RulesIosUrl), value); }
        }

        public static string RulesIosKey
        {
            get { return AppSettings.GetValueOrDefault(nameof(RulesIosKey), string.Empty); }
            set { AppSettings.AddOrUpdateValue(nameof(RulesIosKey), value); }
        }

        public static string RulesAndroidUrl
        {
            get { return AppSettings.GetValueOrDefault(nameof(RulesAndroidUrl), string.Empty); }
            set { AppSettings.AddOrUpdateValue(nameof(RulesAndroidUrl), value); }
        }

        public static string RulesAndroidKey
        {
            get { return AppSettings.GetValueOrDefault(nameof(RulesAndroidKey), string.Empty); }
            set { AppSettings.AddOrUpdateValue(nameof(RulesAndroidKey), value); }
        }

        public static string HardCardIcon
        {
            get { return AppSettings.GetValueOrDefault(nameof(HardCardIcon), string.Empty); }
            set { AppSettings.AddOrUpdateValue(nameof(HardCardIcon), value); }
        }

        public static string HardCardText
        {
            // Used as the text of the hard-card button, so an unset value gives a blank button.
            get { return AppSettings.GetValueOrDefault(nameof(HardCardText), string.Empty); }
            set { AppSettings.AddOrUpdateValue(nameof(HardCardText), value); }
        }

        public static string HardCardURL
        {
            get { return AppSettings.GetValueOrDefault(nameof(HardCardURL), string.Empty); }
            set { AppSettings.AddOrUpdateValue(nameof(HardCardURL), value); }
        }
    }
}
