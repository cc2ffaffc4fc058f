/*
 * XAML markup extension turning ResourceId, also settable as element content, into an image source
 * from an embedded resource; a blank id gives null instead.
 */
using System;
using sollaza.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace sollaza.MarkupExtensions
{
    [ContentProperty(nameof(ResourceId))]
    public class EmbeddedImage : IMarkupExtension
    {
        public string ResourceId { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (string.IsNullOrWhiteSpace(ResourceId)) return null;

            return ImageSource.FromResource(ResourceId, (System.Reflection.Assembly)null);
        }
    }
}
