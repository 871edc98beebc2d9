/*
 * Builds the visual tree for one saved-search list item in code: a bordered card wrapping a swipe
 * view whose content is a two-row grid with the search name and an email-alert row, plus whatever
 * MultiSelectCard returns stacked beneath it. Commands and the swipe view's visibility bind to an
 * ancestor SavedSearchesViewModel through a relative source, while text and per-item visibility
 * bind to the item itself. Styles, colors and converters are looked up by key through
 * FindResource, which searches parent resource dictionaries before the application's. Tapping
 * selects the search, the left swipe item deletes it and the right swipe item edits it.
 */
using FFImageLoading.Svg.Forms;
using PelsaTix.ViewModels;
using Xamarin.Forms;

namespace PelsaTix.Views {

    public partial class SavedSearchesCustomTab : ContentPage
    {
        private sealed partial class SavedSearchItemTemplate
        {
            internal object LoadDataTemplate()
            {
                // The 12-unit bottom margin is the only spacing between consecutive items.
                var root = new StackLayout { Margin = new Thickness(0, 0, 0, 12) };

                var card = new Xamarin.Forms.PancakeView.PancakeView
                {
                    CornerRadius = new CornerRadius(5),
                    IsClippedToBounds = true,
                    Border = new Xamarin.Forms.PancakeView.Border { Color = Color.FromHex("#CEDBE2"), Thickness = 1 },
                    Margin = new Thickness(0, 0, 1, 0),
                    Padding = new Thickness(0),
                    Style = (Style)FindResource("SSItem")
                };

                var swipeView = new SwipeView();
                // The swipe view, and with it the tap and swipe commands, shows only while the
                // view model's SingleSelect is true.
                swipeView.SetBinding(VisualElement.IsVisibleProperty, new Binding("SingleSelect", source: ViewModelSource()));
                // These casts unbox to the Color struct, so both keys must resolve to Color
                // values; a null lookup throws here, unlike the Style casts.
                swipeView.SetAppThemeColor(VisualElement.BackgroundColorProperty,
                    (Color)FindResource("WindowBackgroundColor"),
                    (Color)FindResource("WindowBackgroundColorDark"));

                var tap = new TapGestureRecognizer();
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("SavedSearchSelectCommand", source: ViewModelSource()));
                // Binding "." passes the bound saved-search item itself, so the view model's
                // command knows which item was tapped; the delete and edit parameters work the
                // same way.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                tap.NumberOfTapsRequired = 1;
                swipeView.GestureRecognizers.Add(tap);

                // In Execute mode a completed swipe runs the item's command at once instead of
                // leaving the button revealed.
                var leftItems = new SwipeItems { Mode = SwipeMode.Execute };
                var deleteItem = new SwipeItemView();
                deleteItem.SetBinding(SwipeItemView.CommandProperty, new Binding("SavedSearchDelete", source: ViewModelSource()));
                deleteItem.SetBinding(SwipeItemView.CommandParameterProperty, new Binding("."));
                var deleteBackground = new StackLayout
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Style = (Style)FindResource("SwipeItemRed")
                };
                var deleteContent = new StackLayout
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.Start
                };
                deleteContent.Children.Add(new Image
                {
                    Source = new FontImageSource { FontFamily = "FAR", Color = Color.White, Glyph = "\uF2ED" }
                });
                deleteContent.Children.Add(new Label
                {
                    Text = global::PelsaTix.Resources.TextResourcing.SavedSearches.delete,
                    FontFamily = "OpenSans",
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    TextColor = Color.White
                });
                deleteBackground.Children.Add(deleteContent);
                deleteItem.Content = deleteBackground;
                leftItems.Add(deleteItem);
                swipeView.LeftItems = leftItems;

                var rightItems = new SwipeItems { Mode = SwipeMode.Execute };
                var editItem = new SwipeItemView();
                // This binding has no source, so it reads HasFeatures from the item; through the
                // InvertBool converter, the edit action is hidden for items where it is true.
                editItem.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasFeatures", converter: (IValueConverter)FindResource("InvertBool")));
                editItem.SetBinding(SwipeItemView.CommandProperty, new Binding("SavedSearchEdit", source: ViewModelSource()));
                editItem.SetBinding(SwipeItemView.CommandParameterProperty, new Binding("."));
                var editBackground = new StackLayout
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Style = (Style)FindResource("SwipeItemBlue")
                };
                var editContent = new StackLayout
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.End
                };
                editContent.Children.Add(new Image
                {
                    Source = new FontImageSource { FontFamily = "FAR", Color = Color.White, Glyph = "\uF044" }
                });
                editContent.Children.Add(new Label
                {
                    Text = global::PelsaTix.Resources.TextResourcing.SavedSearches.edit,
                    FontFamily = "OpenSans",
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    TextColor = Color.White
                });
                editBackground.Children.Add(editContent);
                editItem.Content = editBackground;
                rightItems.Add(editItem);
                swipeView.RightItems = rightItems;

                // Row 0 holds the title and row 1 the alert row, both sized to content, so a
                // hidden alert row collapses to nothing.
                var grid = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    },
                    Style = (Style)FindResource("InnerJobCard"),
                    Padding = new Thickness(10)
                };

                var titleLabel = new Label();
                Grid.SetRow(titleLabel, 0);
                titleLabel.SetBinding(Label.TextProperty, new Binding("SearchName"));
                titleLabel.Style = (Style)FindResource("SSTitle");
                grid.Children.Add(titleLabel);

                var alertRow = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(6),
                    BackgroundColor = Color.FromHex("#E5FFFB"),
                    HorizontalOptions = LayoutOptions.Start
                };
                Grid.SetRow(alertRow, 1);
                // Visibility is driven by EmailFreqTxt through the converter registered as
                // NullBool, and the same property supplies the label text below.
                alertRow.SetBinding(VisualElement.IsVisibleProperty, new Binding("EmailFreqTxt", converter: (IValueConverter)FindResource("NullBool")));
                alertRow.Children.Add(new SvgCachedImage
                {
                    Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://PelsaTix.Resources.SVGs.SavedSearches.saved-search-email.svg"),
                    HeightRequest = 20,
                    WidthRequest = 20
                });
                var alertLabel = new Label
                {
                    Style = (Style)FindResource("AlertTxt"),
                    VerticalTextAlignment = TextAlignment.Center
                };
                alertLabel.SetBinding(Label.TextProperty, new Binding("EmailFreqTxt"));
                alertRow.Children.Add(alertLabel);
                grid.Children.Add(alertRow);

                // Nesting order matters: gestures and swipe items belong to the swipe view, so the
                // grid must sit inside it and the card must clip around it.
                swipeView.Content = grid;
                card.Content = swipeView;
                root.Children.Add(card);
                root.Children.Add(MultiSelectCard());
                return root;
            }

            private static RelativeBindingSource ViewModelSource()
            {
                // FindAncestorBindingContext walks up the visual tree to the first ancestor whose
                // BindingContext is a SavedSearchesViewModel. These bindings therefore resolve
                // only once the item is attached beneath such a context.
                return new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(SavedSearchesViewModel));
            }

            private object FindResource(string key)
            {
                // Parents are searched in the order parentValues gives, and the first dictionary
                // holding the key wins, so a key defined on several parents takes the earliest
                // value. Entries that are not VisualElements are skipped, and the application
                // resources are only a fallback; a key found nowhere returns null.
                if (parentValues != null)
                {
                    foreach (object parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object value))
                            return value;
                    }
                }
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out object appValue))
                    return appValue;
                return null;
            }
        }
    }
}
