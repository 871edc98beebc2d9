/*
 * Supplies one part of the XAML-compiled AnswerQuestionPage content page, adding only a
 * parameterless constructor.
 */
using PelsaTix.Commands;
using PelsaTix.Models;
using PelsaTix.Utils;
using PelsaTix.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AnswerQuestionPage : ContentPage
    {
        /// <summary>
        /// The body is empty, so this constructor performs no setup of its own.
        /// </summary>
        public AnswerQuestionPage()
        {
        }
    }
}
