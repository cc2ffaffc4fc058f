/*
 * Downloads the app's parameters and writes them into local settings. getParameters sends a GET to
 * the parameters endpoint with the three user headers, maps the JSON body onto RequestResult and
 * takes the first entry. Before returning that entry it passes it to saveParams, which copies each
 * non-null field into SettingsPlugin, so stored settings are already updated when the caller
 * receives the object. Any exception from request building, sending or parsing is caught and
 * turned into null, the same result as a non-200 status or an empty results list.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Forms;
using sollaza.Models;
using sollaza.Util;
using sollaza.Services;
using sollaza.Helpers;
using Newtonsoft.Json;

namespace sollaza.Services
{
    public class ParametersRestClient
    {
        /// <summary>
        /// Built once per instance when the field initializer runs.
        /// </summary>
        private readonly string Url = UrlHelper.FormUrlRestAPI(UrlHelper.ACTION_PARAMETERS);

        public ParametersRestClient()
        {
        }

        public async Task<Parameters> getParameters()
        {
            // The whole exchange sits inside the try, so a missing App, a network failure or
            // malformed JSON all end in the null return below rather than an exception for the
            // caller.
            try
            {
                App currentApp = (Application.Current as App);
                var request = new HttpRequestMessage(HttpMethod.Get, new Uri(Url));
                //Security On WebSite
                HeaderSecurity hs = new HeaderSecurity();
                request.Headers.Add("ff-pkey", currentApp.getSollazaPkey);
                request.Headers.Add("ff-security", hs.generateHeaderForApi(currentApp.currentUSerPwd));
                request.Headers.Add("ff-license", currentApp.currentUserLicence);

                var response = await HttpClientHelper.sendRequestAsync(request);
                
                // Unlike the other clients, a non-200 response is not read here; control falls
                // straight through to the null return.
                if (response != null && response.StatusCode.CompareTo(System.Net.HttpStatusCode.OK) == 0
                    && response.Content != null)
                {
                    var responseContent = JsonConvert.DeserializeObject<RequestResult>(await response.Content.ReadAsStringAsync());
                    if ( (responseContent.results != null) &&
                         (responseContent.results.Count > 0))
                    {
                        // Settings are saved first and then the same object is returned. If
                        // saveParams throws, the catch turns the whole call into null even though
                        // some settings may already have been written.
                        saveParams(responseContent.results[0]);
                        return responseContent.results[0];
                    }
                    else return null;
                }
                return null;
            }
            catch (Exception ex) {
                return null;
            }
        }

        /// <summary>
        /// Null fields are skipped, so a value the server leaves out keeps whatever was stored
        /// before. For example, if rules_version is absent but rules_name is present, only
        /// RulesName changes. A null myParam writes nothing.
        /// </summary>
        private void saveParams(Parameters myParam)
        {
            if (myParam != null)
            {
                if (myParam.ads_display_delay != null)
                {
                    SettingsPlugin.AdsDelay = myParam.ads_display_delay;
                }

                if (myParam.rules_version != null)
                {
                    SettingsPlugin.RulesVersion = myParam.rules_version;
                }

                if (myParam.rules_name != null)
                {
                    SettingsPlugin.RulesName = myParam.rules_name;
                }

                if (myParam.rules_epub_status != null)
                {
                    SettingsPlugin.RulesEpubStatus = myParam.rules_epub_status;
                }

                if (myParam.rules_pdf_url != null)
                {
                    SettingsPlugin.RulesPdfUrl = myParam.rules_pdf_url;
                }

                if (myParam.rules_epub_url != null)
                {
                    SettingsPlugin.RulesEpubUrl = myParam.rules_epub_url;
                }

                if (myParam.rules_ios_url != null)
                {
                    SettingsPlugin.RulesIosUrl = myParam.rules_ios_url;
                }

                if (myParam.rules_ios_key != null)
                {
                    SettingsPlugin.RulesIosKey = myParam.rules_ios_key;
                }

                if (myParam.rules_android_url != null)
                {
                    SettingsPlugin.RulesAndroidUrl = myParam.rules_android_url;
                }

                if (myParam.rules_android_key != null)
                {
                    SettingsPlugin.RulesAndroidKey = myParam.rules_android_key;
                }

                // The hard_card fields follow the same rule: each one overwrites its setting only
                // when the server sends a value.
                if (myParam.hard_card_icon != null)
                {
                    SettingsPlugin.HardCardIcon = myParam.hard_card_icon;
                }

                if (myParam.hard_card_text != null)
                {
                    SettingsPlugin.HardCardText = myParam.hard_card_text;
                }

                if (myParam.hard_card_url != null)
                {
                    SettingsPlugin.HardCardURL = myParam.hard_card_url;
                }
            }
        }

        /// <summary>
        /// Maps the response envelope by property name. Only the first element of results is used
        /// by getParameters.
        /// </summary>
        private class RequestResult
        {
            public int nbFound { get; set; }
            public double lastUpdate { get; set; }
            public List<Parameters> results { get; set; }
        }

    }
}
