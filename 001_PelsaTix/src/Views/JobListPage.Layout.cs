/*
 * Builds the job search results page in code, binding the list, empty view and spinners to IsBusy,
 * HasResults and Searching.
 */
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PelsaTix.Views {
    public partial class JobListPage : ContentPage {

        private void InitializeComponent() {
            var itemsListView = new CollectionView();

            INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("BrowseItemsPage", this);
            StyleId = "BrowseItemsPage";
            nameScope.RegisterName("ItemsListView", itemsListView);
            itemsListView.StyleId = "ItemsListView";
            BrowseItemsPage = this;
            ItemsListView = itemsListView;

            Title = "Search Results";
            this.SetAppThemeColor(VisualElement.BackgroundColorProperty,
                (Color)StaticResource("WindowBackgroundColor"),
                (Color)StaticResource("WindowBackgroundColorDark"));

            var rootGrid = new Grid {
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                },
                BackgroundColor = Color.FromRgb(239, 241, 241),
                RowSpacing = 0
            };

            var topLine = new BoxView {
                Style = (Style)StaticResource("BoxLine"),
                Margin = new Thickness(0)
            };
            Grid.SetRow(topLine, 0);
            rootGrid.Children.Add(topLine);

            var contentStack = new StackLayout {
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(contentStack, 1);
            contentStack.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("IsBusy", converter: (IValueConverter)StaticResource("InvertBool")));

            var titleLabel = new Label {
                Margin = new Thickness(10, 5),
                Style = (Style)StaticResource("TitleLabel"),
                FontAttributes = FontAttributes.Bold
            };
            titleLabel.SetBinding(Label.TextProperty, "Title");
            titleLabel.SetBinding(VisualElement.IsVisibleProperty, "HasResults");
            contentStack.Children.Add(titleLabel);

            var listStack = new StackLayout {
                Padding = new Thickness(10, 0),
                Spacing = 0,
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var resultsGrid = new Grid {
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Star }
                },
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            itemsListView.RemainingItemsThreshold = 3;
            itemsListView.SetBinding(ItemsView.RemainingItemsThresholdReachedCommandProperty, "LoadItemsCommand");
            itemsListView.SetBinding(ItemsView.ItemsSourceProperty, "Items");
            itemsListView.VerticalOptions = LayoutOptions.FillAndExpand;

            var emptyStack = new StackLayout {
                Padding = new Thickness(10, 5, 10, 0),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            emptyStack.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("HasResults", converter: (IValueConverter)StaticResource("InvertBool")));

            var emptyImage = new SvgCachedImage { HeightRequest = 100 };
            emptyImage.SetValue(FFImageLoading.Forms.CachedImage.SourceProperty,
                new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://PelsaTix.Resources.SVGs.SearchHistory.bigMagnifying.svg"));
            emptyStack.Children.Add(emptyImage);

            var emptyTitle = new Label {
                Style = (Style)StaticResource("EmptySSTitle"),
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "No results found"
            };
            emptyStack.Children.Add(emptyTitle);

            var emptyText = new Label {
                Style = (Style)StaticResource("EmptySSTxt"),
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "We can't find any jobs matching your search. Refine your search and try again."
            };
            emptyStack.Children.Add(emptyText);

            var refineButton = new Button {
                Text = "Refine Search",
                Style = (Style)StaticResource("Button")
            };
            refineButton.SetBinding(Button.CommandProperty, "FilterCommand");
            emptyStack.Children.Add(refineButton);

            var emptyView = new Grid();
            emptyView.Children.Add(emptyStack);
            itemsListView.EmptyView = emptyView;

            var itemTemplateLoader = new JobListPage.JobCardTemplate();
            var itemTemplate = new DataTemplate(itemTemplateLoader.LoadDataTemplate);
            itemTemplateLoader.parentValues = new object[] {
                itemTemplate, itemsListView, resultsGrid, listStack, contentStack, rootGrid, this
            };
            itemTemplateLoader.root = this;
            itemsListView.ItemTemplate = itemTemplate;
            resultsGrid.Children.Add(itemsListView);

            var searchingIndicator = new ActivityIndicator {
                Style = (Style)StaticResource("Activity"),
                Scale = Device.RuntimePlatform == Device.Android ? 0.5 : 1d
            };
            searchingIndicator.SetBinding(VisualElement.IsVisibleProperty, "Searching");
            Grid.SetRow(searchingIndicator, 0);
            searchingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "Searching");
            resultsGrid.Children.Add(searchingIndicator);

            listStack.Children.Add(resultsGrid);
            contentStack.Children.Add(listStack);
            rootGrid.Children.Add(contentStack);

            var busyGrid = new Grid {
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star }
                },
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(busyGrid, 1);
            busyGrid.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");

            var busyIndicator = new ActivityIndicator {
                Style = (Style)StaticResource("Activity"),
                Scale = Device.RuntimePlatform == Device.iOS ? 3d : 1d
            };
            Grid.SetRow(busyIndicator, 0);
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            busyGrid.Children.Add(busyIndicator);
            rootGrid.Children.Add(busyGrid);

            var bottomLine = new BoxView {
                HeightRequest = 2,
                BackgroundColor = Color.FromRgb(95, 97, 99),
                Opacity = 0.7,
                Margin = new Thickness(0)
            };
            Grid.SetRow(bottomLine, 2);
            rootGrid.Children.Add(bottomLine);

            Content = rootGrid;
        }

        /// <summary>
        /// Looks only in application-level resources, never the page's own.
        /// </summary>
        private static object StaticResource(string key) {
            return Application.Current.Resources[key];
        }
    }
}
