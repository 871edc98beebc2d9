using System;
using System.Globalization;
using System.Linq;
using PelsaTix.Models;
using PelsaTix.ViewModels;
using PelsaTix.Views;
using Xamarin.Forms;
using Xunit;

namespace PelsaTix.Tests
{
    public class SearchTests : AppTest
    {
        // A phone in the UK: the app takes its first search country from the device's region.
        public SearchTests()
        {
            CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-GB");
            CultureInfo.CurrentCulture.ClearCachedData();
        }

        HomePage Home()
        {
            Start();
            Assert.True(WaitFor(() => Shell?.CurrentPage is HomePage));
            return (HomePage)Shell.CurrentPage;
        }

        static void Tap(View view) => ((TapGestureRecognizer)view.GestureRecognizers[0]).SendTapped(view);

        JobListViewModel Results()
        {
            Assert.True(WaitFor(() => Shell.CurrentPage is JobListPage page && !((JobListViewModel)page.BindingContext).IsBusy));
            return (JobListViewModel)Shell.CurrentPage.BindingContext;
        }

        JobListViewModel Search(HomePage home, string keywords, string location)
        {
            home.FindByName<Entry>("NewKeywords").Text = keywords;
            home.FindByName<Entry>("NewLoc").Text = location;
            ((IButtonController)home.FindByName<Button>("SearchBtn")).SendClicked();
            return Results();
        }

        [Fact]
        public void HomeSearch_ListsTheMatchingJobsWithTheServersCount()
        {
            var results = Search(Home(), "developer", "London");

            var expected = Store.Jobs.Where(j => j.Location.Contains("London") && (j.JobTitle + j.JobDescription + j.CompanyName).Contains("developer", StringComparison.OrdinalIgnoreCase)).Select(j => j.JobID);
            Assert.Equal(expected.OrderBy(id => id), results.Items.Select(i => i.Id).OrderBy(id => id));
            Assert.StartsWith(expected.Count() + " job", results.Title);
        }
    }
}
