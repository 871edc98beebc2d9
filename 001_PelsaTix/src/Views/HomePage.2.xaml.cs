using System;
using System.Diagnostics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.CommunityToolkit.Effects;
using PelsaTix.Resources.Strings;
using PelsaTix.Services;
using PelsaTix.ViewModels;
using Xamarin.Essentials;
using MvvmHelpers.Commands;
using Rg.Plugins.Popup.Services;
using PelsaTix.Models;

namespace PelsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {
        /// <summary>
        /// Never assigned in this class; SearchBtn_Clicked dereferences it, so it must be set
        /// before the button can be clicked.
        /// </summary>
        HomeViewModel _viewModel;
        public HomePage () {
			// A failure while building the XAML tree is written to the debug log only, leaving the
			// page partly built instead of throwing.
			try {
				InitializeComponent();
                
            }
			catch (Exception excp) {
                System.Diagnostics.Debug.WriteLine("Exception in HomePage");
                System.Diagnostics.Debug.WriteLine(excp);
            }
        }

        // Move on to the job title
        void NewKeywords_Completed(System.Object sender, System.EventArgs e)
        {
            NewJobTitle.Focus();
        }

        // Move on to the location
        void NewJobTitle_Completed(System.Object sender, System.EventArgs e)
        {
            NewLoc.Focus();
        }

        void SearchBtn_Clicked(System.Object sender, System.EventArgs e)
        {
            // The button is hidden while OpenSearch is true, so this repeats that rule for any
            // click still arriving.
            if (!_viewModel.OpenSearch)
            {
                // Not awaited, so errors from the search task never reach this handler.
                _viewModel.SearchCommand.ExecuteAsync();
            }
            
        }
    }
}
