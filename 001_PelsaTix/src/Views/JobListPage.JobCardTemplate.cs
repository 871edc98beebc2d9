/*
 * Builds the job card of the job list in code. Each card binds to one job item; every tap target
 * climbs to the nearest ancestor whose BindingContext is a JobListViewModel and runs its
 * JobTapped, SaveJob or UnsaveJob command with the job item as parameter. A pair of star labels
 * swaps on IsSaved, and italic lines show the applied and viewed state.
 */
using PelsaTix.ViewModels;
using Xamarin.Forms;

namespace PelsaTix.Views
{
    public partial class JobListPage : ContentPage
    {
        private JobListPage BrowseItemsPage;
        private CollectionView ItemsListView;

        /// <summary>
        /// The job card: tap opens the job, the star saves or unsaves it through the page's
        /// JobListViewModel.
        /// </summary>
        private sealed class JobCardTemplate
        {
            internal object[] parentValues;
            internal JobListPage root;

            internal object LoadDataTemplate()
            {
                var card = new StackLayout { Padding = new Thickness(10), Margin = new Thickness(0, 0, 0, 8), BackgroundColor = Color.White };
                // The whole card runs JobTapped for its item.
                card.GestureRecognizers.Add(Tap("JobTapped"));

                var header = new Grid { ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star }, new ColumnDefinition { Width = GridLength.Auto } } };
                var title = new Label { FontAttributes = FontAttributes.Bold, FontSize = 17 };
                title.SetBinding(Label.TextProperty, "Title");
                header.Children.Add(title, 0, 0);

                // Both stars sit in column 1 of the same cell and IsSaved shows exactly one: the
                // empty star when false, the filled star when true.
                var save = new Label { Text = "\u2606", FontSize = 22 };
                // Application.Current.Resources must hold "InvertBool" when each card is built, or
                // the indexer throws KeyNotFoundException.
                save.SetBinding(VisualElement.IsVisibleProperty, "IsSaved", converter: (IValueConverter)Application.Current.Resources["InvertBool"]);
                save.GestureRecognizers.Add(Tap("SaveJob"));
                header.Children.Add(save, 1, 0);
                var unsave = new Label { Text = "\u2605", FontSize = 22 };
                unsave.SetBinding(VisualElement.IsVisibleProperty, "IsSaved");
                unsave.GestureRecognizers.Add(Tap("UnsaveJob"));
                header.Children.Add(unsave, 1, 0);
                card.Children.Add(header);

                var img = new Image { HeightRequest = 60, HorizontalOptions = LayoutOptions.Start };
                img.SetBinding(Image.SourceProperty, "Img");
                // Shown only when ShowImg is true, whether or not Img is set.
                img.SetBinding(VisualElement.IsVisibleProperty, "ShowImg");
                card.Children.Add(img);

                // One plain line per field in this order, each bound to the item's property of
                // that name.
                foreach (var path in new[] { "Location", "Salary", "JobType", "PostedString" })
                {
                    var line = new Label { FontSize = 14 };
                    line.SetBinding(Label.TextProperty, path);
                    card.Children.Add(line);
                }

                var applied = new Label { Text = "Applied", FontAttributes = FontAttributes.Italic };
                applied.SetBinding(VisualElement.IsVisibleProperty, "AlreadyApplied");
                card.Children.Add(applied);
                var viewed = new Label { Text = "Viewed", FontAttributes = FontAttributes.Italic };
                viewed.SetBinding(VisualElement.IsVisibleProperty, "Viewed");
                card.Children.Add(viewed);
                return card;
            }

            private static TapGestureRecognizer Tap(string command)
            {
                var tap = new TapGestureRecognizer();
                // The binding skips the card's own item context and uses the first ancestor
                // BindingContext of type JobListViewModel; the "." parameter passes the whole job
                // item.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(command, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(JobListViewModel))));
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                return tap;
            }
        }
    }
}
