/*
 * Sets up the page, binding its title and list to the binding context's Title, CvList and HasCV
 * properties.
 */
using Xamarin.Forms;

using PelsaTix.ViewModels;

namespace PelsaTix.Views
{
    public partial class CVListPage : ContentPage
    {
        public CVListPage()
        {
            InitializeComponent();
            BrowseItemsPage.SetBinding(Page.TitleProperty, "Title");
            ItemsListView.SetBinding(ItemsView.ItemsSourceProperty, "CvList");
            // The list is hidden whenever HasCV is false.
            ItemsListView.SetBinding(VisualElement.IsVisibleProperty, "HasCV");
        }
    }
}
