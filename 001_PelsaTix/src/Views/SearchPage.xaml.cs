/*
 * Runs a three-field search form (keywords, job title, location) backed by a SearchViewModel built
 * from the passed SearchModel. Completing one entry focuses the next, and tapping a field sets a
 * view-model flag to show its text box and focuses it. Focus handlers swap paired indicator views
 * and hide a text box again when it is left empty. Appearing and disappearing are forwarded to the
 * view model.
 */
using PelsaTix.Models;
using PelsaTix.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchPage : ContentPage
    {
        private SearchViewModel _viewModel;

        public SearchPage(SearchModel model)
        {
            InitializeComponent();

            // The same instance serves the bindings, the lifecycle overrides and every event
            // handler.
            BindingContext = _viewModel = new SearchViewModel(model);

            // Pressing the keyboard action moves focus from keywords to job title, then to
            // location.
            NewKeywords.Completed += (sender, args) =>
            {
                NewJobTitle.Focus();
            };

            NewJobTitle.Completed += (sender, args) =>
            {
                NewLoc.Focus();
            };

            NewLoc.Completed += (sender, args) =>
            {
            };
        }



        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.OnAppearing();
            SetKeyboardPrefs();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _viewModel.OnDisappearing();
        }

        /// <summary>
        /// Only on Android: after a 500 ms wait, the keywords and job title entries get the Go IME
        /// action. Callers do not wait for it, since it is async void.
        /// </summary>
        public async void SetKeyboardPrefs()
        {
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                await Task.Delay(500);
                ImeFlags md = ImeFlags.Go;
                NewKeywords.On<Android>().SetImeOptions(md);
                NewJobTitle.On<Android>().SetImeOptions(md);
            }
        }

        /// <summary>
        /// Expects the sender to be a Grid whose first child is a Label holding an item title.
        /// </summary>
        void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            var grd = (Grid)sender;
            var lbl = (Label)grd.Children[0];
            var test = lbl.Text;
            // ToList forces the lazy Select to run, deselecting each item whose Title differs from
            // the tapped text; the matching item keeps its IsSelected value.
            _viewModel.SearchListModel.Select(x => { if (x.Title != test) { x.IsSelected = false; } return x; }).ToList();
        }

        async void FocusKeyword_Tapped(object sender, System.EventArgs e)
        {
            // Each tap handler waits 200 ms, then sets its flag before calling Focus.
            await Task.Delay(200);
            _viewModel.ShowKwdTxtbox = true;
            NewKeywords.Focus();
        }

        async void FocusLocation_Tapped(object sender, System.EventArgs e)
        {
            await Task.Delay(200);
            _viewModel.ShowLocTxtbox = true;
            NewLoc.Focus();
        }

        async void FocusJobTitle_Tapped(object sender, System.EventArgs e)
        {
            await Task.Delay(200);
            _viewModel.ShowJTitleTxtbox = true;
            NewJobTitle.Focus();
        }

        void NewKeywords_Unfocused(object sender, FocusEventArgs e)
        {
            // Typed text keeps its box shown, while the indicator swap always runs.
            if (string.IsNullOrEmpty(_viewModel.Search.Keywords))
            {
                _viewModel.ShowKwdTxtbox = false;
            }
            unfocusKwd.IsVisible = true;
            focusKwd.IsVisible = false;
        }

        void NewJobTitle_Unfocused(object sender, FocusEventArgs e)
        {
            if (string.IsNullOrEmpty(_viewModel.Search.JobTitle))
            {
                _viewModel.ShowJTitleTxtbox = false;
            }
            unfocusJobT.IsVisible = true;
            focusJobT.IsVisible = false;
        }

        void NewLoc_Unfocused(object sender, FocusEventArgs e)
        {
            if (string.IsNullOrEmpty(_viewModel.Search.Location))
            {
                _viewModel.ShowLocTxtbox = false;
            }
            unfocusLoc.IsVisible = true;
            focusLoc.IsVisible = false;
        }
        /// <summary>
        /// Forces the flag on even when focus arrives through Completed chaining rather than a tap.
        /// </summary>
        void NewKeywords_Focused(object sender, FocusEventArgs e)
        {
            unfocusKwd.IsVisible = false;
            focusKwd.IsVisible = true;
            _viewModel.ShowKwdTxtbox = true;
        }
        void NewJobTitle_Focused(object sender, FocusEventArgs e)
        {
            unfocusJobT.IsVisible = false;
            focusJobT.IsVisible = true;
            _viewModel.ShowJTitleTxtbox = true;
        }

        void NewLoc_Focused(object sender, FocusEventArgs e)
        {
            unfocusLoc.IsVisible = false;
            focusLoc.IsVisible = true;
            _viewModel.ShowLocTxtbox = true;
        }

    }
}
