/*
 * Shows a popup with a title and a message and closes it when YesCommand runs. That single command
 * only dismisses the popup and records nothing in ReturnValue.
 */
using MonkeyCache.FileStore;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.Helpers;
using com.LanvoTo.MobileAppService;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelsaTix.ViewModels
{
    public class DisplayMessageViewModel : ViewModelBase
    {
        #region BoundProperties
        private bool _emailInvalid;
        public string MsgTitle { get; set; }
        public string Message { get; set; }
        public string InputValue { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        public ICommand YesCommand { get; protected set; }
        public bool EmailInvalid { get => _emailInvalid; 
            set 
            { 
                _emailInvalid = value;
                base.OnPropertyChanged();
            }
        }
        public string ReturnValue;

        #endregion

        #region PrivateMethods
        private async Task ClosePopUp()
        {
            await PopupNavigation.Instance.PopAsync(animate: true);
        }

        #endregion
        #region MethodsAndConstructors


        /// <summary>
        /// Title and message are stored once here. Their auto-property setters raise no change
        /// notification, so the values must be in place before the view reads them.
        /// </summary>
        public DisplayMessageViewModel(string title, string message)
        {
            MsgTitle = title;
            Message = message;
            // Set up Button Commands
            YesCommand = new Command(async () =>
            {
                // The pop is awaited inside the command, so the command's task finishes only after
                // the close animation.
                await ClosePopUp();
            });
        }

        #endregion


    }
}
