/*
 * Binds the page title, busy flag and list items by property name to whatever view model is set as
 * BindingContext.
 */
using PelsaTix.Models;
using PelsaTix.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelsaTix.Views
{
	public partial class CVSelectPage : global::Xamarin.Forms.ContentPage
	{
		private void ApplyBindings()
		{
			// nameof ties each binding path to the AnswerCVViewModel property, so renaming that
			// property updates the path too.
			SetBinding(TitleProperty, nameof(AnswerCVViewModel.Title));
			SetBinding(IsBusyProperty, nameof(AnswerCVViewModel.IsBusy));
			ItemsListView.SetBinding(ItemsView.ItemsSourceProperty, nameof(AnswerCVViewModel.CvList));
		}
	}
}
