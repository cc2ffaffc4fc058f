/*
 * Picks GolfAdItem for GolfInMemory entries with isAdItem true, else GolfItem; items of any other
 * type make the cast throw.
 */
using sollaza.Models;
using Xamarin.Forms;

namespace sollaza
{
    public class GolfItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate GolfItem { get; set; }

        public DataTemplate GolfAdItem { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return (((GolfInMemory)item).isAdItem) ? GolfAdItem : GolfItem;
        }
    }
}
