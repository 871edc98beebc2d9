/*
 * Builds in code the visual tree for one saved-search list entry. It is a rounded, bordered card
 * holding a SwipeView with a delete action on its left items and an edit action on its right
 * items, a tap gesture that selects, and a two-row grid showing the search name and an optional
 * email-frequency badge. The nested template keeps a reference to its page so that styles and
 * converters are looked up first in the page's resources and then in the application's. Commands
 * bind to the nearest ancestor binding context of type SavedSearchesViewModel, while command
 * parameters bind to the item itself.
 */
using FFImageLoading.Svg.Forms;
using PelsaTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;
using SavedSearchesText = PelsaTix.Resources.TextResourcing.SavedSearches;

namespace PelsaTix.Views
{
    public partial class SavedSearchesCustomTab : ContentPage
    {
        private sealed class SavedSearchItemTemplate
        {
            private readonly SavedSearchesCustomTab page;

            /// <summary>
            /// The page may be null; FindResource then skips it and falls back to the application
            /// resources.
            /// </summary>
            internal SavedSearchItemTemplate(SavedSearchesCustomTab page)
            {
                this.page = page;
            }

            /// <summary>
            /// Each call builds a new, independent element tree, so every list entry gets its own
            /// controls. Plain paths like "SearchName" and "EmailFreqTxt" resolve against the
            /// entry's own binding context.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var card = new PancakeView
                {
                    CornerRadius = 5,
                    IsClippedToBounds = true,
                    Border = new Border
                    {
                        Color = new Color(0.807843148708343, 0.858823537826538, 0.886274516582489, 1.0),
                        Thickness = 1
                    },
                    Margin = new Thickness(0, 0, 1, 0),
                    Padding = new Thickness(0),
                    Style = FindResource("SSItem") as Style
                };

                var swipe = new SwipeView();
                // Visibility follows the view model's SingleSelect property, reached through the
                // ancestor lookup rather than the entry's own context.
                swipe.SetBinding(VisualElement.IsVisibleProperty, new Binding("SingleSelect", source: ViewModelSource()));
                swipe.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.White, Color.Black);

                // Execute mode runs the command as soon as the swipe completes, instead of leaving
                // the action revealed.
                var deleteItems = new SwipeItems { Mode = SwipeMode.Execute };
                deleteItems.Add(CreateSwipeItem("SavedSearchDelete", "SwipeItemRed", LayoutOptions.Start,
                    "resource://PelsaTix.Resources.SVGs.New.Icon_Big_Delete.svg", SavedSearchesText.delete));
                swipe.LeftItems = deleteItems;

                var editItems = new SwipeItems { Mode = SwipeMode.Execute };
                editItems.Add(CreateSwipeItem("SavedSearchEdit", "SwipeItemBlue", LayoutOptions.End,
                    "resource://PelsaTix.Resources.SVGs.New.Icon_Big_Edit.svg", SavedSearchesText.edit));
                swipe.RightItems = editItems;

                var tap = new TapGestureRecognizer();
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("SavedSearchSelectCommand", source: ViewModelSource()));
                // The "." path passes the whole entry as the command parameter, so the view model
                // receives the search that was tapped.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                swipe.GestureRecognizers.Add(tap);

                var grid = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    },
                    Style = FindResource("InnerJobCard") as Style,
                    Padding = new Thickness(10)
                };

                var title = new Label();
                title.SetBinding(Label.TextProperty, "SearchName");
                title.Style = FindResource("SSTitle") as Style;
                // The title goes in row 0 and the badge in row 1. Both rows are Auto, so each
                // takes only the height its content needs.
                grid.Children.Add(title, 0, 0);

                var alert = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(6),
                    BackgroundColor = new Color(0.898039221763611, 1.0, 0.984313726425171, 1.0),
                    HorizontalOptions = LayoutOptions.Start
                };
                // Whether the badge shows is derived from EmailFreqTxt through the "NullBool"
                // converter taken from resources.
                alert.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("EmailFreqTxt", converter: FindResource("NullBool") as IValueConverter));

                var emailIcon = CreateIcon("resource://PelsaTix.Resources.SVGs.SavedSearches.saved-search-email.svg", 20);
                // CreateIcon sets only the height, so the width is fixed here to keep the email
                // icon square at 20.
                emailIcon.WidthRequest = 20;
                alert.Children.Add(emailIcon);

                var frequency = new Label
                {
                    Style = FindResource("AlertTxt") as Style,
                    VerticalTextAlignment = TextAlignment.Center
                };
                frequency.SetBinding(Label.TextProperty, "EmailFreqTxt");
                alert.Children.Add(frequency);

                grid.Children.Add(alert, 0, 1);

                swipe.Content = grid;
                card.Content = swipe;

                var root = new StackLayout { Margin = new Thickness(0, 0, 0, 12) };
                root.Children.Add(card);
                return root;
            }

            /// <summary>
            /// Builds one swipe action: a command found by path on the ancestor view model, the
            /// entry as parameter, and a 30-high icon above a small white label. The alignment
            /// places that pair at the start for delete and at the end for edit. styleKey, such as
            /// "SwipeItemRed", styles the outer container.
            /// </summary>
            private SwipeItemView CreateSwipeItem(string commandPath, string styleKey, LayoutOptions alignment, string iconSource, string text)
            {
                var item = new SwipeItemView();
                item.SetBinding(SwipeItemView.CommandProperty, new Binding(commandPath, source: ViewModelSource()));
                item.SetBinding(SwipeItemView.CommandParameterProperty, new Binding("."));

                var content = new StackLayout
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = alignment
                };
                content.Children.Add(CreateIcon(iconSource, 30));
                content.Children.Add(new Label
                {
                    Text = text,
                    FontFamily = "OpenSans",
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    TextColor = Color.White
                });

                var container = new StackLayout
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Style = FindResource(styleKey) as Style
                };
                container.Children.Add(content);

                item.Content = container;
                return item;
            }

            private static SvgCachedImage CreateIcon(string source, double height)
            {
                var image = new SvgCachedImage();
                // The resource string is turned into an image source with FFImageLoading's
                // converter, the same conversion XAML would apply to a string attribute.
                image.SetValue(FFImageLoading.Forms.CachedImage.SourceProperty,
                    new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString(source));
                image.HeightRequest = height;
                return image;
            }

            private static RelativeBindingSource ViewModelSource()
            {
                // A new source is created on every call. At bind time it walks up to the first
                // ancestor whose binding context is a SavedSearchesViewModel.
                return new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(SavedSearchesViewModel));
            }

            /// <summary>
            /// Page resources are checked before application resources, so a page entry overrides
            /// an app entry with the same key. The result is null when neither has the key or when
            /// Application.Current is null.
            /// </summary>
            private object FindResource(string key)
            {
                object value;
                if (page != null && page.Resources != null && page.Resources.TryGetValue(key, out value))
                    return value;
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                    return value;
                return null;
            }
        }
    }
}
