/*
 * Binds a job-list page to a new JobListViewModel, so the page's busy state, title and list items
 * follow the view model, and each appearance asks the view model to load its cache.
 */
using System;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelsaTix.ViewModels;
using PelsaTix.Models;
using Plugin.FirebasePushNotification;

namespace PelsaTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class JobListPage : ContentPage
	{
        #region Constructors

        public JobListPage()
        {
            InitializeComponent();

            BindingContext = ViewModel = new JobListViewModel();

            ApplyBindings();
        }
        #endregion

        #region Bindings
        private void ApplyBindings()
        {
            // TwoWay also pushes IsBusy changes made on the page back into the view model.
            BrowseItemsPage.SetBinding(Page.IsBusyProperty, nameof(JobListViewModel.IsBusy), BindingMode.TwoWay);
            BrowseItemsPage.SetBinding(Page.TitleProperty, nameof(JobListViewModel.Title));
            ItemsListView.SetBinding(ItemsView.ItemsSourceProperty, nameof(JobListViewModel.Items));
        }
        #endregion

        #region Event Handlers
        private void ContentPage_Appearing(object sender, EventArgs e)
        {
            // Runs on every appearance, not only the first, so LoadMyCache is called again
            // whenever the page is shown.
            ViewModel.LoadMyCache();
        }
        #endregion
    }
}
