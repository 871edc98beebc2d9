/*
 * Builds, in code, the view for one item of a popup's multi-select list. The view holds two pill
 * frames: one shown while the item's Selected is false and one shown while it is true. Both frames
 * bind their label to the item's Text, and a tap on either one runs the list view model's
 * SelectCommand with the item as the parameter. Styles and converters come from FindResource,
 * which checks the page's resources before the application's.
 */
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using PelsaTix.ViewModels;
using Xamarin.Forms;

namespace PelsaTix.Views
{
    public partial class MultiItemSelectListPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Each call builds a new view tree, so every item gets its own controls. The item is the
        /// binding context, so all bindings except the command resolve against it.
        /// </summary>
        private object LoadSelectableItemTemplate()
        {
            var itemLayout = new StackLayout
            {
                Padding = new Thickness(0),
                Spacing = 0,
                Margin = new Thickness(0)
            };

            // Pill shown while the item is not selected
            var unselectedFrame = new Frame
            {
                Style = (Style)FindResource("Pill")
            };
            // InvertBool shows this pill only while Selected is false. The selected pill binds to
            // Selected without the converter, so the two pills switch visibility together.
            unselectedFrame.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Selected", converter: (IValueConverter)FindResource("InvertBool")));
            // Each frame gets a separate recognizer from CreateSelectGesture, so a tap on either
            // pill runs the same command.
            unselectedFrame.GestureRecognizers.Add(CreateSelectGesture());

            var unselectedGrid = new Grid();
            // The converter parses the same column text that XAML would. The two Auto columns size
            // themselves to the label and the icon.
            unselectedGrid.SetValue(Grid.ColumnDefinitionsProperty,
                new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto, Auto"));

            var unselectedLabel = new Label
            {
                Style = (Style)FindResource("FontLabel"),
                TextColor = new Color(0.12941177189350128, 0.1411764770746231, 0.15294118225574493, 1.0),
                FontSize = 15
            };
            Grid.SetColumn(unselectedLabel, 0);
            unselectedLabel.SetBinding(Label.TextProperty, new Binding("Text"));
            unselectedGrid.Children.Add(unselectedLabel);

            var addIcon = new SvgCachedImage
            {
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = 15
            };
            Grid.SetColumn(addIcon, 1);
            addIcon.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Selected", converter: (IValueConverter)FindResource("InvertBool")));
            addIcon.SetValue(CachedImage.SourceProperty,
                new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://PelsaTix.Resources.SVGs.New.Icon_Add.svg"));
            unselectedGrid.Children.Add(addIcon);

            unselectedFrame.Content = unselectedGrid;
            itemLayout.Children.Add(unselectedFrame);

            // Pill shown while the item is selected
            var selectedFrame = new Frame
            {
                Style = (Style)FindResource("PillSelected")
            };
            selectedFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("Selected"));
            selectedFrame.GestureRecognizers.Add(CreateSelectGesture());

            var selectedGrid = new Grid();
            selectedGrid.SetValue(Grid.ColumnDefinitionsProperty,
                new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto, Auto"));

            var selectedLabel = new Label
            {
                Style = (Style)FindResource("FontLabel"),
                TextColor = Color.White,
                FontSize = 15
            };
            Grid.SetColumn(selectedLabel, 0);
            selectedLabel.SetBinding(Label.TextProperty, new Binding("Text"));
            selectedGrid.Children.Add(selectedLabel);

            var checkIcon = new Image
            {
                Source = new FontImageSource
                {
                    FontFamily = "FAS",
                    Glyph = "\uf00c",
                    Color = Color.White
                },
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = 15
            };
            Grid.SetColumn(checkIcon, 1);
            checkIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("Selected"));
            selectedGrid.Children.Add(checkIcon);

            selectedFrame.Content = selectedGrid;
            itemLayout.Children.Add(selectedFrame);

            return itemLayout;
        }

        /// <summary>
        /// The item's own binding context is the item, so the command is found on the nearest
        /// ancestor whose BindingContext is a MultiItemSelectListViewModel. The "." binding passes
        /// that item as CommandParameter, which tells the command which entry was tapped.
        /// </summary>
        private static TapGestureRecognizer CreateSelectGesture()
        {
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding("SelectCommand",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MultiItemSelectListViewModel))));
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            return tapGestureRecognizer;
        }

        private object FindResource(string key)
        {
            // Page resources are checked first, so a key defined on both the page and the
            // application takes the page's value. A key found in neither returns null, and casting
            // that null gives a null Style or converter.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
