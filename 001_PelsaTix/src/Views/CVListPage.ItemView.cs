/*
 * Builds, in code, the card shown for one CV in the CV list. It is a swipe-to-delete wrapper
 * around a grid that shows the name, a date, a searchable icon and a section listing industries
 * and access settings. Every control except the delete item binds to properties of the view's own
 * binding context: Name, DateString, Searchable, IndustryTxt, Agency and Company. Styles come from
 * the page's resources first and then from the application's resources, and SVG icons are loaded
 * from embedded resources through FFImageLoading's converter.
 */
using FFImageLoading.Svg.Forms;
using PelsaTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views
{
    public partial class CVListPage : ContentPage
    {
        /// <summary>
        /// Builds a fresh view tree on each call. Its item bindings have no explicit source, so it
        /// shows data only once its BindingContext is set to a CV item. The result is a StackLayout
        /// typed as object.
        /// </summary>
        private object CreateCVItemView()
        {
            var deleteItem = new SwipeItemView
            {
                Content = new StackLayout
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Style = (Style)FindStaticResource("SwipeItemRed"),
                    Children =
                    {
                        new StackLayout
                        {
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            HorizontalOptions = LayoutOptions.Start,
                            Children =
                            {
                                new SvgCachedImage
                                {
                                    Source = SvgSource("resource://PelsaTix.Resources.SVGs.New.Icon_Big_Delete.svg"),
                                    HeightRequest = 30
                                },
                                new Label
                                {
                                    Text = PelsaTix.Resources.TextResourcing.SavedSearches.delete,
                                    FontFamily = "OpenSans",
                                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                                    TextColor = Color.White
                                }
                            }
                        }
                    }
                }
            };
            // The delete command lives on the list's view model rather than on the item, so this
            // binding walks up the tree to the first ancestor whose BindingContext is a
            // CVListViewModel. The "." parameter binding then passes the item itself, so the
            // command knows which CV to delete.
            deleteItem.SetBinding(SwipeItemView.CommandProperty, new Binding("DeleteCVCommand",
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(CVListViewModel))));
            deleteItem.SetBinding(SwipeItemView.CommandParameterProperty, ".");

            // Execute mode runs the command as soon as the swipe completes, instead of leaving the
            // red item revealed and waiting for a tap.
            var leftItems = new SwipeItems
            {
                Mode = SwipeMode.Execute
            };
            leftItems.Add(deleteItem);

            var nameLabel = new Label
            {
                Style = (Style)FindStaticResource("SSTitle"),
                Margin = new Thickness(5, 0, 0, 0)
            };
            nameLabel.SetBinding(Label.TextProperty, "Name");
            // Keeping the name to one column holds it in the star-sized column 0, so long names
            // truncate or wrap before reaching the icon in the auto-sized column 1.
            Grid.SetColumnSpan(nameLabel, 1);
            Grid.SetRow(nameLabel, 0);

            var searchableIcon = new SvgCachedImage
            {
                VerticalOptions = LayoutOptions.Start,
                Source = SvgSource("resource://PelsaTix.Resources.SVGs.New.Icon_Searchable_CV.svg"),
                HeightRequest = 30
            };
            // The icon shows only for searchable CVs. The detail section further down binds to the
            // same Searchable property, so the two appear and disappear together.
            searchableIcon.SetBinding(VisualElement.IsVisibleProperty, "Searchable");
            Grid.SetColumn(searchableIcon, 1);
            Grid.SetRow(searchableIcon, 0);
            // Spanning rows 0 and 1 places the icon beside both the name and the date, rather than
            // pushing the date row down to the icon's height.
            Grid.SetRowSpan(searchableIcon, 2);

            var dateLabel = new Label
            {
                FontFamily = "OpenSansSemiBold",
                FontSize = 16,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = new Color(0.4, 0.4, 0.4, 1),
                Margin = new Thickness(5, 0, 0, 0)
            };
            dateLabel.SetBinding(Label.TextProperty, "DateString");

            var dateLayout = new StackLayout
            {
                Children = { dateLabel }
            };
            Grid.SetColumn(dateLayout, 0);
            Grid.SetRow(dateLayout, 1);

            var industryLabel = new Label
            {
                FontFamily = "OpenSansSemiBold",
                FontSize = 14,
                LineBreakMode = LineBreakMode.CharacterWrap,
                TextColor = new Color(0.4, 0.4, 0.4, 1),
                Margin = new Thickness(5, 2, 5, 0)
            };
            industryLabel.SetBinding(Label.TextProperty, "IndustryTxt");

            var agencyLabel = new Label
            {
                FontFamily = "OpenSansSemiBold",
                FontSize = 14,
                TextColor = new Color(0.4, 0.4, 0.4, 1),
                Margin = new Thickness(0, 2, 0, 0)
            };
            agencyLabel.SetBinding(Label.TextProperty, "Agency");

            var agencyLayout = new StackLayout
            {
                Spacing = 0,
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new Label
                    {
                        Text = "Recruitment Agencies:",
                        FontFamily = "OpenSansSemiBold",
                        FontSize = 14,
                        TextColor = new Color(0.4, 0.4, 0.4, 1),
                        Margin = new Thickness(5, 2, 2, 0)
                    },
                    agencyLabel
                }
            };
            // These row indexes refer to accessGrid, not cardGrid. Its two star rows split that
            // grid's height equally between agencies and companies.
            Grid.SetRow(agencyLayout, 0);

            var companyLabel = new Label
            {
                FontFamily = "OpenSansSemiBold",
                FontSize = 14,
                TextColor = new Color(0.4, 0.4, 0.4, 1),
                Margin = new Thickness(0, 2, 0, 0)
            };
            companyLabel.SetBinding(Label.TextProperty, "Company");

            var companyLayout = new StackLayout
            {
                Spacing = 0,
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new Label
                    {
                        Text = "Companies:",
                        FontFamily = "OpenSansSemiBold",
                        FontSize = 14,
                        TextColor = new Color(0.4, 0.4, 0.4, 1),
                        Margin = new Thickness(5, 2, 2, 0)
                    },
                    companyLabel
                }
            };
            Grid.SetRow(companyLayout, 1);

            // accessGrid defines no columns, so both rows share a single full-width column.
            var accessGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star }
                },
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                Children = { agencyLayout, companyLayout }
            };

            var searchableLayout = new StackLayout
            {
                Children =
                {
                    new Label
                    {
                        Text = "Searchable industries",
                        FontFamily = "OpenSansSemiBold",
                        FontSize = 16,
                        TextColor = new Color(33.0 / 255.0, 36.0 / 255.0, 39.0 / 255.0, 1),
                        Margin = new Thickness(5, 5, 0, 0)
                    },
                    industryLabel,
                    new Label
                    {
                        Text = "Access settings",
                        FontFamily = "OpenSansSemiBold",
                        FontSize = 16,
                        TextColor = new Color(33.0 / 255.0, 36.0 / 255.0, 39.0 / 255.0, 1),
                        Margin = new Thickness(5, 5, 0, 0)
                    },
                    accessGrid
                }
            };
            searchableLayout.SetBinding(VisualElement.IsVisibleProperty, "Searchable");
            // This section goes in the third row and spans both columns, so it sits below the name
            // and icon across the full card width.
            Grid.SetRow(searchableLayout, 2);
            Grid.SetColumnSpan(searchableLayout, 2);

            // Column 0 takes all remaining width and column 1 is sized to the icon. The three auto
            // rows each take the height of their content.
            var cardGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                Style = (Style)FindStaticResource("InnerJobCard"),
                Children = { nameLabel, searchableIcon, dateLayout, searchableLayout }
            };

            var swipeView = new SwipeView
            {
                LeftItems = leftItems,
                Content = cardGrid
            };
            // SetOnAppTheme picks the light or dark window background from the current app theme
            // and switches it when the theme changes.
            swipeView.SetOnAppTheme(VisualElement.BackgroundColorProperty,
                FindStaticResource("WindowBackgroundColor"),
                FindStaticResource("WindowBackgroundColorDark"));

            // Clipping to bounds with a corner radius keeps the swipe content, including the
            // revealed red delete item, inside the rounded border.
            var card = new Xamarin.Forms.PancakeView.PancakeView
            {
                CornerRadius = new CornerRadius(5),
                IsClippedToBounds = true,
                Border = new Xamarin.Forms.PancakeView.Border
                {
                    Color = new Color(206.0 / 255.0, 219.0 / 255.0, 226.0 / 255.0, 1),
                    Thickness = 1
                },
                Margin = new Thickness(0, 0, 1, 0),
                Padding = new Thickness(0),
                Style = (Style)FindStaticResource("SSItem"),
                Content = swipeView
            };

            // The outer StackLayout adds a 12-unit bottom margin, giving spacing between
            // consecutive cards.
            return new StackLayout
            {
                Margin = new Thickness(0, 0, 0, 12),
                Children = { card }
            };
        }

        /// <summary>
        /// A key found in the page's resources wins over the application's resources. A key missing
        /// from both falls through to the Application.Current.Resources indexer, which throws
        /// KeyNotFoundException instead of returning null.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private static ImageSource SvgSource(string uri)
        {
            // ConvertFromInvariantString turns the URI string into an ImageSource that
            // SvgCachedImage can load, and the cast expects the converter to return one. The
            // method is static because it uses no page state.
            return (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString(uri);
        }
    }
}
