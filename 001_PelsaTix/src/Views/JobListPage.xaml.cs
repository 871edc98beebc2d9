/*
 * Shows job search results through a JobListViewModel and builds a custom Shell header for the
 * page. Each time the page appears, it reads a SearchModel stored under the MonkeyCache key
 * "filterSearch". If one is found, it replaces the view model with a new one built from that
 * search, with caching turned on. The key is then emptied every time, so a stored search is
 * applied only once. The header is rebuilt on every appearance, with a title in the left column
 * and a "Refine" link in the right column that triggers the view model's FilterCommand.
 */
namespace PelsaTix.Views {
    using System;
    using System.Threading.Tasks;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    using PelsaTix.Models;
    using PelsaTix.ViewModels;
    using MonkeyCache.FileStore;

    /// <summary>
    /// Job search results page.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobListPage : ContentPage {
        /// <summary>
        /// Replaced in OnAppearing whenever a stored search exists, so it and BindingContext must
        /// always be reassigned together.
        /// </summary>
        private JobListViewModel _viewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:PelsaTix.Views.JobListPage"/> class.
        /// </summary>
        public JobListPage (SearchModel search, bool cacheSearch) {
            this.InitializeComponent ();

            // The same instance is kept in the field and used for bindings, so calls through the
            // field reach the view model the XAML is bound to.
            this.BindingContext = this._viewModel = new JobListViewModel (search, cacheSearch);
        }

        /// <summary>
        /// Ons the appearing.
        /// </summary>
        protected override void OnAppearing () {
            base.OnAppearing ();
            // This runs on the current view model before the stored search is checked, so a
            // replacement created below does not receive this call during the same appearance.
            this._viewModel.OnAppearing ();

            SearchModel queuedSearch = Barrel.Current.Get<SearchModel> ("filterSearch");
            if (queuedSearch != null) {
                this.BindingContext = this._viewModel = new JobListViewModel (queuedSearch, true);
            }

            // Emptied even when nothing was stored, so a later return to the page does not reapply
            // an old search.
            Barrel.Current.Empty ("filterSearch");

            // Add header title
            SetTitle ();
        }

        /// <summary>
        /// Ons the disappearing.
        /// </summary>
        protected override void OnDisappearing () {
            base.OnDisappearing ();
        }

        /// <summary>
        /// Sets the title.
        /// </summary>
        public void SetTitle () {
            // clear any existing title view
            Shell.SetTitleView (this, null);

            Grid header = new Grid () {
                ColumnDefinitions = {
                new ColumnDefinition { Width = new GridLength (2, GridUnitType.Auto) },
                new ColumnDefinition { Width = new GridLength (2, GridUnitType.Star) },
                new ColumnDefinition { Width = new GridLength (2, GridUnitType.Auto) }
                }
            };

            // Correct alignment for iOS
            if (DeviceInfo.Platform == DevicePlatform.iOS) {
                // Gives the header a fixed 44-unit height on iOS only; other platforms keep their
                // default height.
                header.HeightRequest = 44;
                header.VerticalOptions = LayoutOptions.Center;
            }

            Label title = new Label () {
                Text = "Search Results",
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Style = (Style)Xamarin.Forms.Application.Current.Resources["HeaderTitle"]
            };
            header.Children.Add (title, 0, 0);

            TapGestureRecognizer filterTap = new TapGestureRecognizer ();
            // The command is bound by name, so whatever binding context the header receives must
            // expose FilterCommand.
            filterTap.SetBinding (TapGestureRecognizer.CommandProperty, "FilterCommand");

            StackLayout createSearch = new StackLayout () {
                Spacing = 0,
                Padding = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                GestureRecognizers = {
                    filterTap
                },
                Children =  {
                    new Label {
                        Text = "Refine",
                        Margin = 10,
                        Style = (Style)Xamarin.Forms.Application.Current.Resources["HeaderLink"],
                        HorizontalTextAlignment = TextAlignment.Center
                    }
                }
            };
            // Goes in the third, Auto-width column; the empty Star column between them takes the
            // leftover width and pushes this link to the right edge.
            header.Children.Add (createSearch, 2, 0);

            Shell.SetTitleView (this, header);
        }
        private async void SaveJob (object sender, EventArgs e) {
        }

        private async void item_Unfocused (object sender, FocusEventArgs e) {
            this.ItemsListView.Focus ();

            // Focus is set once at once and again after one second.
            await Task.Delay (1000);
            this.ItemsListView.Focus ();
        }
    }
}
