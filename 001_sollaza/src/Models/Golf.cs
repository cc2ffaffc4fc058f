/*
 * Plain data shapes for a golf club record: contact and location fields, a two-language
 * description, GPS coordinates, photos and a list of courses. They hold no logic.
 * GolfTable.fromJsonObj flattens a Golf into a database row, keeping only the French description
 * and turning gps, photos and courses into JSON text.
 */
using System;
using System.Collections.Generic;

namespace sollaza.Models
{
    public class Golf
    {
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
        public GolfDescription desc { get; set; }
        /// <summary>
        /// Counts are integers here, while each GolfCourse keeps its hole count and par as strings.
        /// </summary>
        public int nb_holes { get; set; }
        public int nb_courses { get; set; }
        public Gps gps { get; set; }
        public GolfPhotos photos { get; set; }
        public List<GolfCourse> courses { get; set; }
    }

    public class Gps
    {
        /// <summary>
        /// Coordinates are held as strings, so any numeric use must parse them first.
        /// </summary>
        public String lat { get; set; }
        public String lon { get; set; }
    }
    public class GolfDescription
    {
        public String fr { get; set; }
        public String en { get; set; }
    }
    public class GolfCourse
    {
        public String club_id { get; set; }
        public String course_name { get; set; }
        public String course_id { get; set; }
        public String course_holes { get; set; }
        public String course_par { get; set; }
        public String course_type { get; set; }
        public String architect { get; set; }
        public String course_desc_date { get; set; }
    }
}
