/*
 * Builds the visual tree for one search-history entry in code: a bordered card wraps a swipe view,
 * and the swipe view holds a grid of keyword, job-title and location rows plus a filter badge.
 * Tapping the entry runs the page view model's select command. A swipe from the right runs its
 * save command, and that action is visible according to LoggedIn. Bindings with no explicit source
 * read the history item itself. Styles, converters and the card style all come from FindResource,
 * which searches parentValues first and then the application resources.
 */
using FFImageLoading.Svg.Forms;
using PelsaTix.Resources.TextResourcing;
using PelsaTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;

namespace PelsaTix.Views
{
    public partial class SearchHistoryPage : ContentPage
    {
        private sealed partial class HistoryItemTemplate
        {
            /// <summary>
            /// Searched in array order, and the first match wins. Only visual elements with
            /// resources and resource dictionaries are checked; other entries are skipped. A null
            /// array is allowed.
            /// </summary>
            internal object[] parentValues;
            internal SearchHistoryPage root;

            /// <summary>
            /// Each call creates a fresh, independent tree and returns its outer StackLayout, ready
            /// to receive the item as its BindingContext.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // The bottom margin of 12 separates consecutive entries in the list.
                var container = new StackLayout { Margin = new Thickness(0, 0, 0, 12) };

                var card = new PancakeView
                {
                    CornerRadius = 5,
                    IsClippedToBounds = true,
                    Border = new Border { Color = Color.FromRgb(206, 219, 226), Thickness = 1 },
                    Margin = new Thickness(0, 0, 1, 0),
                    Padding = new Thickness(0),
                    Style = (Style)FindResource("SSItem")
                };

                var swipeView = new SwipeView();
                // White background under the light theme, black under the dark theme.
                swipeView.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.White, Color.Black);

                var selectTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                // The command is found on the ancestor whose BindingContext is a
                // SearchHistoryViewModel, while the "." parameter passes the tapped history item
                // itself.
                selectTap.SetBinding(TapGestureRecognizer.CommandProperty, ViewModelBinding("SearchSelectCommand"));
                selectTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                swipeView.GestureRecognizers.Add(selectTap);

                // In Execute mode, completing the swipe invokes the save item's command directly
                // instead of leaving the item revealed.
                var swipeItems = new SwipeItems { Mode = SwipeMode.Execute };

                var saveItem = new SwipeItemView { VerticalOptions = LayoutOptions.CenterAndExpand };
                // Visibility, command and parameter follow the same split as the tap: visibility
                // and command come from the view model, and the parameter is the item.
                saveItem.SetBinding(VisualElement.IsVisibleProperty, ViewModelBinding("LoggedIn"));
                saveItem.SetBinding(SwipeItemView.CommandProperty, ViewModelBinding("SearchSaveCommand"));
                saveItem.SetBinding(SwipeItemView.CommandParameterProperty, new Binding("."));

                var saveBackground = new StackLayout { Style = (Style)FindResource("SwipeItemBlue") };
                var saveContent = new StackLayout
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.End
                };
                saveContent.Children.Add(new SvgCachedImage
                {
                    Source = SvgSource("resource://PelsaTix.Resources.SVGs.New.Icon_Big_Save.svg"),
                    HeightRequest = 30
                });
                saveContent.Children.Add(new Label
                {
                    Text = Mobile.saveSearch,
                    FontFamily = "OpenSans",
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    TextColor = Color.White
                });
                saveBackground.Children.Add(saveContent);
                saveItem.Content = saveBackground;
                swipeItems.Add(saveItem);
                swipeView.RightItems = swipeItems;

                // The details column takes the remaining width, and the badge column is only as
                // wide as its content.
                var cardGrid = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto }
                    },
                    Style = (Style)FindResource("InnerJobCard")
                };

                // Exactly three rows, matching the row indices 0 to 2 passed to AddHistoryRow
                // below.
                var details = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star }
                    },
                    RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    },
                    Padding = new Thickness(3),
                    RowSpacing = 0
                };
                Grid.SetColumn(details, 0);

                AddHistoryRow(details, 0, "Keywords", "resource://PelsaTix.Resources.SVGs.New.Icon_Recent_Search_Keyword.svg");
                AddHistoryRow(details, 1, "JobTitle", "resource://PelsaTix.Resources.SVGs.New.Icon_Recent_Search_Job_Title.svg");
                AddHistoryRow(details, 2, "Location", "resource://PelsaTix.Resources.SVGs.New.Icon_Recent_Search_Location.svg");

                cardGrid.Children.Add(details);

                var filterBadge = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(6),
                    BackgroundColor = Color.FromRgb(229, 255, 251),
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.End
                };
                Grid.SetColumn(filterBadge, 1);
                // Bound to the item's HasFilter with no converter, so the badge shows only when
                // that value is true.
                filterBadge.SetBinding(VisualElement.IsVisibleProperty, "HasFilter");
                filterBadge.Children.Add(new SvgCachedImage
                {
                    Source = SvgSource("resource://PelsaTix.Resources.SVGs.New.Icon_Filter.svg"),
                    HeightRequest = 16,
                    WidthRequest = 20
                });
                cardGrid.Children.Add(filterBadge);

                // The final nesting is container, then card, then swipe view, then grid.
                swipeView.Content = cardGrid;
                card.Content = swipeView;
                container.Children.Add(card);
                return container;
            }

            /// <summary>
            /// Places an icon in column 0 and a text label in column 1 of the given row. Both take
            /// their visibility from the same path through the NullBool converter, so the two
            /// appear or disappear together.
            /// </summary>
            private void AddHistoryRow(Grid grid, int row, string path, string iconSource)
            {
                var icon = new SvgCachedImage
                {
                    Margin = new Thickness(0, 3, 8, 0),
                    Source = SvgSource(iconSource),
                    HeightRequest = 26,
                    WidthRequest = 20
                };
                // If "NullBool" is not found, FindResource returns null and the binding is created
                // without a converter.
                icon.SetBinding(VisualElement.IsVisibleProperty, new Binding(path, converter: (IValueConverter)FindResource("NullBool")));
                Grid.SetColumn(icon, 0);
                Grid.SetRow(icon, row);
                grid.Children.Add(icon);

                var label = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    VerticalTextAlignment = TextAlignment.Center,
                    Style = (Style)FindResource("SearchHistoryItem"),
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                label.SetBinding(VisualElement.IsVisibleProperty, new Binding(path, converter: (IValueConverter)FindResource("NullBool")));
                // The text comes from the same item property that drives the visibility.
                label.SetBinding(Label.TextProperty, path);
                Grid.SetColumn(label, 1);
                Grid.SetRow(label, row);
                grid.Children.Add(label);
            }

            private static Binding ViewModelBinding(string path)
            {
                // Static because it does not depend on instance state. It is used only for members
                // that live on the page's view model, not on the history item.
                return new Binding(path, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(SearchHistoryViewModel)));
            }

            private static ImageSource SvgSource(string source)
            {
                return (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString(source);
            }

            /// <summary>
            /// Returns the first value found for the key, or null if no source has it. The casts at
            /// the call sites then produce null styles or converters.
            /// </summary>
            private object FindResource(string key)
            {
                object value;
                if (parentValues != null)
                {
                    foreach (object parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out value))
                            return value;
                        if (parent is ResourceDictionary dictionary && dictionary.TryGetValue(key, out value))
                            return value;
                    }
                }

                // Application-level fallback. The null-conditional covers the case where no
                // application or resource dictionary exists yet.
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                    return value;

                return null;
            }
        }
    }
}
