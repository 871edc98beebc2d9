/*
 * Builds the saved-search job list page in code, binding it to a view model's IsBusy, Items,
 * Subtitle, Searching and HasResults.
 */
using PelsaTix.ViewModels;
using PelsaTix.Models;
using FFImageLoading.Svg.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views
{
    public partial class SavedSearchJobListPage : ContentPage
	{
		/// <summary>
		/// Runs LoadItemsCommand when three unseen items remain.
		/// </summary>
		private CollectionView ItemsListView;

		public SavedSearchJobListPage()
		{
			InitializeComponent();
		}

		private static object GetResource(string key)
		{
			return Application.Current.Resources[key];
		}

		private void InitializeComponent()
		{
			this.SetAppThemeColor(BackgroundColorProperty,
				(Color)GetResource("WindowBackgroundColor"),
				(Color)GetResource("WindowBackgroundColorDark"));

			var rootGrid = new Grid
			{
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Star },
					new RowDefinition { Height = GridLength.Auto }
				},
				BackgroundColor = Color.FromRgb(239, 241, 241),
				RowSpacing = 0
			};

			var contentLayout = new StackLayout
			{
				Spacing = 0,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			Grid.SetRow(contentLayout, 0);
			contentLayout.SetBinding(IsVisibleProperty,
				new Binding("IsBusy", converter: (IValueConverter)GetResource("InvertBool")));

			var subtitleLabel = new Label
			{
				Margin = new Thickness(10, 5),
				Style = (Style)GetResource("TitleLabel"),
				FontAttributes = FontAttributes.Bold
			};
			subtitleLabel.SetBinding(Label.TextProperty, "Subtitle");
			contentLayout.Children.Add(subtitleLabel);

			var listLayout = new StackLayout
			{
				Padding = new Thickness(10, 0),
				Spacing = 0,
				Margin = new Thickness(0),
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			var listGrid = new Grid
			{
				RowDefinitions = { new RowDefinition { Height = GridLength.Star } },
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			var emptyLayout = new StackLayout
			{
				Padding = new Thickness(10, 5, 10, 0),
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			emptyLayout.SetBinding(IsVisibleProperty,
				new Binding("HasResults", converter: (IValueConverter)GetResource("InvertBool")));

			var emptyImage = new SvgCachedImage
			{
				Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter()
					.ConvertFromInvariantString("resource://PelsaTix.Resources.SVGs.SearchHistory.bigMagnifying.svg"),
				HeightRequest = 100
			};
			emptyLayout.Children.Add(emptyImage);

			var emptyTitleLabel = new Label
			{
				Style = (Style)GetResource("EmptySSTitle"),
				HorizontalTextAlignment = TextAlignment.Center,
				Text = "No results found"
			};
			emptyLayout.Children.Add(emptyTitleLabel);

			var emptyTextLabel = new Label
			{
				Style = (Style)GetResource("EmptySSTxt"),
				HorizontalTextAlignment = TextAlignment.Center,
				Text = "We can't find any jobs matching your saved search."
			};
			emptyLayout.Children.Add(emptyTextLabel);

			var emptyView = new Grid();
			emptyView.Children.Add(emptyLayout);

			ItemsListView = new CollectionView
			{
				RemainingItemsThreshold = 3,
				VerticalOptions = LayoutOptions.FillAndExpand,
				EmptyView = emptyView,
				ItemTemplate = new DataTemplate(LoadItemTemplate)
			};
			ItemsListView.SetBinding(ItemsView.RemainingItemsThresholdReachedCommandProperty, "LoadItemsCommand");
			ItemsListView.SetBinding(ItemsView.ItemsSourceProperty, "Items");
			listGrid.Children.Add(ItemsListView);

			var searchingIndicator = new ActivityIndicator
			{
				Style = (Style)GetResource("Activity"),
				Scale = Device.RuntimePlatform == Device.Android ? 0.5 : 1d
			};
			Grid.SetRow(searchingIndicator, 0);
			searchingIndicator.SetBinding(IsVisibleProperty, "Searching");
			searchingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "Searching");
			listGrid.Children.Add(searchingIndicator);

			listLayout.Children.Add(listGrid);
			contentLayout.Children.Add(listLayout);
			rootGrid.Children.Add(contentLayout);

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
			Grid.SetRow(busyGrid, 0);
			busyGrid.SetBinding(IsVisibleProperty, "IsBusy");

			var busyIndicator = new ActivityIndicator
			{
				Style = (Style)GetResource("Activity"),
				Scale = Device.RuntimePlatform == Device.iOS ? 3d : 1d
			};
			Grid.SetRow(busyIndicator, 0);
			busyIndicator.SetBinding(IsVisibleProperty, "IsBusy");
			busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
			busyGrid.Children.Add(busyIndicator);

			rootGrid.Children.Add(busyGrid);

			var separator = new BoxView
			{
				HeightRequest = 2,
				BackgroundColor = Color.FromRgb(95, 97, 99),
				Opacity = 0.7,
				Margin = new Thickness(0)
			};
			Grid.SetRow(separator, 1);
			rootGrid.Children.Add(separator);

			Content = rootGrid;
		}
	}
}
