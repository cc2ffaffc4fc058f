/*
 * Plain data for a full news article: text, image links and metadata, all held as strings,
 * isPremium included.
 */
namespace sollaza.Models
{
  public class NewsModel
    {
        public string id { get; set; }
        public string url { get; set; }
        public string name { get; set; }
        public string rubric { get; set; }
        public string author { get; set; }
        public string publicationDate { get; set; }
        public string thumbnailImageUrl { get; set; }
        public string mobileImageUrl { get; set; }

        public string intro { get; set; }
        public string content { get; set; }

        public string isPremium { get; set; }
    }

}
