// Stands in for Xamarin.Essentials.Browser: records and prints each address it would open.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode { SystemPreferred, External }

    public static class Browser
    {
        // The addresses opened, oldest first.
        public static List<string> Opened { get; } = new List<string>();

        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode) => OpenAsync(new Uri(uri), launchMode);

        public static Task OpenAsync(Uri uri, BrowserLaunchMode launchMode)
        {
            lock (Opened)
                Opened.Add(uri.AbsoluteUri);
            Console.WriteLine($"[browser] {uri.AbsoluteUri}");
            return Task.CompletedTask;
        }
    }
}
