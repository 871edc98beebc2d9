/*
 * Moves keyboard focus through the saved-search form: completing the keywords entry focuses the
 * job title entry, and completing that focuses the location entry.
 */
using PelsaTix.Models;
using PelsaTix.Resources.Custom;
using PelsaTix.ViewModels;
using MvvmHelpers;
using System;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views
{
    public partial class EditSavedSearchPage : ContentPage
    {
        public EditSavedSearchPage()
        {
            // Builds the XAML controls and assigns the named entries that the Completed handlers
            // focus.
            InitializeComponent();
        }

        private void NewKeywords_Completed(object sender, EventArgs e)
        {
            NewJobTitle.Focus();
        }

        private void NewJobTitle_Completed(object sender, EventArgs e)
        {
            NewLoc.Focus();
        }
    }
}
