/*
 * Picks RanksAdItem for MyRankingPage.rankRow entries with isAdItem true, else RanksItem; items of
 * another type make the cast throw.
 */
using sollaza.Models;
using Xamarin.Forms;

namespace sollaza
{
    public class RanksItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate RanksItem { get; set; }

        public DataTemplate RanksAdItem { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return (((MyRankingPage.rankRow)item).isAdItem) ? RanksAdItem : RanksItem;
        }
    }
}
