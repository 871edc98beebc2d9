/*
 * Handlers for the home page's entry and button events: finishing an entry moves focus from
 * keywords to job title to location, and the search button starts the view model's search command
 * only while its OpenSearch flag is false.
 */
using System;
using System.Diagnostics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelsaTix.Resources.Strings;
using PelsaTix.ViewModels;
using Xamarin.Essentials;
using MvvmHelpers.Commands;
using Rg.Plugins.Popup.Services;
using PelsaTix.Models;

namespace PelsaTix.Views
{
    public partial class HomePage : ContentPage
    {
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
            // When OpenSearch is true, the click does nothing.
            if (!_viewModel.OpenSearch)
            {
                _viewModel.SearchCommand.ExecuteAsync();
            }
            
        }
    }
}
