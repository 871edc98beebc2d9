using FFImageLoading.Svg.Forms;
using Xamarin.Forms;

namespace PelsaTix.Views
{
    public partial class SavedSearchesCustomTab : ContentPage
    {
        // Assigned at the end of InitializeComponent (.2); OnAppearing and the "+" tap show and hide Add and Bar.
        private SavedSearchesCustomTab BrowseItemsPage;
        private SvgCachedImage Add;
        private BoxView Bar;

        /// <summary>
        /// The multi-select controls over the lists: Select enters it, Delete removes the chosen
        /// searches and Cancel leaves it.
        /// </summary>
        private void AddMultiSelectBar()
        {
            var bar = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(10, 5)
            };
            bar.Children.Add(BarButton("Select", "TrashCommand", "SingleSelect"));
            bar.Children.Add(BarButton(global::PelsaTix.Resources.TextResourcing.SavedSearches.delete, "DeleteManyCommand", "MultiSelect"));
            bar.Children.Add(BarButton("Cancel", "TrashCancelCommand", "MultiSelect"));
            ((Grid)Content).Children.Add(bar);
        }

        private static Button BarButton(string text, string command, string isVisible)
        {
            var button = new Button { Text = text };
            button.SetBinding(Button.CommandProperty, command);
            button.SetBinding(IsVisibleProperty, isVisible);
            return button;
        }

        private sealed partial class SavedSearchItemTemplate
        {
            // Elements searched for resources before the application's, nearest first.
            internal object[] parentValues;
            internal SavedSearchesCustomTab root;

            /// <summary>
            /// The card in multi-select mode, where the swipe card is hidden: a tap toggles the
            /// search's Selected, which its check box shows.
            /// </summary>
            private View MultiSelectCard()
            {
                var card = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(10) };
                card.SetBinding(VisualElement.IsVisibleProperty, new Binding("MultiSelect", source: ViewModelSource()));
                var check = new CheckBox { IsEnabled = false };
                check.SetBinding(CheckBox.IsCheckedProperty, "Selected", BindingMode.OneWay);
                var name = new Label { VerticalTextAlignment = TextAlignment.Center };
                name.SetBinding(Label.TextProperty, "SearchName");
                card.Children.Add(check);
                card.Children.Add(name);
                var tap = new TapGestureRecognizer();
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("SavedSearchSelectCommand", source: ViewModelSource()));
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                card.GestureRecognizers.Add(tap);
                return card;
            }
        }
    }
}
