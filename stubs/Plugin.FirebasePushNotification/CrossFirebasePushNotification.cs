// Stands in for Plugin.FirebasePushNotification: the device's push token, made once and kept under the data folder.
using System;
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

    public interface IFirebasePushNotification
    {
        string Token { get; }
        event FirebasePushNotificationTokenEventHandler OnTokenRefresh;
    }

    public static class CrossFirebasePushNotification
    {
        public static IFirebasePushNotification Current { get; } = new FirebasePushNotificationManager();

        // For the host: the push service issues a new token (kept) and tells the app.
        public static void RefreshToken() => ((FirebasePushNotificationManager)Current).Refresh();
    }

    class FirebasePushNotificationManager : IFirebasePushNotification
    {
        public event FirebasePushNotificationTokenEventHandler OnTokenRefresh;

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
