/*
 * View model for the settings popup, exposing an async close command and an empty appearing hook
 * the page calls.
 */
using MvvmHelpers.Commands;
using Rg.Plugins.Popup.Services;

namespace PelsaTix.ViewModels
{
    public class SettingViewModel : BaseViewModel
    {
        public AsyncCommand CloseCommand { get; }

        public SettingViewModel()
        {
            CloseCommand = new AsyncCommand(ClosePopupTapped);
        }

        public void OnAppearing()
        {
        }
    }
}
