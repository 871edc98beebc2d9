/*
 * Shows a popup list of options and returns the outcome through a task. A fresh completion source
 * is made each time the page appears, and disappearing completes it with the view model's
 * ReturnValue for awaiting callers. Tapping a row deselects every item with another title.
 */
using PelsaTix.Models;
using PelsaTix.ViewModels;

using Rg.Plugins.Popup.Pages;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultiItemSelectListPage : PopupPage
    {
        private MultiItemSelectListViewModel _viewModel;

        /// <summary>
        /// Null until OnAppearing runs, so PopupClosedTask must be read only after the page
        /// appears.
        /// </summary>
        private TaskCompletionSource<Tuple<MultiItemSelectListViewModel.EnumOutputType, List<SearchListModel>>> _taskCompletionSource = null;

        public Task<Tuple<MultiItemSelectListViewModel.EnumOutputType, List<SearchListModel>>> PopupClosedTask => _taskCompletionSource.Task;

        public MultiItemSelectListPage(List<SearchListModel> options) : base()
        {
            InitializeComponent();

            BindingContext = _viewModel = new MultiItemSelectListViewModel(options);
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            _taskCompletionSource = new TaskCompletionSource<Tuple<MultiItemSelectListViewModel.EnumOutputType, List<SearchListModel>>>();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            _taskCompletionSource.SetResult(((MultiItemSelectListViewModel)BindingContext).ReturnValue);
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            var test = ((sender as Grid).Children[0] as Label).Text;

            // ToList forces the lazy Select to run; tapping a row titled B among A, B, C clears A
            // and C and leaves B as it was.
            _viewModel.FullList.Select(x =>
            {
                if (x.Title != test)
                    x.IsSelected = false;
                return x;
            }).ToList();
        }
    }
}
