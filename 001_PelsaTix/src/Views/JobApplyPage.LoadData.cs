/*
 * Wraps a job apply model in a new view model and binds the page to it.
 */
using PelsaTix.Helpers;
using PelsaTix.Models;
using PelsaTix.ViewModels;
using MonkeyCache;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
namespace PelsaTix.Views
{
    public partial class JobApplyPage : ContentPage
    {
        void loadData(JobApplyModel m)
        {
            // The field and the binding context hold the same instance, replacing any earlier one.
            BindingContext = (_viewModel = new JobApplyViewModel(m));
        }
    }
}
