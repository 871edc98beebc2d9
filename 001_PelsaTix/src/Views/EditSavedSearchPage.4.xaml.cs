/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time.
 */
using PelsaTix.Helpers.TinyIoc;
using PelsaTix.Models;
using PelsaTix.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditSavedSearchPage : ContentPage
    {
        public EditSavedSearchPage()
        {
            // Builds the XAML-defined elements; named element fields stay null until this runs.
            InitializeComponent();
        }
    }
}
