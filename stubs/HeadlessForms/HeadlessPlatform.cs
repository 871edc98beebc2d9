// Stands in for the Android host of Xamarin.Forms: the main loop, showing pages (one printed line each), alerts, and the Forms statics between runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace HeadlessForms
{
    public static class HeadlessPlatform
    {
        static readonly object Gate = new object();
        static readonly Queue<Action> Queue = new Queue<Action>();
        static readonly HashSet<Timer> Timers = new HashSet<Timer>();
        static readonly object Subscriber = new object();
        static MainLoopContext Context = new MainLoopContext();
        static Thread mainThread;

        // The alerts shown (title, message), and the answers given to the next alerts, action sheets and prompts.
        public static List<(string Title, string Message)> Alerts { get; } = new List<(string Title, string Message)>();
        public static bool AlertAnswer { get; set; } = true;
        public static string ActionSheetAnswer { get; set; }
        public static string PromptAnswer { get; set; }

        // Every page shown, in order (MainPage, Shell navigation, pushes, modals, popups).
        public static List<Page> Shown { get; } = new List<Page>();

        /// <summary>
        /// Starts as Light and changes only through SetRequestedTheme, unlike Android, where the
        /// reported theme follows the device's dark mode setting.
        /// </summary>
        public static OSAppTheme RequestedTheme { get; private set; } = OSAppTheme.Light;

        internal static bool IsMainThread => Thread.CurrentThread == mainThread;

        public static void Init()
        {
            Enter();
            Device.PlatformServices = new PlatformServices();
            Device.Info = new HeadlessDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResourcesProvider());

            MessagingCenter.Unsubscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName, (page, alert) =>
            {
                Alerts.Add((alert.Title, alert.Message));
                Print("[alert] " + alert.Title + ": " + alert.Message);
                // No dialog is shown: the alert is answered on a later loop turn with AlertAnswer,
                // or false when it has no accept button, unlike Android, which shows an
                // AlertDialog and waits for the user's tap.
                var answer = alert.Accept != null && AlertAnswer;
                Post(() => alert.SetResult(answer));
            });
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName);
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName, (page, sheet) =>
            {
                Print("[action sheet] " + sheet.Title + ": " + string.Join(" | ", sheet.Buttons));
                // The sheet is never shown; it is answered with ActionSheetAnswer when set, else
                // with its cancel text, where Android lists the buttons and waits for the user's
                // pick.
                var answer = ActionSheetAnswer ?? sheet.Cancel;
                Post(() => sheet.SetResult(answer));
            });
            MessagingCenter.Unsubscribe<Page, PromptArguments>(Subscriber, Page.PromptSignalName);
            MessagingCenter.Subscribe<Page, PromptArguments>(Subscriber, Page.PromptSignalName, (page, prompt) =>
            {
                Print("[prompt] " + prompt.Title + ": " + prompt.Message);
                // The prompt gets PromptAnswer, null while unset, with no input dialog, where
                // Android shows one and waits for the user's entry.
                var answer = PromptAnswer;
                Post(() => prompt.SetResult(answer));
            });
            PopupNavigation.Instance.Pushed -= PopupPushed;
            PopupNavigation.Instance.Pushed += PopupPushed;
        }

        // What the platform's renderers do for the app: show its MainPage now and whenever it changes, and each modal.
        public static void Show(Application app)
        {
            app.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    ShowMainPage(app.MainPage);
            };
            app.ModalPushed += (s, e) => Appear(e.Modal, null);
            app.ModalPopped += (s, e) => e.Modal.SendDisappearing();
            ShowMainPage(app.MainPage);
        }

        static void ShowMainPage(Page page)
        {
            if (page == null)
                return;
            // Pages here are only marked platform-enabled, logged and sent Appearing; nothing is
            // measured or drawn, unlike the Android renderers.
            page.IsPlatformEnabled = true;
            Print(page);
            if (page is Shell shell)
            {
                Page last = null;
                void ShowCurrent()
                {
                    if (Application.Current?.MainPage != shell)
                        return;
                    CreateContent(shell);
                    var current = shell.CurrentPage;
                    if (current == null || current == last)
                        return;
                    last = current;
                    current.IsPlatformEnabled = true;
                    Print(current);
                }
                shell.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(Shell.CurrentState))
                        ShowCurrent();
                };
                shell.Navigated += (s, e) => ShowCurrent();
                CreateContent(shell);
                page.SendAppearing();
                ShowCurrent();
                return;
            }
            if (page is NavigationPage navigation)
            {
                navigation.Pushed += (s, e) => Appear(e.Page, navigation);
                navigation.Popped += (s, e) =>
                {
                    e.Page.SendDisappearing();
                    navigation.CurrentPage.SendAppearing();
                };
            }
            page.SendAppearing();
        }

        // The Shell renderer creates the page of the visible ShellContent.
        static void CreateContent(Shell shell)
        {
            if (shell.CurrentItem?.CurrentItem?.CurrentItem is IShellContentController content)
                content.GetOrCreateContent();
        }

        static void Appear(Page page, NavigationPage navigation)
        {
            var stack = navigation?.Navigation.NavigationStack;
            if (stack != null && stack.Count > 1)
                stack[stack.Count - 2].SendDisappearing();
            page.IsPlatformEnabled = true;
            Print(page);
            page.SendAppearing();
        }

        // A popup shown by the popup plug-in (which enables it and sends its Appearing).
        static void PopupPushed(object sender, PopupNavigationEventArgs e) => Print(e.Page);

        static void Print(Page page)
        {
            Shown.Add(page);
            Print("[page] " + page.GetType().Name);
        }

        internal static void Print(string line) => Console.WriteLine(line);

        // The OS switches between light and dark.
        public static void SetRequestedTheme(OSAppTheme theme)
        {
            RequestedTheme = theme;
            Application.Current?.TriggerThemeChanged(new AppThemeChangedEventArgs(theme));
        }

        // Clears what Xamarin.Forms keeps in statics, so the next app starts as on a fresh device.
        public static void Reset()
        {
            lock (Gate)
            {
                Queue.Clear();
                foreach (var timer in Timers)
                    timer.Dispose();
                Timers.Clear();
            }
            Context = new MainLoopContext();
            Application.Current = null;
            const BindingFlags statics = BindingFlags.NonPublic | BindingFlags.Static;
            typeof(MessagingCenter).GetMethod("ClearSubscribers", statics).Invoke(null, null);
            typeof(Routing).GetMethod("Clear", statics).Invoke(null, null);
            ((IList)typeof(DependencyService).GetField("DependencyTypes", statics).GetValue(null)).Clear();
            ((IDictionary)typeof(DependencyService).GetField("DependencyImplementations", statics).GetValue(null)).Clear();
            typeof(DependencyService).GetField("s_initialized", statics).SetValue(null, false);
            Ticker.SetDefault(null);
            Alerts.Clear();
            Shown.Clear();
            AlertAnswer = true;
            ActionSheetAnswer = null;
            PromptAnswer = null;
            RequestedTheme = OSAppTheme.Light;
        }

        // The main loop: the thread that calls Init, Run, Pump or WaitFor runs what is posted to it.
        static void Enter()
        {
            mainThread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(Context);
        }

        internal static void Post(Action action)
        {
            lock (Gate)
            {
                Queue.Enqueue(action);
                Monitor.PulseAll(Gate);
            }
        }

        internal static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Post(() =>
            {
                lock (Gate)
                    if (!Timers.Contains(timer))
                        return;
                if (callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    lock (Gate)
                    {
                        Timers.Remove(timer);
                        timer.Dispose();
                    }
            }));
            lock (Gate)
                Timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        static bool RunOne(TimeSpan wait)
        {
            Action action;
            lock (Gate)
            {
                if (Queue.Count == 0 && wait > TimeSpan.Zero)
                    Monitor.Wait(Gate, wait);
                if (Queue.Count == 0)
                    return false;
                action = Queue.Dequeue();
            }
            action();
            return true;
        }

        // Runs start on the main loop and pumps the loop until its task ends.
        public static void Run(Func<Task> start)
        {
            Enter();
            var task = start();
            task.ContinueWith(_ => Post(() => { }), TaskScheduler.Default);
            while (!task.IsCompleted)
                RunOne(TimeSpan.FromMilliseconds(100));
            task.GetAwaiter().GetResult();
        }

        public static void Pump(TimeSpan duration)
        {
            Enter();
            var end = DateTime.UtcNow + duration;
            for (var left = duration; left > TimeSpan.Zero; left = end - DateTime.UtcNow)
                RunOne(left);
        }

        // Pumps the loop until condition holds (true) or timeout passes (false).
        public static bool WaitFor(Func<bool> condition, TimeSpan timeout)
        {
            Enter();
            var end = DateTime.UtcNow + timeout;
            while (!condition())
            {
                var left = end - DateTime.UtcNow;
                if (left <= TimeSpan.Zero)
                    return false;
                RunOne(left < TimeSpan.FromMilliseconds(50) ? left : TimeSpan.FromMilliseconds(50));
            }
            return true;
        }

        // A context left from before a Reset belongs to an app that is gone: what is posted to it is dropped.
        class MainLoopContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                if (this == Context)
                    HeadlessPlatform.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (this != Context)
                    return;
                if (IsMainThread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    HeadlessPlatform.Post(() =>
                    {
                        try { d(state); }
                        finally { done.Set(); }
                    });
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
