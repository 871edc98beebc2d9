#nullable enable

using AiForms.Layouts;
using PelsaTix.Helpers;
using PelsaTix.Models;
using Plugin.FirebasePushNotification;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobApplyPage : ContentPage
    {
    }
}
