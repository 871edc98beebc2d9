/*
 * Shows a job application page whose binding context is a JobApplyViewModel built from the job ID
 * and title. Each time the page appears, it notifies the view model, rebuilds the Shell title bar
 * and subscribes to "AnswerQuestions" messages. Each message carries a JobApplyModel, which goes
 * to loadData on the main thread. The view model is created in the constructor before OnAppearing
 * or SetTitle can run, since both read it.
 */
using System;
using PelsaTix.Helpers;
using PelsaTix.Models;
using PelsaTix.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobApplyPage : ContentPage
    {
        /// <summary>
        /// The same instance is set as the binding context, so the page methods and the bindings
        /// share one view model.
        /// </summary>
        private JobApplyViewModel _viewModel;
        public JobApplyPage(string jobID, string jobTitle)
        {
            InitializeComponent();
            BindableLayout.SetItemTemplate(ReqQuestionsList, BuildQuestionDataTemplate());
            BindableLayout.SetItemTemplate(OpQuestionsList, LoadDataTemplate());
            // The chained assignment stores the view model in the field and makes it the binding
            // context in one step.
            BindingContext = _viewModel = new JobApplyViewModel(jobID, jobTitle);
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.OnAppearing();
            SetTitle();

            // Drop any earlier subscription first, because OnAppearing runs each time the page is
            // shown; without this, a second appearance would add a second handler and load the
            // answers twice.
            MessagingCenter.Unsubscribe<JobApplyModel>(this, "AnswerQuestions");
            MessagingCenter.Subscribe<JobApplyModel>(this, "AnswerQuestions", (obj) =>
            {
                // The message may arrive off the UI thread, and the new binding context has to be
                // set on the main thread.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                   loadData(obj);
                });
            });
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _viewModel.OnDissapearing();
        }

        public void SetTitle()
        {
            // SetTitle runs on every appearance, so the old title view is cleared and a new grid
            // is built from the view model's current Title.
            Shell.SetTitleView(this, null);
            var TitleGrid = new Grid()
            {
                ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(2, GridUnitType.Auto) },
                        new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(2, GridUnitType.Auto) },
                    },
            };
            // Only iOS gets a fixed height of 44 with centering; other platforms keep the grid's
            // default sizing.
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                TitleGrid.HeightRequest = 44;
                TitleGrid.VerticalOptions = LayoutOptions.Center;
            }
            // The label goes in column 0; the star-sized column 1 takes the remaining width.
            TitleGrid.Children.Add(new Label
            {
                Text = _viewModel.Title,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Style = (Style)Xamarin.Forms.Application.Current.Resources["HeaderTitle"]
            }, 0, 0);
            Shell.SetTitleView(this, TitleGrid);
        }

    }
}
