/*
 * SQLite row for a stored notification. SQLite assigns the id on insert, and the parameters are
 * kept as a JSON string.
 */
using System;
using SQLite;

namespace sollaza.Models
{
    [Table("Notifications")]
    public class NotificationTable
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public string title { get; set; }
        public string body { get; set; }
        public string jsonParameters { get; set; }
        public DateTime created_at { get; set; }
    }
}
