/*
 * Moves focus through the saved-search fields in a fixed order as each is completed: name,
 * keywords, job title, then NewLoc.
 */
using Xamarin.Forms;

namespace PelsaTix.Views
{
    public partial class AddSavedSearchPage : ContentPage
    {
        #region Constructor

        public AddSavedSearchPage()
        {
            InitializeComponent();
        }

        #endregion Constructor

        #region Event Handlers

        void NewSearchName_Completed(System.Object sender, System.EventArgs e)
        {
            // A null or empty name keeps focus on that field instead of advancing.
            if (!string.IsNullOrEmpty(NewSearchName.Text))
            {
                NewKeywords.Focus();
            }
        }

        void NewKeywords_Completed(System.Object sender, System.EventArgs e)
        {
            // Unlike the name step, this and the next step advance even when the field is empty.
            NewJobTitle.Focus();
        }

        void NewJobTitle_Completed(System.Object sender, System.EventArgs e)
        {
            NewLoc.Focus();
        }

        #endregion Event Handlers
    }
}
