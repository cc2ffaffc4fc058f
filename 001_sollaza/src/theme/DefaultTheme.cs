/*
 * Navigation pages styled at construction: each pushes the given page as root and sets bar colours
 * from the PrincipalBlue resource. DefaultTheme only carries a name.
 */
using sollaza.Models;

using Xamarin.Forms;

namespace sollaza.theme
{
    public class DefaultTheme{
        public string Name { get; set; }
    }

    public class DefaultNavigation : NavigationPage
    {
        public DefaultNavigation(ContentPage page)
        {
            PushAsync(page);
            // PrincipalBlue must exist in application resources as a Color, or this lookup or cast
            // throws.
            BarBackgroundColor = (Color)Application.Current.Resources["PrincipalBlue"];
            BarTextColor = Color.White;
        }
    }

    public class TransparentNavigation : NavigationPage
    {
        public TransparentNavigation(ContentPage page, string title = null)
        {
            PushAsync(page);
            BarBackgroundColor = Color.Transparent;
            BarTextColor = (Color)Application.Current.Resources["PrincipalBlue"];
            Title = title;
        }
    }
}
