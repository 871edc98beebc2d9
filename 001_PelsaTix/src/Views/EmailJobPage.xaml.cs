/*
 * Shows a popup bound to an EmailJobViewModel and reports its outcome through PopupClosedTask.
 * Each appearance creates a new TaskCompletionSource, which disappearing completes with the view
 * model's ReturnValue, so callers must read the task after the page appears.
 */
using PelsaTix.ViewModels;
using Rg.Plugins.Popup.Pages;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmailJobPage : PopupPage
    {
        private EmailJobViewModel _viewModel;
        private TaskCompletionSource<Tuple<EmailJobViewModel.EnumOutputType, string>> _taskCompletionSource;
        /// <summary>
        /// Null until OnAppearing runs, and completes when the popup disappears.
        /// </summary>
        public Task<Tuple<EmailJobViewModel.EnumOutputType, string>> PopupClosedTask
        {
            get
            {
                return _taskCompletionSource.Task;
            }
        }

        public EmailJobPage(string title, string message, EmailJobViewModel.EnumInputType inputType)
        {
            InitializeComponent();

            BindingContext = _viewModel = new EmailJobViewModel(title, message, inputType);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _taskCompletionSource = new TaskCompletionSource<Tuple<EmailJobViewModel.EnumOutputType, string>>();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // ReturnValue is read at close time, so whatever the view model holds at dismissal is
            // what an awaiting caller receives.
            _taskCompletionSource.SetResult(((EmailJobViewModel)BindingContext).ReturnValue);
        }

        private void Email_Focused(object sender, FocusEventArgs e)
        {
            _viewModel.ShowEmail = true;
            Email.Placeholder = "";
        }

        private void Email_Unfocused(object sender, FocusEventArgs e)
        {
            // The placeholder comes back only when the entry is left empty; typed text keeps
            // ShowEmail true.
            if (string.IsNullOrEmpty(_viewModel.InputValue))
            {
                _viewModel.ShowEmail = false;
                Email.Placeholder = "Email";
            }
        }

        private async void FocusEmail_Tapped(object sender, EventArgs e)
        {
            await Task.Delay(200);
            Email.Focus();
        }
    }
}
