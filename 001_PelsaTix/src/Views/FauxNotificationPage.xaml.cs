/*
 * Shows a popup notification built from a title, message and id, and lets callers await its
 * closing: each appearance creates a fresh completion source, PopupClosedTask exposes its task,
 * and disappearing completes it with the view model's ReturnValue.
 */
using PelsaTix.ViewModels;
using Rg.Plugins.Popup.Pages;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FauxNotificationPage : PopupPage
	{
        private TaskCompletionSource<string> _taskCompletionSource;

        public Task<string> PopupClosedTask { get => _taskCompletionSource.Task; }

        public FauxNotificationPage(string title, string message, string id)
		{
			InitializeComponent();
			BindingContext = new FauxNotificationViewModel(title, message, id);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
            // Recreated on each appearance, so PopupClosedTask read after appearing belongs to the
            // current showing.
            _taskCompletionSource = new TaskCompletionSource<string>();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			_taskCompletionSource.SetResult((BindingContext as FauxNotificationViewModel).ReturnValue);
		}

        private void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
        }
	}
}
