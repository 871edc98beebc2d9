/*
 * Code-behind of the connect page: it creates one ConnectViewModel, binds it as context, and
 * forwards every OnAppearing to it.
 */
using PelsaTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConnectPage : ContentPage
    {
        ConnectViewModel _viewModel;

        public ConnectPage()
        {
            InitializeComponent();
            BindingContext = _viewModel = new ConnectViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.OnAppearing();
        }
    }
}
