// Stands in for Plugin.FirebasePushNotification: the device's push token, made once and kept under the data folder, and the messages the push service delivers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

namespace Plugin.FirebasePushNotification
{
    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public FirebasePushNotificationTokenEventArgs(string token) => Token = token;

        public string Token { get; }
    }

    public delegate void FirebasePushNotificationTokenEventHandler(object source, FirebasePushNotificationTokenEventArgs e);

    // A message's data, as the push service delivers it.
    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
        public FirebasePushNotificationDataEventArgs(IDictionary<string, object> data) => Data = data;

        public IDictionary<string, object> Data { get; }
    }

    public delegate void FirebasePushNotificationDataEventHandler(object source, FirebasePushNotificationDataEventArgs e);

    // The data of the message the user tapped.
    public class FirebasePushNotificationResponseEventArgs : FirebasePushNotificationDataEventArgs
    {
        public FirebasePushNotificationResponseEventArgs(IDictionary<string, object> data) : base(data) { }
    }

    public delegate void FirebasePushNotificationResponseEventHandler(object source, FirebasePushNotificationResponseEventArgs e);

    public interface IFirebasePushNotification
    {
        string Token { get; }
        event FirebasePushNotificationTokenEventHandler OnTokenRefresh;
        event FirebasePushNotificationDataEventHandler OnNotificationReceived;
        event FirebasePushNotificationResponseEventHandler OnNotificationOpened;
    }

    public static class CrossFirebasePushNotification
    {
        public static IFirebasePushNotification Current { get; } = new FirebasePushNotificationManager();

        // For the host: the push service issues a new token (kept) and tells the app.
        public static void RefreshToken() => ((FirebasePushNotificationManager)Current).Refresh();

        // For the host: the push service delivers a message with this data while the app runs.
        public static void ReceiveNotification(IDictionary<string, object> data) => ((FirebasePushNotificationManager)Current).Received(data);

        // For the host: the user taps the notification of a message with this data.
        public static void OpenNotification(IDictionary<string, object> data) => ((FirebasePushNotificationManager)Current).Opened(data);
    }

    class FirebasePushNotificationManager : IFirebasePushNotification
    {
        public event FirebasePushNotificationTokenEventHandler OnTokenRefresh;
        public event FirebasePushNotificationDataEventHandler OnNotificationReceived;
        public event FirebasePushNotificationResponseEventHandler OnNotificationOpened;

        internal void Received(IDictionary<string, object> data) => OnNotificationReceived?.Invoke(this, new FirebasePushNotificationDataEventArgs(data));

        internal void Opened(IDictionary<string, object> data) => OnNotificationOpened?.Invoke(this, new FirebasePushNotificationResponseEventArgs(data));

        static string TokenFile
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("PELSATIX_DATA")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PelsaTix");
                Directory.CreateDirectory(folder);
                return Path.Combine(folder, "push-token");
            }
        }

        public string Token
        {
            get
            {
                lock (this)
                    return File.Exists(TokenFile) ? File.ReadAllText(TokenFile) : NewToken();
            }
        }

        string NewToken()
        {
            var bytes = new byte[32];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(bytes);
            var token = Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            File.WriteAllText(TokenFile, token);
            return token;
        }

        internal void Refresh()
        {
            string token;
            lock (this)
                token = NewToken();
            OnTokenRefresh?.Invoke(this, new FirebasePushNotificationTokenEventArgs(token));
        }
    }
}
