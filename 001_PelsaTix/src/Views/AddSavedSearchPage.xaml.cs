/*
 * Runs the page where a user names and defines a saved search; the view model built from the
 * passed SearchModel holds the field values and the show/hide flags. Tapping a field's placeholder
 * raises that field's Show flag and focuses its entry. The focus and unfocus handlers swap each
 * field's paired indicator views, and unfocus hides an entry again if its view-model field is
 * empty. The keyboard's Completed events move focus from name to keywords to job title to
 * location. Each time the page appears, it refreshes the view model, sets Android keyboard options
 * and rebuilds the Shell title bar.
 */
using PelsaTix.Models;
using PelsaTix.ViewModels;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;
using static Xamarin.Essentials.Permissions;

namespace PelsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddSavedSearchPage : ContentPage
    {
        /// <summary>
        /// This is the same instance as BindingContext, so the handlers read and write the view
        /// model directly rather than through bindings.
        /// </summary>
        private AddSavedSearchViewModel _viewModel;
        public AddSavedSearchPage(SearchModel model)
        {
            InitializeComponent();
            BindableLayout.SetItemTemplate(SearchOptionList, CreateSearchOptionTemplate());
            BindingContext = _viewModel = new AddSavedSearchViewModel(model);
            NewSearchName.Completed += (sender, e) =>
            {
                // Focus moves to keywords only when a name was typed; with an empty name, focus
                // stays on the name entry.
                if (!string.IsNullOrEmpty(NewSearchName.Text))
                {
                    NewKeywords.Focus();
                }
            };
            NewKeywords.Completed += (sender, e) =>
                   {
                       NewJobTitle.Focus();
                   };
            NewJobTitle.Completed += (sender, e) =>
                    {
                        NewLoc.Focus();
                    };
            // Location is the last field in the chain, so its Completed handler does nothing.
            NewLoc.Completed += (sender, e) =>
                    {
                    };

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.OnAppearing();
            SetKeyboardPrefs();
            SetTitle();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// As async void, this returns to OnAppearing at the await, so the IME options are set 500
        /// ms later. Only the name, keywords and job title entries get the Go action; NewLoc keeps
        /// its default key.
        /// </summary>
        public async void SetKeyboardPrefs()
        {
            if (Xamarin.Essentials.DeviceInfo.Platform == Xamarin.Essentials.DevicePlatform.Android)
            {
                await Task.Delay(500);
                var flags = ImeFlags.Go;
                NewSearchName.On<Xamarin.Forms.PlatformConfiguration.Android>().SetImeOptions(flags);
                NewKeywords.On<Xamarin.Forms.PlatformConfiguration.Android>().SetImeOptions(flags);
                NewJobTitle.On<Xamarin.Forms.PlatformConfiguration.Android>().SetImeOptions(flags);
            }
        }

        void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            // The tapped row's title is read from the Text of the first child of its Grid.
            string test = ((sender as Grid).Children[0] as Label).Text;
            // Every item whose title differs is deselected. Items with the same title, including
            // the tapped one, keep their current IsSelected. Select is lazy, so ToList is what
            // makes it run, and the resulting list is discarded.
            _ = _viewModel.SearchListModel.Select(x =>
            {
                if (x.Title != test)
                {
                    x.IsSelected = false;

                }

                return x;
            }).ToList();

        }

        private async void FocusSearchName_Tapped(object sender, System.EventArgs e)
        {
            // Each Focus*_Tapped handler waits 200 ms, then sets its Show flag before calling
            // Focus on the matching entry.
            await Task.Delay(200);
            _viewModel.ShowSNameTxtbox = true;
            NewSearchName.Focus();
        }

        private async void FocusKeyword_Tapped(object sender, System.EventArgs e)
        {
            await Task.Delay(200);
            _viewModel.ShowKwdTxtbox = true;
            NewKeywords.Focus();
        }

        private async void FocusLocation_Tapped(object sender, System.EventArgs e)
        {
            await Task.Delay(200);
            _viewModel.ShowLocTxtbox = true;
            NewLoc.Focus();
        }

        private async void FocusJobTitle_Tapped(object sender, System.EventArgs e)
        {
            await Task.Delay(200);
            _viewModel.ShowJTitleTxtbox = true;
            NewJobTitle.Focus();
        }

        private void NewSearchName_Unfocused(object sender, FocusEventArgs e)
        {
            // A field that has text keeps its entry visible; only an empty field goes back to its
            // placeholder. The indicator swap below runs in both cases.
            if (string.IsNullOrEmpty(_viewModel.SavedSearchData.SearchName))
            {
                _viewModel.ShowSNameTxtbox = false;
            }

            unfocusName.IsVisible = true;
            focusName.IsVisible = false;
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
            // OnAppearing calls this on every appearance, so the old title view is cleared before
            // the new grid is set.
            Shell.SetTitleView(this, null);

            // The 2 is ignored for the two Auto columns. The single Star column takes all the
            // width left between them. Only column 0 gets a child.
            var titleGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength (2, GridUnitType.Auto) },
                    new ColumnDefinition { Width = new GridLength (2, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength (2, GridUnitType.Auto) }
                }
            };

            if (Device.RuntimePlatform == Device.iOS)
            {
                titleGrid.HeightRequest = 44;
                titleGrid.VerticalOptions = LayoutOptions.Center;
            }
            titleGrid.Children.Add(new Label { Text = _viewModel.Title, VerticalOptions = LayoutOptions.Center, VerticalTextAlignment = TextAlignment.Center, Style = (Style)Xamarin.Forms.Application.Current.Resources["HeaderTitle"] }, 0, 0);

            Shell.SetTitleView(this, titleGrid);
        }

        private void NewSearchName_Focused(object sender, FocusEventArgs e)
        {
            // This is the reverse of the swap in NewSearchName_Unfocused; the other Focused
            // handlers do the same for their own fields.
            unfocusName.IsVisible = false;
            focusName.IsVisible = true;

        }

        private void NewKeywords_Focused(object sender, FocusEventArgs e)
        {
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
