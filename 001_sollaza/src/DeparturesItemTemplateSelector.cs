/*
 * Picks DeparturesAdItem for MyDeparturesListItem entries with isAdItem true, else DeparturesItem;
 * items of any other type make the cast throw.
 */
using sollaza.Models;
using Xamarin.Forms;

namespace sollaza
{
    public class DeparturesItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DeparturesItem { get; set; }

        public DataTemplate DeparturesAdItem { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return (((MyDeparturesListItem)item).isAdItem) ? DeparturesAdItem : DeparturesItem;
        }
    }
}
