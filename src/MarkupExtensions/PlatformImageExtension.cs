/*
 * XAML markup extension that yields a file image source for SourceImage plus .png and ignores its
 * service provider; an unset SourceImage throws.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Deadpool.MarkupExtensions
{
    public class PlatformImageExtension : IMarkupExtension
    {
        public string SourceImage { get; set; }

        // Android drawables are lower-case: Menu -> Resources/drawable/menu.png
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return ImageSource.FromFile(SourceImage.ToLowerInvariant() + ".png");
        }
    }
}
