/*
 * Plain set of profile strings: a season year, several web links and a contact email, with no
 * validation.
 */
namespace sollaza.Models
{
    public class ProfilUrls
    {
        public string season_year {get; set; }
        public string sollaza_www_url { get; set;}
        public string sollaza_infos { get; set; }
        public string sollaza_license_url { get; set; }
        public string sollaza_rssfeed { get; set; }
        public string sollaza_cgu_url { get; set; }
        public string lost_license_url { get; set; }
        public string lost_password_url { get; set; }
        public string contact_email { get; set; }
    }
}
