using PelsaTix.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddSavedSearchPage : ContentPage
    {
        /// <summary>
        /// The caller supplies the view model, so the page never creates one itself.
        /// </summary>
        public AddSavedSearchPage(AddSavedSearchViewModel vm)
        {
            System.Diagnostics.Debug.WriteLine("========= INIT AddSavedSearchPage =======");
            InitializeComponent();


            // One instance serves both the XAML bindings and the _viewModel field.
            BindingContext = _viewModel = vm;            
        }
    }
}
