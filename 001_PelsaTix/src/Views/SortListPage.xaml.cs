/*
 * Shows a popup where the user picks how a list is sorted (date or name, ascending or descending)
 * and hands the choice back through a task. The constructor binds a new view model seeded with the
 * current choice. Each appearance creates a completion source, and the radio buttons write the
 * picked sort and order into the view model. Closing the popup completes the task with the view
 * model's return value.
 */
using System;
using System.Threading.Tasks;
using PelsaTix.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SortListPage : PopupPage
    {
        private SortListViewModel _viewModel;
        private TaskCompletionSource<Tuple<SortListViewModel.EnumOrder, SortListViewModel.EnumSortType>> _taskCompletionSource;
        /// <summary>
        /// Only valid after OnAppearing has run, because the completion source is null until then.
        /// </summary>
        public Task<Tuple<SortListViewModel.EnumOrder, SortListViewModel.EnumSortType>> PopupClosedTask => _taskCompletionSource.Task;

        public SortListPage(SortListViewModel.EnumShowType show, Tuple<SortListViewModel.EnumOrder, SortListViewModel.EnumSortType> current)
        {
            InitializeComponent();

            BindingContext = _viewModel = new SortListViewModel(show, current);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // A new source is created on every appearance, so a shown popup never reuses a task
            // that is already completed.
            _taskCompletionSource = new TaskCompletionSource<Tuple<SortListViewModel.EnumOrder, SortListViewModel.EnumSortType>>();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Awaiters of PopupClosedTask resume here with whatever ReturnValue holds when the
            // popup closes.
            _taskCompletionSource.SetResult(((SortListViewModel)BindingContext).ReturnValue);
        }

        private void CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // Radio buttons also raise this event for the option being unchecked, so only the
            // newly checked one is handled.
            if (!e.Value)
                return;

            var value = (sender as RadioButton)?.Value as string;

            if (string.IsNullOrWhiteSpace(value))
                return;

            // For example, "NameDesc" sets Sort to Name and Order to Desc. Any unmatched value
            // leaves the view model unchanged.
            switch (value)
            {
                case "DateAsc":
                    _viewModel.Sort = SortListViewModel.EnumSortType.Date;
                    _viewModel.Order = SortListViewModel.EnumOrder.Asc;
                    break;
                case "DateDesc":
                    _viewModel.Sort = SortListViewModel.EnumSortType.Date;
                    _viewModel.Order = SortListViewModel.EnumOrder.Desc;
                    break;
                case "NameAsc":
                    _viewModel.Sort = SortListViewModel.EnumSortType.Name;
                    _viewModel.Order = SortListViewModel.EnumOrder.Asc;
                    break;
                case "NameDesc":
                    _viewModel.Sort = SortListViewModel.EnumSortType.Name;
                    _viewModel.Order = SortListViewModel.EnumOrder.Desc;
                    break;
            }
        }
    }
}
