/*
 * Builds in code the template of one option group of the multi-select popup, bound to a
 * SearchListModel. Tapping the header flips IsSelected, which shows or hides the body, then runs
 * the page's TapGestureRecognizer_Tapped. The All and Clear links appear only for Multi groups and
 * call the MultiItemSelectListViewModel's commands with the group's ListType.
 */
using PelsaTix.Models;
using PelsaTix.ViewModels;
using Xamarin.Forms;

namespace PelsaTix.Views
{
    public partial class MultiItemSelectListPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// One option group: a header that opens it (and closes the others), then, while open,
        /// the All/Clear links of a Multi group and the group's pills.
        /// </summary>
        private object CreateItemTemplate()
        {
            var group = new StackLayout { Padding = new Thickness(10, 5) };

            var header = new Grid();
            var title = new Label { Style = (Style)FindResource("TitleLbl"), FontSize = 18 };
            title.SetBinding(Label.TextProperty, "Title");
            header.Children.Add(title);
            var headerTap = new TapGestureRecognizer();
            // Added before TapGestureRecognizer_Tapped, so IsSelected has already flipped when
            // that handler runs; the header inherits the group's SearchListModel, and another
            // context type makes the cast throw.
            headerTap.Tapped += (sender, e) => ((SearchListModel)header.BindingContext).IsSelected = !((SearchListModel)header.BindingContext).IsSelected;
            headerTap.Tapped += TapGestureRecognizer_Tapped;
            header.GestureRecognizers.Add(headerTap);
            group.Children.Add(header);

            var body = new StackLayout();
            // The body holds the links and the pills, so a closed group shows only its header.
            body.SetBinding(VisualElement.IsVisibleProperty, "IsSelected");

            // Hidden by default; the DataTrigger makes it visible only while Type equals
            // EnumInputType.Multi and undoes that when Type changes.
            var links = new StackLayout { Orientation = StackOrientation.Horizontal, IsVisible = false };
            links.Triggers.Add(new DataTrigger(typeof(StackLayout))
            {
                Binding = new Binding("Type"),
                Value = MultiItemSelectListViewModel.EnumInputType.Multi,
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = true } }
            });
            links.Children.Add(CreateLink("All", "SelectAllCommand"));
            links.Children.Add(CreateLink("Clear", "ClearAllCommand"));
            body.Children.Add(links);

            var items = new StackLayout();
            // Each pill is built by LoadSelectableItemTemplate from one item of the group's
            // SelectableItems.
            BindableLayout.SetItemTemplate(items, new DataTemplate(LoadSelectableItemTemplate));
            items.SetBinding(BindableLayout.ItemsSourceProperty, "SelectableItems");
            body.Children.Add(items);

            group.Children.Add(body);
            return group;
        }

        private static Label CreateLink(string text, string command)
        {
            var link = new Label { Text = text, Margin = new Thickness(0, 0, 15, 5), TextColor = Color.FromHex("#00aeef") };
            var tap = new TapGestureRecognizer();
            // Skips the group's SearchListModel and reaches the first ancestor BindingContext that
            // is a MultiItemSelectListViewModel.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(command,
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MultiItemSelectListViewModel))));
            // Binds to the group's ListType, so the command knows which group the link belongs to.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "ListType");
            link.GestureRecognizers.Add(tap);
            return link;
        }
    }
}
