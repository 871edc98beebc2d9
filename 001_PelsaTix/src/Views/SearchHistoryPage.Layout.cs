/*
 * Builds the page in code; HasHistory switches the middle row between the history list and an
 * empty-state prompt.
 */
using FFImageLoading.Svg.Forms;
using PelsaTix.Resources.TextResourcing;
using Xamarin.Forms;

namespace PelsaTix.Views
{
    public partial class SearchHistoryPage : ContentPage
    {
        private void InitializeComponent()
        {
            this.SetBinding(TitleProperty, "Title");
            this.SetOnAppTheme(BackgroundColorProperty, FromResources("WindowBackgroundColor"), FromResources("WindowBackgroundColorDark"));

            var rootGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                },
                BackgroundColor = Color.FromRgb(239, 241, 241)
            };

            var headerLine = new BoxView
            {
                Style = (Style)FromResources("BoxLine"),
                Margin = new Thickness(0)
            };
            Grid.SetRow(headerLine, 0);
            rootGrid.Children.Add(headerLine);

            var historyLayout = new StackLayout
            {
                Padding = new Thickness(10, 5, 10, 0),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(historyLayout, 1);
            historyLayout.SetBinding(IsVisibleProperty, "HasHistory");

            var historyView = new CollectionView
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            historyView.SetBinding(IsVisibleProperty, "IsBusy", converter: (IValueConverter)FromResources("InvertBool"));
            historyView.SetBinding(ItemsView.ItemsSourceProperty, "SearchHistory");

            var emptyLabel = new Label
            {
                Padding = new Thickness(10, 5, 0, 0),
                Style = (Style)FromResources("MediumLabel"),
                Text = Mobile.notMadeAnySearches
            };
            emptyLabel.SetBinding(IsVisibleProperty, "SearchHistory", converter: (IValueConverter)FromResources("ListIsNullOrEmptyConverter"));
            historyView.EmptyView = emptyLabel;

            var itemTemplate = new HistoryItemTemplate
            {
                parentValues = new object[] { null, historyView, historyLayout, rootGrid, this },
                root = this
            };
            var template = new DataTemplate(itemTemplate.LoadDataTemplate);
            itemTemplate.parentValues[0] = template;
            historyView.ItemTemplate = template;
            historyLayout.Children.Add(historyView);

            var busyGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star }
                },
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            busyGrid.SetBinding(IsVisibleProperty, "IsBusy");

            var busyIndicator = new ActivityIndicator
            {
                Style = (Style)FromResources("Activity"),
                Scale = Device.RuntimePlatform == Device.iOS ? 3 : 1
            };
            Grid.SetRow(busyIndicator, 0);
            busyIndicator.SetBinding(IsVisibleProperty, "IsBusy");
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            busyGrid.Children.Add(busyIndicator);
            historyLayout.Children.Add(busyGrid);
            rootGrid.Children.Add(historyLayout);

            var emptyStateLayout = new StackLayout
            {
                Padding = new Thickness(10, 5, 10, 0),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(emptyStateLayout, 1);
            emptyStateLayout.SetBinding(IsVisibleProperty, "HasHistory", converter: (IValueConverter)FromResources("InvertBool"));

            var emptyImage = new SvgCachedImage
            {
                Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://PelsaTix.Resources.SVGs.SearchHistory.bigMagnifying.svg"),
                HeightRequest = 120,
                Margin = new Thickness(0, 0, 0, 30)
            };
            emptyStateLayout.Children.Add(emptyImage);

            var emptyTitle = new Label
            {
                Style = (Style)FromResources("EmptySSTitle"),
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "You have no recent search history",
                Margin = new Thickness(0, 0, 0, 10)
            };
            emptyStateLayout.Children.Add(emptyTitle);

            var emptyText = new Label
            {
                Style = (Style)FromResources("EmptySSTxt"),
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "Search for a job and it will be stored here. Tap a search to run that search again, or swipe it to create a saved search.",
                Margin = new Thickness(0, 0, 0, 20)
            };
            emptyStateLayout.Children.Add(emptyText);

            var searchButton = new Button
            {
                Text = "Search for a Job",
                Style = (Style)FromResources("Button")
            };
            searchButton.SetBinding(Button.CommandProperty, "SearchCommand");
            emptyStateLayout.Children.Add(searchButton);
            rootGrid.Children.Add(emptyStateLayout);

            var footerLine = new BoxView
            {
                HeightRequest = 2,
                BackgroundColor = Color.FromRgb(95, 97, 99),
                Opacity = 0.7
            };
            Grid.SetRow(footerLine, 2);
            rootGrid.Children.Add(footerLine);

            Content = rootGrid;
        }

        /// <summary>
        /// Reads app-wide resources, so Application.Current must exist before the page is built.
        /// </summary>
        private static object FromResources(string key)
        {
            return Application.Current.Resources[key];
        }
    }
}
