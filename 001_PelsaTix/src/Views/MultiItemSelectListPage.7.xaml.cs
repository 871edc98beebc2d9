/*
 * Popup page that shows a titled list of selectable items with an optional search bar. Selection
 * state is not kept on the page: toggling reads the selected count from the
 * ItemsController.Instance singleton and routes select and unselect calls through it, so the limit
 * check counts every selection made through that controller.
 */
using PelsaTix.Models;
using PelsaTix.Utilities;
using MonkeyCache.FileStore;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultiItemSelectListPage : PopupPage
    {
        public SelectableItem RootItem { get; set; }

        public bool IsRenderBorderTopMost { get; set; } = true;
        public bool HasRoundedBorder { get; set; } = true;
        public bool HasShadow { get; set; } = false;

        public MultiItemSelectListPage(
            string title = null,
            bool searchBarVisible = true,
            SelectableItem rootItem = null)
        {
            // Must run first, because HeaderText and SearchBar are created by the XAML load and
            // are not set before it.
            InitializeComponent();
            HeaderText.Text = title;
            SearchBar.IsVisible = searchBarVisible;
            RootItem = rootItem;
        }

        protected void ToggleSelection(SelectableItem item, int? limit)
        {
            if (item == null)
            {
                // A null item is ignored and leaves the selection count unchanged.
                return;
            }

            // A selected item is unselected. A null limit makes the count comparison false, so an
            // unselected item is selected; once the count reaches the limit, it stays unselected.
            if (item.Selected || ItemsController.Instance.NumItemsSelected >= limit)
            {
                UnSelectItem(item);
            }
            else
            {
                SelectItem(item);
            }
        }

        protected void SelectItem(SelectableItem item) => ItemsController.Instance.SelectItem(item);

        protected void UnSelectItem(SelectableItem item) => ItemsController.Instance.UnSelectItem(item);
    }
}
