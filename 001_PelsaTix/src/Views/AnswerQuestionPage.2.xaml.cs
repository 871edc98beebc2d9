/*
 * Part of the answer page's partial class: the constructor makes a new view model the binding
 * context, then runs the view model's CheckRequired on every text change in the Detail editor.
 */
using Common;
using PelsaTix.Models;
using PelsaTix.Resources.Custom;
using PelsaTix.ViewModels;
using MvvmHelpers.Commands;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AnswerQuestionPage : ContentPage
    {
        AnswerQuestionViewModel viewModel;
        bool isInitial = true;
        public AnswerQuestionPage()
        {
            InitializeComponent();
            BindingContext = viewModel = new AnswerQuestionViewModel();

            // Subscribing after viewModel is assigned means the handler never sees a null view
            // model.
            Detail.Editor.TextChanged += Editor_TextChanged;

        }

        private void Editor_TextChanged(object sender, TextChangedEventArgs e)
        {
            viewModel.CheckRequired();
        }
    }
}
