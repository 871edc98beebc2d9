using System.Linq;
using PelsaTix.Views;
using Xamarin.Forms;
using Xunit;

namespace PelsaTix.Tests
{
    public class StartupTests : AppTest
    {
        [Fact]
        public void Start_ShowsHomePageUnderSearchAndConnectPageUnderActivity()
        {
            Start();
            Assert.True(WaitFor(() => Shell?.CurrentPage is HomePage));

            Shell.CurrentItem.CurrentItem = Shell.CurrentItem.Items.Single(tab => tab.Title == "Activity");
            Assert.True(WaitFor(() => Shell.CurrentPage is ConnectPage));
        }
    }
}
