using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using HeadlessForms;
using PelsaTix.Resources.Custom;
using Plugin.FirebasePushNotification;
using Xamarin.Forms;

namespace PelsaTix.Droid
{
    /// <summary>
    /// The Android head's start, on the headless platform: init the platform and the device
    /// stand-ins, point the service hosts at PELSATIX_SERVICES, create the app and show it, and hand
    /// it the push messages and links the phone hands the head.
    /// </summary>
    public static class MainActivity
    {
        // Every host the app's service URLs name.
        static readonly string[] ServiceHosts =
        {
            "www.lanvoto.com", "www.jobboard.example", "careers-portal.example", "www.careers-portal.example",
            "www.cvportal.example", "www.vacancyhub.example", "www.recruitment.example",
            "www.recruit-portal.example", "www.vacancies.example",
        };

        static Uri services;

        static App app;

        public static void Main(string[] args)
        {
            HeadlessPlatform.Run(() =>
            {
                Start(args.FirstOrDefault());
                return new TaskCompletionSource<bool>().Task;
            });
        }

        // The argument is the saved-search id of the notification that launched the app, or the link that did.
        public static App Start(string argument)
        {
            HeadlessPlatform.Init();
            DependencyService.Register<ICrossAutoFillManager, AutoFillManager>();
            services = new Uri(Environment.GetEnvironmentVariable("PELSATIX_SERVICES") ?? "http://127.0.0.1:5080");
            foreach (var host in ServiceHosts)
                WebRequest.RegisterPrefix("https://" + host + "/", new ServiceRequestCreator());
            CrossFirebasePushNotification.Current.OnNotificationReceived -= NotificationReceived;
            CrossFirebasePushNotification.Current.OnNotificationReceived += NotificationReceived;
            CrossFirebasePushNotification.Current.OnNotificationOpened -= NotificationOpened;
            CrossFirebasePushNotification.Current.OnNotificationOpened += NotificationOpened;

            Uri.TryCreate(argument, UriKind.Absolute, out var link);
            app = new App(link == null ? argument : null);
            HeadlessPlatform.Show(app);
            if (link != null)
                OnNewIntent(link);
            app.SendStart();
            return app;
        }

        // The head's new-intent handler: a link opened while the app runs, or the one that launched it, goes to the app.
        public static void OnNewIntent(Uri link) => app.SendOnAppLinkRequestRecieved(link);

        // A message delivered while the app is open: the app shows it as its own notification.
        static void NotificationReceived(object source, FirebasePushNotificationDataEventArgs e) =>
            MessagingCenter.Send<object, string[]>(app, "NotifOpen", new[] { Value(e.Data, "title"), Value(e.Data, "body"), Value(e.Data, "ssID") });

        // The user tapped a notification: the app opens its saved search.
        static void NotificationOpened(object source, FirebasePushNotificationResponseEventArgs e) =>
            MessagingCenter.Send<object, string>(app, "Notif", Value(e.Data, "ssID"));

        static string Value(IDictionary<string, object> data, string key) => data.TryGetValue(key, out var value) ? value?.ToString() : null;

        // A request for https://<host>/<path> goes to the same path and query on PELSATIX_SERVICES.
        class ServiceRequestCreator : IWebRequestCreate
        {
            public WebRequest Create(Uri uri) => WebRequest.CreateHttp(new Uri(services, uri.PathAndQuery));
        }
    }
}
