/*
 * Builds the compiled XAML page and binds it to a search-history view model.
 */
using PelsaTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchHistoryPage : ContentPage
    {
        public SearchHistoryPage()
        {
            InitializeComponent();
            // The view model receives this page's Navigation object.
            BindingContext = new SearchHistoryViewModel(Navigation);
        }
    }
}
