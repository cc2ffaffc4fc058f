/*
 * Picks ResultsAdItem for MyResultsListItem entries with isAdItem true, else ResultsItem; items of
 * any other type make the cast throw.
 */
using sollaza.Models;
using Xamarin.Forms;

namespace sollaza
{
    public class ResultsItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ResultsItem { get; set; }

        public DataTemplate ResultsAdItem { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return (((MyResultsListItem)item).isAdItem) ? ResultsAdItem : ResultsItem;
        }
    }
}
