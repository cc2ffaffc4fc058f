/*
 * Data shapes for a licence record: year, number and status codes, club, several end dates, image
 * URLs for both card faces, a LicenceActions set of URLs and a list of TextDisplay layout entries.
 * Values stay as the raw strings or integers they arrive as; no date is parsed, and several
 * integer statuses have their display text in separate string fields.
 */
using System;
using System.Collections.Generic;

namespace sollaza.Models
{
    /// <summary>
    /// Groups the four action URLs offered for a licence; nothing here checks or builds them.
    /// </summary>
    public class LicenceActions
    {
        public String renew_url { get; set; }
        public String modify_url { get; set; }
        public String duplicata_url { get; set; }
        public String attestation_url { get; set; }
    }

    public class Licence
    {
        public int license_year { get; set; }
        public String license_id { get; set; }
        public String license_number { get; set; }
        /// <summary>
        /// A numeric code paired with license_status_text, so display code can show that string
        /// instead of mapping the number itself.
        /// </summary>
        public int license_status { get; set; }
        public String license_status_text { get; set; }
        public int sollaza_access { get; set; }
        public String license_sex { get; set; }
        public String club_name { get; set; }
        public String club_shortname { get; set; }
        /// <summary>
        /// These dates are plain strings, so compare or sort them only after parsing.
        /// </summary>
        public String validity_end_date { get; set; }
        public String service_end_date { get; set; }
        public String validity_limit_date_3m { get; set; }
        public int license_create_year { get; set; }
        public String order_date { get; set; }
        public String sport_status { get; set; }
        public int cmed_status { get; set; }
        public int greencard_status { get; set; }
        public String greencard_text { get; set; }
        public String ehcp { get; set; }
        public String ehcp_date { get; set; }
        public String b1 { get; set; }
        public String b2 { get; set; }
        public String b3 { get; set; }
        public String b4 { get; set; }
        public String b5 { get; set; }
        public String b6 { get; set; }
        public String b7 { get; set; }
        public String b8 { get; set; }
        public String b9 { get; set; }
        public String b10 { get; set; }
        public String b11 { get; set; }
        public String b12 { get; set; }
        public String f1 { get; set; }
        public String f2 { get; set; }
        public String image_front_url { get; set; }
        public String image_back_url { get; set; }

        public LicenceActions actions { get; set; }

        public String tee_forward_color { get; set; }
        public String cmed_text { get; set; }
        public String cmed_end_text { get; set; }
        public String djf_text { get; set; }

        public int linkage_code { get; set; }

        /// <summary>
        /// Each entry carries its own license_year, so a consumer can choose the entry for the
        /// licence's year rather than assume a single one.
        /// </summary>
        public List<TextDisplay> text_display { get; set; }
    }

    public class TextDisplay
    {
        public int license_year { get; set; }

        /// <summary>
        /// Offsets, colours and font sizes for two text lines on the recto; colours are strings and
        /// must be converted before use.
        /// </summary>
        public int rectoStepX { get; set; }
        public int rectoStepY { get; set; }
        public String rectoTextColorLine1 { get; set; }
        public int rectoFontSizeLine1 { get; set; }
        public String rectoTextColorLine2 { get; set; }
        public int rectoFontSizeLine2 { get; set; }
    }
}
