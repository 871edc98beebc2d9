/*
 * Code-behind of the job-details page. It hides the distance label whenever its text is empty and
 * creates the view model as the binding context. Each time the page appears, it refreshes the
 * applied banner, clears all menu highlights and enables or disables both apply buttons according
 * to connectivity. When `Common.Instance.Cached` is set and the job is not marked `Cached`, it
 * also loads the full job. The connectivity handler repeats the button logic while the page is
 * visible.
 */
using AiForms.Layouts;
using PelsaTix.Helpers;
using PelsaTix.ViewModels;
using System.Text;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelsaTix.Views
{
    public partial class JobDetailPage : ContentPage
    {
        public JobDetailViewModel viewModel;

        /// <summary>
        /// Builds the view model and starts listening for connectivity changes; the handler is
        /// detached while the page is hidden and attached again when it shows.
        /// </summary>
        public JobDetailPage(string jobId, bool isSavedJobs)
        {
            InitializeComponent();
            Distance.IsVisible = !string.IsNullOrEmpty(Distance.Text);
            // Keeps the label's visibility in step with later text changes, such as those from a
            // binding.
            Distance.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == Label.TextProperty.PropertyName)
                    Distance.IsVisible = !string.IsNullOrEmpty(Distance.Text);
            };
            viewModel = new JobDetailViewModel(jobId, isSavedJobs);
            BindingContext = viewModel;
            SetResourcingText();
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
        }

        public void SetResourcingText()
        {
            AnnualSalaryStatic.Text = Resources.TextResourcing.Mobile.ResourceManager.GetString("annualSalaryStatic");
            ContractStatic.Text = Resources.TextResourcing.Mobile.ResourceManager.GetString("contractStatic");
            DegreeStatic.Text = Resources.TextResourcing.Mobile.ResourceManager.GetString("degreeStatic");
            ApplyButton.Text = Resources.TextResourcing.Mobile.ResourceManager.GetString("apply");
            ExternalApplyButton.Text = Resources.TextResourcing.Mobile.ResourceManager.GetString("externalApply");
        }

        protected override void OnAppearing()
        {
            // Removing before adding leaves exactly one subscription; without it, the first
            // appearance would subscribe a second time on top of the constructor's subscription.
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
            JobAppliedFrame.IsVisible = App.HasAppliedToJob(viewModel.JobModel.Id.ToString());
            // The parameterless call leaves no menu item highlighted while this page is shown.
            Selected.SetSelectedItem();
            viewModel.CheckLoginStatus();
            if (viewModel.IsNotConnected)
            {
                ApplyButton.IsEnabled = false;
                ExternalApplyButton.IsEnabled = false;
            }
            else
            {
                ApplyButton.IsEnabled = true;
                ExternalApplyButton.IsEnabled = true;
            }
            // `LoadItem` is synchronous, so the page waits for the cache or up to three requests
            // before continuing.
            if (Common.Instance.Cached && !this.viewModel.JobModel.Cached)
            {
                this.viewModel.LoadItem(viewModel.JobModel.Id);
            
                JobApplyButtonText.Text = Resources.TextResourcing.Mobile.ResourceManager.GetString("applyButtonText");

            }

            CheckApply();
            base.OnAppearing();
            this.viewModel.OnAppearing();
        }

        private void CheckApply()
        {
        }

        protected override void OnDisappearing()
        {
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            base.OnDisappearing();
        }

        /// <summary>
        /// Uses the same enable or disable rule as `OnAppearing`, re-evaluated on every
        /// connectivity change.
        /// </summary>
        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            viewModel.CheckLoginStatus();
            if (viewModel.IsNotConnected)
            {
                ApplyButton.IsEnabled = false;
                ExternalApplyButton.IsEnabled = false;
            }
            else
            {
                ApplyButton.IsEnabled = true;
                ExternalApplyButton.IsEnabled = true;
            }
        }
    }
}
