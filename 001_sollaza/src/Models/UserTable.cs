/*
 * SQLite row for a user keyed by num_licence, so inserting the same licence twice conflicts unless
 * the row is replaced.
 */
using SQLite;

namespace sollaza.Models
{
    [Table("Users")]
    public class UserTable
    {
        [PrimaryKey]
        public string num_licence { get; set; }
        public string password { get; set; }
        public bool isPwdStored { get; set; }
        public string lastName { get; set; }
        public string firstName { get; set; }
        public float lastidxoff { get; set; }
    }
}
