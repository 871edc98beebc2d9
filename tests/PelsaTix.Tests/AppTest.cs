using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using HeadlessForms;
using JobBoardServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using PelsaTix.Droid;
using Plugin.FirebasePushNotification;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PelsaTix.Tests
{
    /// <summary>
    /// What each test starts from: a fresh data folder (PELSATIX_DATA), the Forms statics reset, and the
    /// job board server on a free loopback port with PELSATIX_SERVICES pointing at it, and the device
    /// stand-ins as a fresh device has them (no popups, Internet, nothing picked or opened, no listeners
    /// left from an earlier test's app). Start() starts the
    /// app through the start's own MainActivity.Start. Tests are synchronous: Run, WaitFor and Pump run
    /// the app's main loop on the test's thread.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        protected static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);

        protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "pelsatix-test-" + Guid.NewGuid().ToString("N"));

        protected readonly WebApplication Server;

        protected AppTest()
        {
            while (PopupNavigation.Instance.PopupStack.Count > 0)
                PopupNavigation.Instance.PopAsync(false);
            Connectivity.SetNetworkAccess(NetworkAccess.Internet);
            FilePicker.SetPickedFile(null);
            Browser.Opened.Clear();
            const BindingFlags events = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
            typeof(Connectivity).GetField(nameof(Connectivity.ConnectivityChanged), events).SetValue(null, null);
            CrossFirebasePushNotification.Current.GetType().GetField(nameof(IFirebasePushNotification.OnTokenRefresh), events).SetValue(CrossFirebasePushNotification.Current, null);
            Directory.CreateDirectory(DataFolder);
            Environment.SetEnvironmentVariable("PELSATIX_DATA", DataFolder);
            HeadlessPlatform.Reset();
            Server = Task.Run(() => JobBoardServer.Server.StartAsync("http://127.0.0.1:0")).Result;
            Environment.SetEnvironmentVariable("PELSATIX_SERVICES", Server.Urls.First());
        }

        protected App App { get; private set; }

        protected Shell Shell => App.MainPage as Shell;

        protected Store Store => Server.Services.GetRequiredService<Store>();

        protected App Start(string argument = null) => App = MainActivity.Start(argument);

        protected static void Run(Func<Task> action) => HeadlessPlatform.Run(() => action().WaitAsync(Timeout));

        protected static bool WaitFor(Func<bool> condition) => HeadlessPlatform.WaitFor(condition, Timeout);

        protected static void Pump(int milliseconds) => HeadlessPlatform.Pump(TimeSpan.FromMilliseconds(milliseconds));

        // The messages the app's short popups showed.
        protected static System.Collections.Generic.IEnumerable<string> Toasts => HeadlessPlatform.Shown.OfType<Rg.Plugins.Popup.Pages.PopupPage>().Select(p => ((p.Content as Frame)?.Content as Label)?.Text).Where(t => t != null);

        public void Dispose()
        {
            Task.Run(() => Server.DisposeAsync().AsTask()).Wait();
            HeadlessPlatform.Reset();
            try { Directory.Delete(DataFolder, true); }
            catch (IOException) { }
        }
    }
}
