// Stands in for Xamarin.Forms.PancakeView: a ContentView with rounded corners, a border and a shadow.
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Xamarin.Forms.PancakeView
{
    /// <summary>
    /// Only stores the corner radius, border and shadow; nothing here draws them, while the
    /// PancakeView library renders each one on the platform.
    /// </summary>
    public class PancakeView : ContentView
    {
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(PancakeView), default(CornerRadius));
        public static readonly BindableProperty BorderProperty = BindableProperty.Create(nameof(Border), typeof(Border), typeof(PancakeView),
            propertyChanged: (b, o, n) => { if (n is Border border) border.Parent = (Element)b; });
        public static readonly BindableProperty ShadowProperty = BindableProperty.Create(nameof(Shadow), typeof(DropShadow), typeof(PancakeView));

        public CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public Border Border { get => (Border)GetValue(BorderProperty); set => SetValue(BorderProperty, value); }
        public DropShadow Shadow { get => (DropShadow)GetValue(ShadowProperty); set => SetValue(ShadowProperty, value); }
    }

    // An element under the view it borders, so that its DynamicResource colours resolve there.
    public class Border : Element
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(Border), Color.Default);
        public static readonly BindableProperty ThicknessProperty = BindableProperty.Create(nameof(Thickness), typeof(int), typeof(Border), 0);
        public static readonly BindableProperty DashPatternProperty = BindableProperty.Create(nameof(DashPattern), typeof(DashPattern), typeof(Border));

        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public int Thickness { get => (int)GetValue(ThicknessProperty); set => SetValue(ThicknessProperty, value); }
        public DashPattern DashPattern { get => (DashPattern)GetValue(DashPatternProperty); set => SetValue(DashPatternProperty, value); }
    }

    // Lengths of dash and gap, repeated along the border.
    [TypeConverter(typeof(DashPatternTypeConverter))]
    public class DashPattern
    {
        public DashPattern(params int[] pattern) => Pattern = pattern;

        public int[] Pattern { get; }
    }

    public class DashPatternTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value) =>
            new DashPattern(value.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray());
    }

    // "true" gives the default shadow, "false" none.
    [TypeConverter(typeof(DropShadowTypeConverter))]
    public class DropShadow
    {
        public Color Color { get; set; } = Color.Black;
        public Point Offset { get; set; } = new Point(0, 0);
        public float BlurRadius { get; set; } = 10;
    }

    public class DropShadowTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value) => bool.Parse(value) ? new DropShadow() : null;
    }

    // Color may name a DynamicResource, which the Border resolves where it is used.
    public class BorderMarkupExtension : BindableObject, IMarkupExtension<Border>, IDynamicResourceHandler
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(BorderMarkupExtension), Color.Default);

        string colorKey;

        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public int Thickness { get; set; }

        public Border ProvideValue(IServiceProvider serviceProvider)
        {
            var border = new Border { Color = Color, Thickness = Thickness };
            if (colorKey != null)
                border.SetDynamicResource(Border.ColorProperty, colorKey);
            return border;
        }

        void IDynamicResourceHandler.SetDynamicResource(BindableProperty property, string key) => colorKey = key;

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    public class ShadowMarkupExtension : IMarkupExtension<DropShadow>
    {
        public Color Color { get; set; } = Color.Black;
        public Point Offset { get; set; }
        public float BlurRadius { get; set; } = 10;

        public DropShadow ProvideValue(IServiceProvider serviceProvider) => new DropShadow { Color = Color, Offset = Offset, BlurRadius = BlurRadius };

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}
