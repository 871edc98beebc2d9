/*
 * Drives an email prompt popup. It prefills the address last saved in preferences, offers Yes, No,
 * Ok and Cancel commands, and returns the chosen button together with the entered text through
 * ReturnValue. Only Ok checks the address, and it requires both IsEmailValid and the separately
 * set EmailValid flag. The other three commands return InputValue unchecked.
 */
using MonkeyCache.FileStore;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using System;
using System.ComponentModel;
using System.Net.Mail;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.Helpers;
using com.LanvoTo.MobileAppService;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelsaTix.ViewModels
{
    public class EmailJobViewModel : ViewModelBase
    {
        #region BoundProperties
        private bool _emailValid;
        public string MsgTitle { get; set; }
        public string Message { get; set; }
        public string InputValue { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        public ICommand YesCommand { get; protected set; }
        public ICommand NoCommand { get; protected set; }
        public ICommand OkCommand { get; protected set; }
        public ICommand CancelCommand { get; protected set; }
        public bool EmailValid { get => _emailValid;
            set 
            { 
                _emailValid = value;
                base.OnPropertyChanged();
            }
        }
        private bool _showEmail;
        /// <summary>
        /// The constructor turns this on only when a saved address exists, and nothing in this
        /// class turns it off.
        /// </summary>
        public bool ShowEmail { get => _showEmail; 
            set 
            { 
                _showEmail = value;
                base.OnPropertyChanged();
            } 
        }
        public Tuple<EnumOutputType, string> ReturnValue;
        public EnumInputType InputType { get; set; }

        #endregion

        #region PrivateMethods
        /// <summary>
        /// Relies on the MailAddress constructor throwing for text it cannot parse. Null, empty
        /// text or a string with no @ part all land in the catch and give false.
        /// </summary>
        public bool IsEmailValid(string email)
        {
            try
            {
                MailAddress m = new MailAddress(email);
                return true;
            }
            catch
            {
                return false;
            }
        }
        private async Task ClosePopUp(EnumOutputType outputType, string inputValue)
        {
            // ReturnValue is written before the popup is popped, so it is ready once the popup is
            // dismissed.
            ReturnValue = new Tuple<EnumOutputType, string>(outputType, inputValue);
            await PopupNavigation.Instance.PopAsync(animate: true);
        }

        #endregion
        public enum EnumInputType
        {
            Ok,
            YesNo,
            OkCancel,
            OkCancelWithInput
        }
        public enum EnumOutputType
        {
            Ok,
            Yes,
            No,
            Cancel
        }

        #region MethodsAndConstructors


        public EmailJobViewModel(string title, string message, EnumInputType inputType)
        {
            MsgTitle = title;
            
            Message = message;
            InputType = inputType;

            // Defaults to an empty string when no "lastUsedEmail" preference has been stored, so
            // InputValue is never null at this point.
            InputValue = Preferences.Get("lastUsedEmail", "");
            if(!string.IsNullOrEmpty(InputValue))
            {
                ShowEmail = true;
            }
            // Set up Button Commands
            YesCommand = new Command(async () =>
            {
                await ClosePopUp(EnumOutputType.Yes, InputValue);
            });
            NoCommand = new Command(async () =>
            {
                await ClosePopUp(EnumOutputType.No, InputValue);
            });
            OkCommand = new Command(async () =>
            {
                // Both checks must pass. If either one fails, the command does nothing and the
                // popup stays open with ReturnValue unset.
                if (IsEmailValid(InputValue) && EmailValid)
                {
                    await ClosePopUp(EnumOutputType.Ok, InputValue);
                }
            });
            CancelCommand = new Command(async () =>
            {
                await ClosePopUp(EnumOutputType.Cancel, InputValue);
            });
        }

        #endregion


    }
}
