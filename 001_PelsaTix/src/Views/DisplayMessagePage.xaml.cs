/*
 * Shows a popup page whose title and message come from a DisplayMessageViewModel. Each appearance
 * creates a fresh completion source, and disappearing completes it with the view model's
 * ReturnValue, so callers awaiting PopupClosedTask resume when the popup closes.
 */
using PelsaTix.ViewModels;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DisplayMessagePage : PopupPage
    {
        private TaskCompletionSource<string> _taskCompletionSource;

        /// <summary>
        /// Read this only after the page has appeared, because the completion source is created in
        /// OnAppearing.
        /// </summary>
        public Task PopupClosedTask
        {
            get { return _taskCompletionSource.Task; }
        }
        public DisplayMessagePage(string title, string message)
        {
            InitializeComponent();
            BindingContext = new DisplayMessageViewModel(title, message);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // A new source per appearance lets the page be shown again, since SetResult on an
            // already completed task throws.
            _taskCompletionSource = new TaskCompletionSource<string>();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            this._taskCompletionSource.SetResult(((DisplayMessageViewModel)this.BindingContext).ReturnValue);
        }
    }
}
