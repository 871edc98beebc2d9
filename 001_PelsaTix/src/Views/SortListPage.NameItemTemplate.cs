/*
 * Builds, in code, the item view for the name list of the sort popup: a zero-spacing stack holding
 * two pill frames bound to the same item. The first pill's visibility is the item's Selected value
 * passed through the InvertBool resource, and the second uses Selected directly; they differ only
 * in style key and text colour. Styles and the converter come from FindResource, which looks
 * through parentValues and then the application resources, so parentValues should be set before
 * LoadDataTemplate runs.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Rg.Plugins.Popup.Pages;
using PelsaTix.ViewModels;

namespace PelsaTix.Views
{
    public partial class SortListPage : PopupPage
    {
        private sealed partial class NameItemTemplate
        {
            /// <summary>
            /// FindResource searches these in array order and returns the first match; null skips
            /// straight to application resources.
            /// </summary>
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                var layout = new StackLayout
                {
                    Padding = new Thickness(0),
                    Spacing = 0,
                    Margin = new Thickness(0)
                };

                // FindResource runs here while the template is built, so a missing key throws
                // during template creation.
                var pill = CreatePill(
                    new Binding("Selected", converter: (IValueConverter)FindResource("InvertBool")),
                    "Pill",
                    Color.FromHex("#212427"));
                layout.Children.Add(pill);

                var selectedPill = CreatePill(
                    new Binding("Selected"),
                    "PillSelected",
                    Color.White);
                layout.Children.Add(selectedPill);

                return layout;
            }

            private Frame CreatePill(BindingBase visibility, string styleKey, Color textColor)
            {
                var frame = new Frame();
                frame.SetBinding(VisualElement.IsVisibleProperty, visibility);
                frame.Style = (Style)FindResource(styleKey);

                var tap = new TapGestureRecognizer();
                // The command comes from the nearest ancestor binding context of type
                // SortListViewModel, not from the item.
                tap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("NameSelectCommand",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(SortListViewModel))));
                // "." passes the bound item itself as the command parameter.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                frame.GestureRecognizers.Add(tap);

                var grid = new Grid
                {
                    ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Auto } }
                };

                var label = new Label();
                Grid.SetColumn(label, 0);
                label.Style = (Style)FindResource("FontLabel");
                label.TextColor = textColor;
                label.FontSize = 17;
                label.SetBinding(Label.TextProperty, new Binding("Name"));
                grid.Children.Add(label);

                frame.Content = grid;
                return frame;
            }

            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        if (parent is VisualElement element
                            && element.Resources != null
                            && element.Resources.TryGetValue(key, out var value))
                        {
                            return value;
                        }
                    }
                }

                // Fallback when no parent element's Resources has the key.
                if (Application.Current != null
                    && Application.Current.Resources != null
                    && Application.Current.Resources.TryGetValue(key, out var appValue))
                {
                    return appValue;
                }

                // Reached when neither the parents nor the application define the key.
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
