/*
 * Binds a view model built with this page's Navigation, and on each appearance runs
 * If_CallThisPage_IsFirstTime, UpdateUI and the view model's OnAppearing in turn.
 */
using PelsaTix.Models;
using PelsaTix.Services;
using PelsaTix.ViewModels;
using MonkeyCache.FileStore;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SavedSearchesCustomTab : ContentPage
    {
        public SavedSearchesCustomTab ()
        {
            SavedSearchesCustomTabViewModel viewModel = new SavedSearchesCustomTabViewModel (Navigation);
            // Set before InitializeComponent, so XAML bindings resolve against this view model
            // from the start.
            BindingContext = viewModel;

            InitializeComponent ();
            UpdateUI ();
        }

        protected override void OnAppearing ()
        {
            base.OnAppearing ();
            If_CallThisPage_IsFirstTime ();

            UpdateUI ();
            // Expects the view model set in the constructor to still be bound; as yields null for
            // any other type.
            var viewModel = BindingContext as SavedSearchesCustomTabViewModel;
            viewModel.OnAppearing ();
        }

        void UpdateUI ()
        {

        }
    }
}
