/*
 * Builds, in code, the visual tree for one recent-search entry on the home page. The entry is a
 * rounded card holding a grid: the left column stacks keyword and location rows, each an icon plus
 * a truncated label, and the right column holds a filter badge shown when the item's HasFilter is
 * true. LoadDataTemplate creates the elements and binds them against the search item that becomes
 * their BindingContext. It pulls styles and converters through FindResource, which reads
 * parentValues before the application resources. Page-level resources are therefore only found if
 * parentValues is set before LoadDataTemplate runs.
 */
using FFImageLoading.Svg.Forms;
using PelsaTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;

namespace PelsaTix.Views
{
	public partial class HomePage : ContentPage
	{
		private sealed partial class RecentSearchTemplate
		{
			/// <summary>
			/// Elements searched for resources, in array order; when null, lookups go straight to
			/// the application resources.
			/// </summary>
			internal object[] parentValues;

			/// <summary>
			/// Creates a new PancakeView on each call, so every list item gets its own controls and
			/// bindings.
			/// </summary>
			internal object LoadDataTemplate()
			{
				PancakeView pancakeView = new PancakeView
				{
					Style = (Style)FindResource("RecentSearchItem"),
					Padding = new Thickness(0)
				};

				Grid grid = new Grid
				{
					ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("*, Auto"),
					Style = (Style)FindResource("InnerJobCard")
				};

				TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer
				{
					NumberOfTapsRequired = 1
				};
				// The card's BindingContext is the search item, so the command is taken from the
				// nearest ancestor whose BindingContext is a HomeViewModel; the "." binding then
				// passes that same item to ItemTapped as its parameter.
				tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ItemTapped", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(HomeViewModel))));
				tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
				// Attached to the inner grid, so a tap anywhere on the card content fires the
				// command.
				grid.GestureRecognizers.Add(tapGestureRecognizer);

				Grid searchGrid = new Grid
				{
					ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto, *"),
					RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto, Auto"),
					Padding = new Thickness(3),
					RowSpacing = 0
				};
				Grid.SetColumn(searchGrid, 0);

				SvgCachedImage keywordIcon = new SvgCachedImage
				{
					Margin = new Thickness(0, 3, 8, 0),
					Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://PelsaTix.Resources.SVGs.New.Icon_Recent_Search_Keyword.svg"),
					HeightRequest = 26,
					WidthRequest = 20
				};
				// Icon and label share the same Keywords visibility binding through the "NullBool"
				// resource, so the pair appears or disappears together.
				keywordIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("Keywords", converter: (IValueConverter)FindResource("NullBool")));
				Grid.SetColumn(keywordIcon, 0);
				Grid.SetRow(keywordIcon, 0);
				searchGrid.Children.Add(keywordIcon);

				Label keywordLabel = new Label
				{
					FontAttributes = FontAttributes.Bold,
					VerticalTextAlignment = TextAlignment.Center,
					Style = (Style)FindResource("SearchHistoryItem"),
					LineBreakMode = LineBreakMode.TailTruncation
				};
				keywordLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Keywords", converter: (IValueConverter)FindResource("NullBool")));
				Grid.SetColumn(keywordLabel, 1);
				Grid.SetRow(keywordLabel, 0);
				keywordLabel.SetBinding(Label.TextProperty, new Binding("Keywords"));
				searchGrid.Children.Add(keywordLabel);

				SvgCachedImage locationIcon = new SvgCachedImage
				{
					Margin = new Thickness(0, 3, 8, 0),
					Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://PelsaTix.Resources.SVGs.New.Icon_Recent_Search_Location.svg"),
					HeightRequest = 26,
					WidthRequest = 20
				};
				// The location pair mirrors the keyword pair but binds to Location instead.
				locationIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("Location", converter: (IValueConverter)FindResource("NullBool")));
				Grid.SetColumn(locationIcon, 0);
				Grid.SetRow(locationIcon, 2);
				searchGrid.Children.Add(locationIcon);

				Label locationLabel = new Label
				{
					FontAttributes = FontAttributes.Bold,
					VerticalTextAlignment = TextAlignment.Center,
					Style = (Style)FindResource("SearchHistoryItem"),
					LineBreakMode = LineBreakMode.TailTruncation
				};
				locationLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Location", converter: (IValueConverter)FindResource("NullBool")));
				Grid.SetColumn(locationLabel, 1);
				Grid.SetRow(locationLabel, 2);
				locationLabel.SetBinding(Label.TextProperty, new Binding("Location"));
				searchGrid.Children.Add(locationLabel);

				grid.Children.Add(searchGrid);

				// Placed in the right column and aligned to its bottom-right corner; visibility
				// follows HasFilter directly, with no converter.
				StackLayout filterIndicator = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Padding = new Thickness(6),
					BackgroundColor = Color.FromRgb(229, 255, 251),
					HorizontalOptions = LayoutOptions.End,
					VerticalOptions = LayoutOptions.End
				};
				Grid.SetColumn(filterIndicator, 1);
				filterIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasFilter"));

				SvgCachedImage filterIcon = new SvgCachedImage
				{
					Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://PelsaTix.Resources.SVGs.New.Icon_Filter.svg"),
					HeightRequest = 16,
					WidthRequest = 20
				};
				filterIndicator.Children.Add(filterIcon);

				grid.Children.Add(filterIndicator);

				pancakeView.Content = grid;
				return pancakeView;
			}

			/// <summary>
			/// Returns the value from the first element in parentValues whose Resources contains
			/// the key, so earlier entries win over later ones and non-VisualElement entries are
			/// skipped. If no element has it, the method falls back to Application.Current
			/// resources and returns null when the key is found nowhere.
			/// </summary>
			private object FindResource(string key)
			{
				if (parentValues != null)
				{
					foreach (object parent in parentValues)
					{
						if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object value))
						{
							return value;
						}
					}
				}
				if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out object appValue))
				{
					return appValue;
				}
				return null;
			}
		}
	}
}
