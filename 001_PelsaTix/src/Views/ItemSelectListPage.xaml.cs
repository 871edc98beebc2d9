using PelsaTix.Models;
using PelsaTix.ViewModels;
using PelsaTix.Resources.TextResourcing;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ItemSelectListPage : PopupPage
    {
		// ViewModel - 
		private ItemSelectListViewModel _viewModel;
		// Manage return of value to the source
		private TaskCompletionSource<Tuple<ItemSelectListViewModel.EnumOutputType, List<SelectableItem>>> _taskCompletionSource;
		// Giving controlled access to this portion of the result
		public Task<Tuple<ItemSelectListViewModel.EnumOutputType, List<SelectableItem>>> PopupClosedTask => _taskCompletionSource.Task;

		/// <summary>
		/// Caller reads PopupClosedTask after pushing the page; it is null until OnAppearing runs,
		/// so awaiting it right after construction before the popup appears fails.
		/// </summary>
		public ItemSelectListPage(string Title, List<SelectableItem> Items, ItemSelectListViewModel.EnumInputType Type)
		{
			InitializeComponent();
			// The same view model instance is kept in _viewModel and BindingContext;
			// OnDisappearing reads the result back from BindingContext.
			BindingContext = _viewModel = new ItemSelectListViewModel(Title, Items, Type);
		}

		// Page Mgmt -
		protected async override void OnAppearing()
		{
			base.OnAppearing();

			// Called before the popup is launched which will produce a subsequent result
			_taskCompletionSource = new TaskCompletionSource<Tuple<ItemSelectListViewModel.EnumOutputType, List<SelectableItem>>>();

		}

		/// <summary>
		/// SetResult throws if the page disappears twice without appearing again in between, since
		/// each appearance makes a fresh source.
		/// </summary>
		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			// Deposit the result of the popup into the controlled access for response
			_taskCompletionSource.SetResult(((ItemSelectListViewModel)BindingContext).ReturnValue);
            
		}

	}
}
