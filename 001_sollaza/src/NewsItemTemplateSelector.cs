/*
 * Picks NewsItemLarge when a NewsSimplifiedItem has isAdItem true, else NewsItem; items of another
 * type make the cast throw.
 */
using sollaza.Models;
using Xamarin.Forms;

namespace sollaza
{
    public class NewsItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate NewsItem { get; set; }

        public DataTemplate NewsItemLarge { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return (((NewsSimplifiedItem)item).isAdItem) ? NewsItemLarge : NewsItem;
        }
    }
}
