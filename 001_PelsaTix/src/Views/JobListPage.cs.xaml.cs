using PelsaTix.Models;
using PelsaTix.Services;
using PelsaTix.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Helpers;
using PelsaTix.Common;
using PelsaTix.DataLibrary.Models.Requests;
using Rg.Plugins.Popup.Pages;

namespace PelsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobListPage : ContentPage
    {

    }
}
