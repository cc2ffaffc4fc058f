/*
 * Picks FriendlyGamesAdItem for MyFriendlyGamesListItem entries with isAdItem true, else
 * FriendlyGamesItem; items of another type make the cast throw.
 */
using sollaza.Models;
using Xamarin.Forms;

namespace sollaza
{
    public class FriendlyGamesItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate FriendlyGamesItem { get; set; }

        public DataTemplate FriendlyGamesAdItem { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return (((MyFriendlyGamesListItem)item).isAdItem) ? FriendlyGamesAdItem : FriendlyGamesItem;
        }
    }
}
