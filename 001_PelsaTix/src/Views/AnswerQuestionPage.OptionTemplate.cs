/*
 * Builds the item template for a question's answer options in code. Each item holds two cards: one
 * shows when the item's Selected is false and the other when it is true, and both show the item's
 * Text. Tapping either card runs the QuestionOptionCommand of the nearest ancestor
 * AnswerQuestionViewModel binding context, passing the item itself. Styles and the converter come
 * from page resources first, then from application resources.
 */
using PelsaTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views
{
    public partial class AnswerQuestionPage : ContentPage
    {
        public AnswerQuestionPage()
        {
            InitializeComponent();
        }

        private DataTemplate CreateQuestionOptionTemplate()
        {
            // Xamarin.Forms calls this lambda for each item it renders, so every option gets its
            // own pair of cards.
            return new DataTemplate(() =>
            {
                var optionLayout = new StackLayout();
                optionLayout.Children.Add(CreateOptionCard(false));
                optionLayout.Children.Add(CreateOptionCard(true));
                return optionLayout;
            });
        }

        private View CreateOptionCard(bool selected)
        {
            var card = new Xamarin.Forms.PancakeView.PancakeView
            {
                Style = (Style)GetResource(selected ? "ListSelectItemSelected" : "ListSelectItem")
            };

            // Only one card shows at a time: the selected card binds Selected directly, and the
            // other binds it through the InvertBool resource.
            if (selected)
                card.SetBinding(VisualElement.IsVisibleProperty, new Binding("Selected"));
            else
                card.SetBinding(VisualElement.IsVisibleProperty, new Binding("Selected", converter: (IValueConverter)GetResource("InvertBool")));

            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding("QuestionOptionCommand",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(AnswerQuestionViewModel))));
            // The "." path binds the item's own binding context, so the command receives the
            // option object.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            card.GestureRecognizers.Add(tap);

            var label = new Label
            {
                Style = (Style)GetResource("MediumLabel"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            label.SetBinding(Label.TextProperty, new Binding("Text"));
            // White text is set only on the selected card, which uses the ListSelectItemSelected
            // style.
            if (selected)
                label.TextColor = Color.White;

            var textLayout = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(0)
            };
            Grid.SetColumn(textLayout, 0);
            textLayout.Children.Add(label);

            // Both grids use a star column and then an auto column. The content sits in column 0,
            // so the label takes the remaining width and is truncated at its tail.
            var innerGrid = new Grid { ColumnDefinitions = CreateOptionColumns() };
            Grid.SetColumn(innerGrid, 0);
            innerGrid.Children.Add(textLayout);

            var outerGrid = new Grid { ColumnDefinitions = CreateOptionColumns() };
            outerGrid.Children.Add(innerGrid);

            card.Content = outerGrid;
            return card;
        }

        private static ColumnDefinitionCollection CreateOptionColumns()
        {
            return new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Auto }
            };
        }

        /// <summary>
        /// When neither dictionary has the key, null is returned, so the casts at the call sites
        /// yield a null Style or converter.
        /// </summary>
        private object GetResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
