/*
 * Picks CompetitionsAdItem for MyCompetitionsListItem entries with isAdItem true, else
 * CompetitionsItem; any other item type makes the cast throw.
 */
using sollaza.Models;
using Xamarin.Forms;

namespace sollaza
{
    public class CompetitionsItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate CompetitionsItem { get; set; }

        public DataTemplate CompetitionsAdItem { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return (((MyCompetitionsListItem)item).isAdItem) ? CompetitionsAdItem : CompetitionsItem;
        }
    }
}
