using FFImageLoading.Svg.Forms;
using Xamarin.Forms;

namespace PelsaTix.Views
{
    public partial class SavedSearchesCustomTab : ContentPage
    {
        // Assigned at the end of InitializeComponent (.2); OnAppearing and the "+" tap show and hide Add and Bar.
        private SavedSearchesCustomTab BrowseItemsPage;
        private SvgCachedImage Add;
        private BoxView Bar;

        private sealed partial class SavedSearchItemTemplate
        {
            // Elements searched for resources before the application's, nearest first.
            internal object[] parentValues;
            internal SavedSearchesCustomTab root;
        }
    }
}
