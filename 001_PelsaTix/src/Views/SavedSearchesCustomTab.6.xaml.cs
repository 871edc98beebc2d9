using PelsaTix.CustomControls;
using PelsaTix.Interfaces;
using PelsaTix.LocalModels;
using PelsaTix.Models;
using PelsaTix.Services;
using PelsaTix.ViewModels;
using PelsaTix.ViewModels.Base;
using MvvmHelpers;
using Plugin.FirebasePushNotification;
using Plugin.StoreReview;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelsaTix.Views
{
    public partial class SavedSearchesCustomTab : ContentPage
    {
        /// <summary>
        /// Page built by its route: it shows all saved searches, as the Activity tab's saved
        /// searches entry does.
        /// </summary>
        public SavedSearchesCustomTab()
        {
            // Must run first: it creates the XAML-declared controls and named fields, which stay
            // null until it returns.
            InitializeComponent();                        
            AddMultiSelectBar();
            BindingContext = _viewModel = new SavedSearchesViewModel(true);
        }
    }    
}
