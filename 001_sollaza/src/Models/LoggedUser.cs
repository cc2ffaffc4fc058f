/*
 * Login result for a user: errno and errmsg carry the outcome, sess_id the session, plus names,
 * licence number and picture.
 */
using System;

namespace sollaza.Models
{
    public class LoggedUser
    {
        public int errno { get; set; }
        public String errmsg { get; set; }
        public String sess_id { get; set; }
        public String sollaza_license_number { get; set; }
        public String lastname { get; set; }
        public String firstname { get; set; }
        public float lastidxoff { get; set; }
        public String picture { get; set; }
    }
}
