/*
 * Trimmed news row for lists: id, name, image, date and an ad flag.
 */
namespace sollaza.Models
{
	public class NewsSimplifiedItem
	{
		public string id { get; set; }
		public string name { get; set; }
		public string mobileImageUrl { get; set; }
		public string publicationDate { get; set; }
		public bool isAdItem { get; set; }
	}
}
