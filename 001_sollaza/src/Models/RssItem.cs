/*
 * One feed entry with every field kept as a string, including PubDate, so dates need parsing
 * before sorting. Title, AllTitle and SubTitle are separate; nothing here derives one from
 * another.
 */
namespace sollaza.Models
{
    public class RssItem
    {
        public string Id { get; set; }
        public string PubDate { get; set; }
        public string AllTitle { get; set; }
        public string Title { get; set; }
        public string Detail { get; set; }
        public string SubTitle { get; set; }
        public string Enclosure { get; set; }
        public string Thumbnail { get; set; }
        public string Link { get; set; }
        public string Header { get; set; }
        public string Description { get; set; }
        public string Creator { get; set; }
    }
}
