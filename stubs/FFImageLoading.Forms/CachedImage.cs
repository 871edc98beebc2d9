// Stands in for FFImageLoading.Forms: CachedImage is a Forms Image; ImageSourceConverter reads "resource://" names as embedded resources.
using System;
using System.Linq;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    /// <summary>
    /// A plain Forms Image with no download cache, placeholders or transformations, unlike
    /// FFImageLoading's CachedImage, which caches the images it loads.
    /// </summary>
    public class CachedImage : Image
    {
        public new static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(CachedImage));

        [TypeConverter(typeof(ImageSourceConverter))]
        public new ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
    }

    public class ImageSourceConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            if (value == null || !value.StartsWith("resource://", StringComparison.OrdinalIgnoreCase))
                return new Xamarin.Forms.ImageSourceConverter().ConvertFromInvariantString(value);
            var name = value.Substring("resource://".Length);
            var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => !a.IsDynamic && a.GetManifestResourceInfo(name) != null);
            return ImageSource.FromResource(name, assembly ?? Application.Current?.GetType().Assembly);
        }
    }
}
