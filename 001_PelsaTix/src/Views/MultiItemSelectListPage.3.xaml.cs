/*
 * Popup page for picking items: it binds a new view model, copies ItemSource into FullList, feeds
 * the search entry's text to SearchResults on focus, change and cancel, and can close itself or
 * open a barcode scan popup.
 */
using System;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using PelsaTix.Models;
using PelsaTix.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MultiItemSelectListPage : PopupPage
	{
        MultiItemSelectListViewModel viewmodel;

		public MultiItemSelectListPage ()
		{
			InitializeComponent ();
            // Kept in a field so the handlers below reach the same view model the page is bound
            // to.
            BindingContext = viewmodel = new MultiItemSelectListViewModel();
            // Only items present at construction reach FullList.
            foreach (var item in viewmodel.ItemSource)
                viewmodel.FullList.Add(item);
        }

        private async void Button_OnGoBack(object sender, EventArgs e)
        {
            await PopupNavigation.PopAsync(true);
        }

        private async void Search_Barcode(object sender, EventArgs e)
        {
            await PopupNavigation.PushAsync(new ScanBarcodePage());
        }

        async void Search_Entry_Focused(object sender, Xamarin.Forms.FocusEventArgs e)
        {
            // Focusing clears the entry and searches with an empty string.
            Search_Entry.Text = "";
            viewmodel.SearchResults(Search_Entry.Text);
            Search_Entry.CursorPosition = 1;
            await Task.Delay(50);
            // Not awaited, so the cursor reset runs as the scroll starts.
            Results_ScrollView.ScrollToAsync(Search_Entry, ScrollToPosition.Start, true);
            Search_Entry.CursorPosition = 0;
        }


        void Search_Text_Cancelled(System.Object sender, System.EventArgs e)
        {
            viewmodel.SearchResults(Search_Entry.Text);
            // The search above uses the text from before this clearing.
            Search_Entry.Text = "";
        }

        void Search_Text_Changed(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            viewmodel.SearchResults(Search_Entry.Text);
        }
    }
}
