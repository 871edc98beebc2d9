/*
 * A horizontal StackLayout that hands ItemsSource on to BindableLayout, so one child per item is
 * built from the item template set on this layout. TextColor is a bindable colour with the
 * platform default.
 */
using System.Collections;
using Xamarin.Forms;

namespace PelsaTix.Resources.Custom
{
    /// <summary>
    /// A row of choices: one view per item of ItemsSource, made from BindableLayout.ItemTemplate.
    /// </summary>
    public class RadioButtonGroup : StackLayout
    {
        /// <summary>
        /// Runs on each change of the value, passing the new collection to
        /// BindableLayout.SetItemsSource; staying at the default null never calls it.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RadioButtonGroup), null,
                propertyChanged: (b, o, n) => BindableLayout.SetItemsSource(b, (IEnumerable)n));

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(RadioButtonGroup), Color.Default);

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public RadioButtonGroup()
        {
            // Set in the constructor, so a value from XAML still replaces it.
            Orientation = StackOrientation.Horizontal;
        }
    }
}
