using System;
using sollaza.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace sollaza
{
    /// <summary>
    /// The localized text of a resource key (AppResources), or the key itself when it has none.
    /// </summary>
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return string.Empty;
            return AppResources.ResourceManager.GetString(Text, AppResources.Culture) ?? Text;
        }
    }
}
