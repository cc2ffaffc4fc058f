/*
 * Fetches the current user's licence from the REST licensee endpoint, and can post one back to it.
 * Both requests carry the same three authentication headers built from values held by the running
 * App. A fetched licence drives three follow-ups in order: a tolerance alert chosen by comparing
 * today with the licence's dates, the profile's access flags, and the title of the help-menu
 * licence entry.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using sollaza.Util;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace sollaza.Services
{
    public class LicenceInstaller
    {
        /// <summary>
        /// Built once per instance; the GET and the POST both target this same address.
        /// </summary>
        private readonly string Url = UrlHelper.FormUrlRestAPI(UrlHelper.ACTION_LICENSEE);
        /// <summary>
        /// Receives the access flags that getMyLicence writes, so it must be non-null whenever a
        /// fetch returns at least one licence.
        /// </summary>
        private Models.MyProfil myProfil;

        public LicenceInstaller(Models.MyProfil myProfil = null)
        {
            this.myProfil = myProfil;
        }

        /// <summary>
        /// Returns null when there is no response, the status is not 200, or the result list is
        /// null or empty. Otherwise the first licence is the one used and returned, and any further
        /// results are ignored.
        /// </summary>
        public async Task<Models.Licence> getMyLicence()
        {
            App app = Application.Current as App;

            var request = new HttpRequestMessage(HttpMethod.Get, new Uri(Url));
            HeaderSecurity hs = new HeaderSecurity();
            request.Headers.Add("ff-pkey", app.getSollazaPkey);
            request.Headers.Add("ff-security", hs.generateHeaderForApi(app.currentUSerPwd));
            request.Headers.Add("ff-license", app.currentUserLicence);

            var response = await HttpClientHelper.sendRequestAsync(request);
            if (response != null && (int)response.StatusCode == 200 && response.Content != null)
            {
                string responseJSON = await response.Content.ReadAsStringAsync();
                // The currency replacement runs on the raw text before Json.NET deserializes it
                // into the result wrapper.
                RequestResult requestResult = JsonConvert.DeserializeObject<RequestResult>(Util.StringHelper.ReplaceUnicodeCurrencies(responseJSON));

                if (requestResult.results != null && requestResult.results.Count > 0)
                {
                    Models.Licence licence = requestResult.results[0];
                    // The alert methods queue their dialogs on the main thread and return at once,
                    // so this await does not wait for the user to close the alert.
                    await ShowTolerancePopup(licence);
                    // Full access depends on service_end_date, the same field whose expiry
                    // switches the alert to its harsher wording.
                    myProfil.fullAccessProvided = isFullAccessProvidedForDate(requestResult.results[0].service_end_date);
                    // sollaza_access is a numeric flag; only the value 1 grants the access label.
                    myProfil.isSollaZaAccessUser = requestResult.results[0].sollaza_access == 1;
                    updateHelpMenuLicenseLabel(app, myProfil.isSollaZaAccessUser);
                    return requestResult.results[0];
                }
                else
                    return null;
            }                     
            else
                return null;
        }

        /// <summary>
        /// Mirrors the JSON envelope of the response; of its fields, only results is read here.
        /// </summary>
        private class RequestResult
        {
          public int nbFound { get; set; }
          public double lastUpdate { get; set; }
          public List<Models.Licence> results { get; set; }
        }

        /// <summary>
        /// Returns true only for a 200 response with content; any other status or a null response
        /// gives false, with no detail about why.
        /// </summary>
        public async Task<bool> postLicence(Models.Licence licence)
        {
            App app = Application.Current as App;
            var request = new HttpRequestMessage(HttpMethod.Post, new Uri(Url));
            request.Headers.Add("ff-pkey", app.getSollazaPkey);
            HeaderSecurity hs = new HeaderSecurity();
            request.Headers.Add("ff-security", hs.generateHeaderForApi(app.currentUSerPwd));
            request.Headers.Add("ff-license", app.currentUserLicence);
            // The licence is serialized as JSON for the body, under the declared media type shown.
            request.Content = new StringContent(JsonConvert.SerializeObject(licence), Encoding.UTF8, "application/x-www-form-urlencoded");

            var response = await HttpClientHelper.sendRequestAsync(request);
            if (response != null && (int)response.StatusCode == 200 && response.Content != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Popup 
        /// </summary>
        private async Task ShowTolerancePopup(Models.Licence licence)
        {
            try
            {
                // DateTime.Parse follows the current culture, unlike isFullAccessProvidedForDate,
                // which requires exactly dd/MM/yyyy. A parse failure here lands in the catch, and
                // no alert is shown.
                DateTime service_end_date = DateTime.Parse(licence.service_end_date);
                DateTime end_date = DateTime.Parse(licence.validity_end_date);
                DateTime today = DateTime.Now.Date;

                // While the validity end date is still ahead, the licence is current and no alert
                // is needed.
                if (today < end_date)
                    return;

                // Paliers
                if (today > end_date && today <= service_end_date)
                {
                    await ShowText1(licence.linkage_code, licence.service_end_date, licence.license_year + 1);
                }
                else if (today > service_end_date)
                {
                    await ShowText2(licence.linkage_code);
                }

            }
            catch (Exception ex)
            {

            }
        }

       
        /// <summary>
        /// linkage_code selects the wording and buttons. Codes 1 and 2 get a single OK button.
        /// Codes 3 and 13 offer Ignorer and Renouveler. Any other code shows nothing.
        /// </summary>
        private async Task ShowText1(int code, string serviceEndDate, int year)
        {
            string message = string.Empty;
            if (code == 1 || code == 2)
            {
                message = string.Format("À partir du {0}, certaines fonctionnalités de votre application SollaZa seront accessibles uniquement aux licenciés {1}.\n\nNous vous invitons à renouveler votre licence dans votre club pour continuer à bénéficier de ces services." +
                "", serviceEndDate, year);
             
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Application.Current.MainPage.DisplayAlert("Délai de tolérance", message, "OK");
                });

            }
            else if (code == 3)
            {
                message = string.Format("À partir du {0}, certaines fonctionnalités de votre application SollaZa seront accessibles uniquement aux licenciés {1}.\n\nNous vous invitons à renouveler votre licence dans votre club pour continuer à bénéficier de ces services.\n\nSi vous le souhaitez, vous pouvez également renouveler votre licence en tant qu’indépendant en cliquant sur le bouton ci-dessous et choisir le rattachement à un club.", serviceEndDate, year);

                Device.BeginInvokeOnMainThread(async () =>
                {
                    // DisplayAlert returns true for the accept button (Ignorer) and false for
                    // cancel (Renouveler), so a false result means the user chose to renew and the
                    // browser is opened.
                    var rst = await Application.Current.MainPage.DisplayAlert("Délai de tolérance", message, "Ignorer", "Renouveler");
                    if (!rst)
                        Device.OpenUri(new Uri("https://licence-portal.example/commande-licence/identification"));
                });

            }
            else if (code == 13)
            {
                message = string.Format("À partir du {0}, certaines fonctionnalités de votre application SollaZa seront accessibles uniquement aux licenciés {1}.\n\nNous vous invitons à renouveler votre licence pour continuer à bénéficier de ces services.", serviceEndDate, year);
                
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var rst = await Application.Current.MainPage.DisplayAlert("Délai de tolérance", message, "Ignorer", "Renouveler");
                    if (!rst)
                        Device.OpenUri(new Uri("https://licence-portal.example/commande-licence/identification"));
                });
            }
        }

        /// <summary>
        /// Uses the same code-to-button mapping as ShowText1, but without the date or year, because
        /// restriction has already begun.
        /// </summary>
        private async Task ShowText2(int code)
        {
            string message = string.Empty;
            if (code == 1 || code == 2)
            {
                message = "Le statut de votre licence ne vous permet pas d'accéder à l'ensemble des fonctionnalités de votre application SollaZa. Nous vous invitons à renouveler votre licence dans votre club pour continuer à en bénéficier.";
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Application.Current.MainPage.DisplayAlert("Délai de tolérance", message, "OK");
                });
            }
            else if (code == 3)
            {
                message = "Nous vous invitons à renouveler votre licence dans votre club pour continuer à bénéficier de l'ensemble des fonctionnalités de votre application SollaZa.\n\nSi vous le souhaitez, vous pouvez également renouveler votre licence en tant qu’indépendant en cliquant sur le bouton ci-dessous et choisir le rattachement à un club.";
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var rst = await Application.Current.MainPage.DisplayAlert("Délai de tolérance", message, "Ignorer", "Renouveler");
                    if (!rst)
                        Device.OpenUri(new Uri("https://licence-portal.example/commande-licence/identification"));
                });
            }
            else if (code == 13)
            {
                message = "Le statut de votre licence ne vous permet pas d'accéder à l'ensemble des fonctionnalités de votre application SollaZa. Nous vous invitons à renouveler votre licence pour continuer à en bénéficier.";
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var rst = await Application.Current.MainPage.DisplayAlert("Délai de tolérance", message, "Ignorer", "Renouveler");
                    if (!rst)
                        Device.OpenUri(new Uri("https://licence-portal.example/commande-licence/identification"));
                });
            }
        }
    
        /// <summary>
        /// A string that does not match dd/MM/yyyy leaves licenceEndDate at default(DateTime), and
        /// the sentinel check below turns that into false. Only the date part is compared, so an
        /// end date equal to today still grants access.
        /// </summary>
        public bool isFullAccessProvidedForDate(String strExpirationDate)
        {
            DateTime licenceEndDate;

            licenceEndDate = new DateTime();
            DateTime.TryParseExact(strExpirationDate, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out licenceEndDate);
            if(licenceEndDate == new DateTime())
            {
                return false; // unknown format : not supposed to happen
            }
            else
            {
                return licenceEndDate.Date >= DateTime.Today;
            }
        }

        /// <summary>
        /// Works only when the main page is a NavigationPage whose current page is a HelpMenu
        /// containing an item with id 0. In any other state, the failed cast or the missing item
        /// throws, the catch absorbs it, and the title stays unchanged.
        /// </summary>
        public void updateHelpMenuLicenseLabel(Application app, bool isSollaZaAccessUser)
        {
            try
            {
                ((app.MainPage as NavigationPage).CurrentPage as HelpMenu).mainMenu.Where(item => item.id == 0).FirstOrDefault().Title = isSollaZaAccessUser ? Resx.AppResources.mySollaZaAccess.ToUpper() : Resx.AppResources.mylicence.ToUpper();
            }
            catch(Exception e)
            {
                string s = e.Message;
            }
        }
    }
}
