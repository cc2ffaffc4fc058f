using System;
using System.Collections.Generic;

namespace sollaza.Models
{
   /// <summary>
   /// A RSS feed with items and other data.
   /// </summary>
   public class RssFeed
   {
       /// <summary>
       /// The properties below describe the feed itself rather than its entries.
       /// </summary>
       public string Title { get; set; }

       public string Link { get; set; }

       public string Language { get; set; } 

       public string Length { get; set; }

       /// <summary>
       /// Version is a DateTime even though the other feed fields are strings.
       /// </summary>
       public DateTime Version { get; set; }

       /// <summary>
       /// The news items in the RSS feed.
       /// </summary>
       public IList<RssItem> Items { get; set; }
   }
}
