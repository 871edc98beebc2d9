/*
 * Builds in code the job card of the saved-search job list, bound to one job item. The left column
 * stacks the bold title, four detail lines and an Applied marker; the right column holds two
 * embedded SVG icons, of which IsSaved shows exactly one. Every tap target passes the job item
 * itself as the command parameter.
 */
using FFImageLoading.Svg.Forms;
using PelsaTix.ViewModels;
using Xamarin.Forms;

namespace PelsaTix.Views
{
    public partial class SavedSearchJobListPage : ContentPage
    {
        /// <summary>
        /// One job card bound to a JobItem; tap, save and unsave run the commands of the page's
        /// SavedSearchesJobListViewModel.
        /// </summary>
        private object LoadItemTemplate()
        {
            var grid = new Grid
            {
                Margin = new Thickness(0, 0, 0, 12),
                Padding = new Thickness(10),
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star }, new ColumnDefinition { Width = GridLength.Auto } },
                Style = (Style)GetResource("InnerJobCard")
            };
            // The whole card runs JobTapped for its item.
            grid.GestureRecognizers.Add(Command("JobTapped"));

            var details = new StackLayout { Spacing = 0 };
            foreach (var path in new[] { "Title", "Location", "Salary", "JobType", "PostedString" })
            {
                // Only the Title line is bold; the other fields are plain, in this order.
                var label = new Label { FontAttributes = path == "Title" ? FontAttributes.Bold : FontAttributes.None };
                label.SetBinding(Label.TextProperty, path);
                details.Children.Add(label);
            }
            var applied = new Label { Text = "Applied" };
            applied.SetBinding(IsVisibleProperty, "AlreadyApplied");
            details.Children.Add(applied);
            grid.Children.Add(details, 0, 0);

            // Loaded through FFImageLoading's ImageSourceConverter from the SVG embedded in the
            // assembly at this resource path.
            var save = new SvgCachedImage
            {
                Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://PelsaTix.Resources.SVGs.New.Icon_Save_Job_Off.svg"),
                HeightRequest = 25
            };
            // Shown while IsSaved is false; the unsave icon binds IsSaved without the converter,
            // so one of the two shows at a time.
            save.SetBinding(IsVisibleProperty, new Binding("IsSaved", converter: (IValueConverter)GetResource("InvertBool")));
            save.GestureRecognizers.Add(Command("SaveJob"));
            var unsave = new SvgCachedImage
            {
                Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://PelsaTix.Resources.SVGs.New.Icon_Save_Job_On.svg"),
                HeightRequest = 25
            };
            unsave.SetBinding(IsVisibleProperty, "IsSaved");
            unsave.GestureRecognizers.Add(Command("UnsaveJob"));
            // Both icons share one StackLayout in column 1, and the hidden one takes no space.
            var icons = new StackLayout { Children = { save, unsave } };
            grid.Children.Add(icons, 1, 0);
            return grid;
        }

        private static TapGestureRecognizer Command(string path)
        {
            var tap = new TapGestureRecognizer();
            // Skips the item contexts and uses the first ancestor BindingContext that is a
            // SavedSearchesJobListViewModel.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(path,
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(SavedSearchesJobListViewModel))));
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            return tap;
        }
    }
}
