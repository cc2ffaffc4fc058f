/*
 * SQLite row for a golf club, built from the nested Golf model. Nested parts are stored as compact
 * JSON text in string columns so the row stays flat, and the description keeps only its French
 * text. Reading gps, photos or courses back as objects needs deserializing that text.
 */
using System;
using SQLite;

using Newtonsoft.Json;


namespace sollaza.Models
{
    [Table("Golfs")]
    public class GolfTable
    {
        /// <summary>
        /// SQLite assigns Id on insert and it is unrelated to club_id, so the key alone does not
        /// stop two rows for the same club.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public String club_id { get; set; }
        public String club_name { get; set; }
        public String club_shortname { get; set; }
        public String club_structure { get; set; }
        public String club_category { get; set; }
        public String address1 { get; set; }
        public String postal_code { get; set; }
        public String city { get; set; }
        public String tel { get; set; }
        public String www_url { get; set; }
        public String email { get; set; }
        public String dept_name { get; set; }
        public String dept_id { get; set; }
        public String league_name { get; set; }
        public String desc { get; set; }
        public int nb_holes { get; set; }
        public int nb_courses { get; set; }
        public String gps { get; set; }
        public String photos { get; set; }
        public String courses { get; set; }
        /// <summary>
        /// fromJsonObj does not fill distFromMe or dist; they stay null and 0 until the caller sets
        /// them.
        /// </summary>
        public String distFromMe { get; set; }
        public int dist { get; set; }

        /// <summary>
        /// g and g.desc must be non-null, since g.desc.fr is read directly and would throw
        /// NullReferenceException. A null gps, photos or courses is serialized as the text null,
        /// not skipped, and Formatting.None keeps the JSON free of whitespace.
        /// </summary>
        public static GolfTable fromJsonObj( Golf g )
        {
            GolfTable gt = new GolfTable()
            {
                club_id = g.club_id,
                club_name = g.club_name,
                club_shortname = g.club_shortname,
                club_structure = g.club_structure,
                club_category = g.club_category,
                address1 = g.address1,
                postal_code = g.postal_code,
                city = g.city,
                tel = g.tel,
                www_url = g.www_url,
                email = g.email,
                dept_name = g.dept_name,
                dept_id = g.dept_id,
                league_name = g.league_name,
                desc = g.desc.fr,
                nb_holes = g.nb_holes,
                nb_courses = g.nb_courses,
                gps = JsonConvert.SerializeObject(g.gps, Formatting.None),
                photos = JsonConvert.SerializeObject(g.photos, Formatting.None),
                courses = JsonConvert.SerializeObject(g.courses, Formatting.None)
            };
            return gt;
        }
    }
}
