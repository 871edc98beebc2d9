// Stands in for AiForms.Layouts: RepeatableWrapLayout, a wrapping layout with one child per item of ItemsSource made from ItemTemplate.
using System.Collections;
using Xamarin.Forms;

namespace AiForms.Layouts
{
    public class RepeatableWrapLayout : FlexLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RepeatableWrapLayout),
            propertyChanged: (b, o, n) => BindableLayout.SetItemsSource(b, (IEnumerable)n));

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(RepeatableWrapLayout),
            propertyChanged: (b, o, n) => BindableLayout.SetItemTemplate(b, (DataTemplate)n));

        /// <summary>
        /// Spacing and IsSquare are only stored here and change nothing in the layout, unlike
        /// AiForms.Layouts, where they set the gap between items and make items square.
        /// </summary>
        public static readonly BindableProperty SpacingProperty = BindableProperty.Create(nameof(Spacing), typeof(double), typeof(RepeatableWrapLayout), 0d);

        public static readonly BindableProperty IsSquareProperty = BindableProperty.Create(nameof(IsSquare), typeof(bool), typeof(RepeatableWrapLayout), false);

        public RepeatableWrapLayout() => Wrap = FlexWrap.Wrap;

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public double Spacing { get => (double)GetValue(SpacingProperty); set => SetValue(SpacingProperty, value); }
        public bool IsSquare { get => (bool)GetValue(IsSquareProperty); set => SetValue(IsSquareProperty, value); }
    }
}
