/*
 * Drives the page for editing a saved search that has name, keywords, job title and location
 * fields. The constructor builds the view model from the given id and makes the Completed event of
 * each entry move focus to the next one. Each time the page appears, it refreshes the view model,
 * sets Android keyboard flags and rebuilds the Shell title. Tapping a field waits briefly, shows
 * its hidden text box and focuses it; unfocusing hides the box again only while its value is
 * empty. Focus and unfocus events swap pairs of elements for three fields.
 */
using PelsaTix.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditSavedSearchPage : ContentPage
    {
        EditSavedSearchViewModel _viewModel;
        public EditSavedSearchPage(string id)
        {
            InitializeComponent();
            BindableLayout.SetItemTemplate(SearchOptionGroup, CreateSearchOptionTemplate());

            // The view model is kept in a field because every handler below reads or sets its
            // properties.
            BindingContext = _viewModel = new EditSavedSearchViewModel(id);

            NewKeywords.Completed += (sender, e) =>
            {
                NewJobTitle.Focus();
            };

            NewJobTitle.Completed += (sender, e) =>
            {
                NewLoc.Focus();
            };

            // Location is the last entry in the chain, so its Completed handler moves focus
            // nowhere.
            NewLoc.Completed += (sender, e) =>
            {
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.OnAppearing();
            SetKeyboardPrefs();
            // SetTitle reads _viewModel.Title, so it runs after the view model's OnAppearing.
            SetTitle();
        }

        /// <summary>
        /// Runs only on Android: after a 500 ms delay it sets the Go action on the name, keywords
        /// and job title entries. OnAppearing does not await it.
        /// </summary>
        public async void SetKeyboardPrefs()
        {
            if(DeviceInfo.Platform == DevicePlatform.Android)
            {
                await Task.Delay(500);
                var op = Xamarin.Forms.PlatformConfiguration.AndroidSpecific.ImeFlags.Go;
                Xamarin.Forms.PlatformConfiguration.AndroidSpecific.Entry.SetImeOptions(NewSearchName.On<Xamarin.Forms.PlatformConfiguration.Android>(), op);
                Xamarin.Forms.PlatformConfiguration.AndroidSpecific.Entry.SetImeOptions(NewKeywords.On<Xamarin.Forms.PlatformConfiguration.Android>(), op);
                Xamarin.Forms.PlatformConfiguration.AndroidSpecific.Entry.SetImeOptions(NewJobTitle.On<Xamarin.Forms.PlatformConfiguration.Android>(), op);

            }
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // This expects the sender to be a Grid whose first child is a Label; the label text
            // identifies the tapped option.
            var test = ((sender as Grid).Children[0] as Label).Text;

            // ToList forces the lambda to run, because Select alone is lazy. For titles A, B, C,
            // tapping B sets A and C to false and leaves B's state unchanged.
            _viewModel.SearchListModel.Select(x =>
            {
                if (x.Title != test)
                    x.IsSelected = false;

                return x;
            }).ToList();
        }
        private async void FocusSearchName_Tapped(object sender, EventArgs e)
        {
            await Task.Delay(200);
            // The flag that shows the text box is set before Focus is requested on the entry. The
            // three handlers below repeat this pattern.
            _viewModel.ShowSNameTxtbox = true;
            NewSearchName.Focus();
        }
        private async void FocusKeyword_Tapped(object sender, EventArgs e)
        {
            await Task.Delay(200);
            _viewModel.ShowKwdTxtbox = true;
            NewKeywords.Focus();
        }
        private async void FocusLocation_Tapped(object sender, EventArgs e)
        {
            await Task.Delay(200);
            _viewModel.ShowLocTxtbox = true;
            NewLoc.Focus();
        }
        private async void FocusJobTitle_Tapped(object sender, EventArgs e)
        {
            await Task.Delay(200);
            _viewModel.ShowJTitleTxtbox = true;
            NewJobTitle.Focus();
        }

        private void NewSearchName_Unfocused(object sender, FocusEventArgs e)
        {
            // The text box stays visible while the field holds text. The name field has no visual
            // swap, unlike the other three fields.
            if (string.IsNullOrEmpty(_viewModel.SavedSearchData.SearchName))
            {
                _viewModel.ShowSNameTxtbox = false;
            }
        }

        private void NewKeywords_Unfocused(object sender, FocusEventArgs e)
        {
            if (string.IsNullOrEmpty(_viewModel.SavedSearchData.Keywords))
            {
                _viewModel.ShowKwdTxtbox = false;
            }

            unfocusKwd.IsVisible = true;
            focusKwd.IsVisible = false;
        }
        private void NewJobTitle_Unfocused(object sender, FocusEventArgs e)
        {
            if (string.IsNullOrEmpty(_viewModel.SavedSearchData.JobTitle))
            {
                _viewModel.ShowJTitleTxtbox = false;
            }

            unfocusJobT.IsVisible = true;
            focusJobT.IsVisible = false;
        }
        private void NewLoc_Unfocused(object sender, FocusEventArgs e)
        {
            if (string.IsNullOrEmpty(_viewModel.SavedSearchData.Location))
            {
                _viewModel.ShowLocTxtbox = false;
            }

            unfocusLoc.IsVisible = true;
            focusLoc.IsVisible = false;
        }

        public void SetTitle()
        {
            // The old title view is cleared and a new grid is built on every appearance.
            Shell.SetTitleView(this, null);
            // The value 2 has no effect on the Auto columns. The single Star column takes all
            // remaining width, and only column 0 receives content.
            Grid grid = new Grid
            {
                ColumnDefinitions = {
                    new  ColumnDefinition{Width = new GridLength(2,GridUnitType.Auto)},
                    new  ColumnDefinition{Width = new GridLength(2,GridUnitType.Star)},
                    new  ColumnDefinition{Width = new GridLength(2,GridUnitType.Auto)}
                }
            };

            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                // On iOS the title grid gets a fixed height of 44.
                grid.HeightRequest = 44;
                grid.VerticalOptions = LayoutOptions.Center;
            }

            // The style is looked up by key in application resources, and the indexer throws if
            // the key is missing.
            grid.Children.Add(new Label { Text = _viewModel.Title, VerticalOptions = LayoutOptions.Center,VerticalTextAlignment=TextAlignment.Center, Style = (Xamarin.Forms.Style)Application.Current.Resources["HeaderTitle"] }, 0, 0);


            Shell.SetTitleView(this, grid);
        }

        private void NewKeywords_Focused(object sender, FocusEventArgs e)
        {
            // Focus shows the focused element and hides the unfocused one, the reverse of the
            // matching unfocus handler.
            unfocusKwd.IsVisible = false;
            focusKwd.IsVisible = true;
        }

        private void NewJobTitle_Focused(object sender, FocusEventArgs e)
        {
            unfocusJobT.IsVisible = false;
            focusJobT.IsVisible = true;
        }

        private void NewLoc_Focused(object sender, FocusEventArgs e)
        {
            unfocusLoc.IsVisible = false;
            focusLoc.IsVisible = true;
        }
    }
}
