using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using HeadlessForms;
using PelsaTix.Resources.Custom;
using Xamarin.Forms;

namespace PelsaTix.Droid
{
    /// <summary>
    /// The Android head's start, on the headless platform: init the platform and the device
    /// stand-ins, point the service hosts at PELSATIX_SERVICES, create the app and show it.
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

        public static void Main(string[] args)
        {
            HeadlessPlatform.Run(() =>
            {
                Start(args.FirstOrDefault());
                return new TaskCompletionSource<bool>().Task;
            });
        }

        public static App Start(string ssID)
        {
            HeadlessPlatform.Init();
            DependencyService.Register<ICrossAutoFillManager, AutoFillManager>();
            services = new Uri(Environment.GetEnvironmentVariable("PELSATIX_SERVICES") ?? "http://127.0.0.1:5080");
            foreach (var host in ServiceHosts)
                WebRequest.RegisterPrefix("https://" + host + "/", new ServiceRequestCreator());

            var app = new App(ssID);
            HeadlessPlatform.Show(app);
            app.SendStart();
            return app;
        }

        // A request for https://<host>/<path> goes to the same path and query on PELSATIX_SERVICES.
        class ServiceRequestCreator : IWebRequestCreate
        {
            public WebRequest Create(Uri uri) => WebRequest.CreateHttp(new Uri(services, uri.PathAndQuery));
        }
    }
}
