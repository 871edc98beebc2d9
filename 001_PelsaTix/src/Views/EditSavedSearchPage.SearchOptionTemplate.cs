/*
 * Builds the item template for saved-search option pills: each item becomes a zero-spaced stack
 * holding a styled frame, whose grid shows the item's Text in a label. A tap on a pill runs the
 * SearchOptionTapped command of the nearest enclosing EditSavedSearchViewModel and passes it the
 * item. Styles resolve from page resources first, then application resources.
 */
using PelsaTix.Models;
using PelsaTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views
{
    public partial class EditSavedSearchPage : ContentPage
    {
        private DataTemplate CreateSearchOptionTemplate()
        {
            // The factory runs for each displayed item, so every pill gets its own controls and
            // tap recognizer.
            return new DataTemplate(() =>
            {
                var container = new StackLayout
                {
                    Padding = new Thickness(0),
                    Spacing = 0,
                    Margin = new Thickness(0)
                };

                var pill = new Frame
                {
                    Style = FindStyle("HomePill")
                };

                var tapGesture = new TapGestureRecognizer();
                // The item is the pill's binding context, so the command is found by walking up to
                // an ancestor whose context is the page's view model.
                tapGesture.SetBinding(
                    TapGestureRecognizer.CommandProperty,
                    new Binding(
                        "SearchOptionTapped",
                        source: new RelativeBindingSource(
                            RelativeBindingSourceMode.FindAncestorBindingContext,
                            typeof(EditSavedSearchViewModel))));
                // The "." path passes the whole tapped item as the command parameter, not just its
                // text.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                pill.GestureRecognizers.Add(tapGesture);

                var grid = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition { Width = GridLength.Auto }
                    }
                };

                var optionLabel = new Label
                {
                    Style = FindStyle("FontLabel"),
                    TextColor = Color.Black,
                    FontSize = 16
                };
                Grid.SetColumn(optionLabel, 0);
                optionLabel.SetBinding(Label.TextProperty, nameof(SelectableItem.Text));

                grid.Children.Add(optionLabel);
                pill.Content = grid;
                container.Children.Add(pill);

                return container;
            });
        }

        /// <summary>
        /// A key in the page's resources wins over the same key in the application's. The method
        /// returns null when the key is in neither, or when the value found is not a Style.
        /// </summary>
        private Style FindStyle(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as Style;

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as Style;

            return null;
        }
    }
}
