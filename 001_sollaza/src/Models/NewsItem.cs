/*
 * News entry with title, image reference and detail text, no logic.
 */
namespace sollaza.Models
{
    public class NewsItem
    {
        public string Title { get; set; }
        public string Image { get; set; }
        public string Details { get; set; }
    }
}
