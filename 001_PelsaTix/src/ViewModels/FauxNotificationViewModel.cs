/*
 * Backs a notification-style popup that shows a title and a message. YesCommand closes it with the
 * constructor's ssID in ReturnValue, while CancelCommand closes it with ReturnValue null, so a
 * non-null value means the user accepted.
 */
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;

namespace PelsaTix.ViewModels
{
    public class FauxNotificationViewModel : ViewModelBase
    {
        #region BoundProperties
        public string MsgTitle { get; set; }
        public string Message { get; set; }
        public string InputValue { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        public ICommand YesCommand { get; protected set; }
        public ICommand CancelCommand { get; protected set; }

        public string ReturnValue;

        #endregion

        #region PrivateMethods
        private async Task ClosePopUp(string id)
        {
            // Stored before the pop, so the id is already available when the popup closes.
            ReturnValue = id;
            await PopupNavigation.Instance.PopAsync(animate: true);
        }

        #endregion
        #region MethodsAndConstructors
        public FauxNotificationViewModel(string title, string message, string ssID)
        {
            MsgTitle = title;
            Message = message;
            
            // Set up Button Commands
            YesCommand = new Command(async () =>
            {
                await ClosePopUp(ssID);
            });
            CancelCommand = new Command(async () =>
            {
                // Null here is what separates a dismissal from an acceptance.
                await ClosePopUp(null);
            });
        }

        #endregion


    }
}
