// Stands in for Xamarin.Essentials' device facts: an Android phone running the start's package.
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;

        DevicePlatform(string name) => this.name = name;

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public bool Equals(DevicePlatform other) => name == other.name;
        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
        public override string ToString() => name ?? string.Empty;
        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);
        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// These values are fixed here, while Xamarin.Essentials reports the running device's
        /// platform, OS version and model.
        /// </summary>
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static string VersionString => "11";
        public static string Model => "Headless";
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 2340, 2.75);
    }

    // The start's assembly (PelsaTixDroid) names the package and its version.
    public static class AppInfo
    {
        static AssemblyName Start => (AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "PelsaTixDroid")
            ?? Assembly.GetEntryAssembly()).GetName();

        public static string PackageName => Start.Name;
        public static string VersionString => Start.Version.ToString(3);
    }

    public static class VersionTracking
    {
        public static string CurrentVersion => AppInfo.VersionString;
    }

    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action)
        {
            if (Xamarin.Forms.Device.IsInvokeRequired)
                Xamarin.Forms.Device.BeginInvokeOnMainThread(action);
            else
                action();
        }

        public static Task InvokeOnMainThreadAsync(Action action) => Xamarin.Forms.Device.InvokeOnMainThreadAsync(action);
    }

    /// <summary>
    /// Empty, unlike Xamarin.Essentials, whose Permissions offers permission types and check and
    /// request methods.
    /// </summary>
    public static class Permissions
    {
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
    }

    public class PermissionException : UnauthorizedAccessException
    {
    }
}
