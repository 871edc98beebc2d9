// Stands in for the Android platform services of Xamarin.Forms (Device.PlatformServices, Device.Info, system styles), with no screen.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace HeadlessForms
{
    class PlatformServices : IPlatformServices
    {
        static readonly HttpClient Http = new HttpClient();

        public bool IsInvokeRequired => !HeadlessPlatform.IsMainThread;

        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => HeadlessPlatform.RequestedTheme;

        public void BeginInvokeOnMainThread(Action action) => HeadlessPlatform.Post(action);

        public Ticker CreateTicker() => new HeadlessTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("No isolated storage on the headless platform.");

        public void OpenUriAction(Uri uri) => HeadlessPlatform.Print("[open] " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback) => HeadlessPlatform.StartTimer(interval, callback);

        public void QuitApplication() => Environment.Exit(0);

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);
    }

    // Animations end at once: the ticker tells Forms no system animations run.
    class HeadlessTicker : Ticker
    {
        public override bool SystemEnabled => false;

        protected override void EnableTimer()
        {
        }

        protected override void DisableTimer()
        {
        }
    }

    // A phone screen of 1080 x 2160 pixels at 2.625 scale.
    class HeadlessDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 2160);

        public override Size ScaledScreenSize => new Size(1080 / ScalingFactor, 2160 / ScalingFactor);

        public override double ScalingFactor => 2.625;
    }

    class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var dictionary = new ResourceDictionary();
            dictionary[Device.Styles.TitleStyleKey] = LabelStyle(24);
            dictionary[Device.Styles.SubtitleStyleKey] = LabelStyle(16);
            dictionary[Device.Styles.BodyStyleKey] = LabelStyle(16);
            dictionary[Device.Styles.CaptionStyleKey] = LabelStyle(12);
            dictionary[Device.Styles.ListItemTextStyleKey] = LabelStyle(16);
            dictionary[Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(14);
            return dictionary;
        }

        static Style LabelStyle(double size) => new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = size } } };
    }
}
