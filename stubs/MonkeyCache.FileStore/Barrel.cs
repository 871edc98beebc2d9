// Stands in for MonkeyCache.FileStore's Barrel: one file per key under the data folder, holding its expiry and the value as JSON.
using System;
using System.IO;
using Newtonsoft.Json;

namespace MonkeyCache
{
    public interface IBarrel
    {
        void Add<T>(string key, T data, TimeSpan expireIn);
        T Get<T>(string key);
        bool Exists(string key);
        bool IsExpired(string key);
        void Empty(params string[] key);
    }
}

namespace MonkeyCache.FileStore
{
    public class Barrel : IBarrel
    {
        static readonly object gate = new object();
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

        /// <summary>
        /// ApplicationId is ignored in this stub, and the files go under the data folder whatever
        /// it holds. MonkeyCache instead builds its cache folder from ApplicationId and throws if
        /// it is unset.
        /// </summary>
        public static string ApplicationId { get; set; }

        public static IBarrel Current { get; } = new Barrel();

        static string PathOf(string key)
        {
            var folder = Path.Combine(Environment.GetEnvironmentVariable("PELSATIX_DATA")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PelsaTix"), "Barrel");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, Uri.EscapeDataString(key));
        }

        public void Add<T>(string key, T data, TimeSpan expireIn)
        {
            lock (gate)
                File.WriteAllLines(PathOf(key), new[] { (DateTime.UtcNow + expireIn).Ticks.ToString(), JsonConvert.SerializeObject(data) });
        }

        public T Get<T>(string key)
        {
            lock (gate)
            {
                var path = PathOf(key);
                return File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllLines(path)[1], settings) : default;
            }
        }

        public bool Exists(string key)
        {
            lock (gate)
                return File.Exists(PathOf(key));
        }

        public bool IsExpired(string key)
        {
            lock (gate)
            {
                var path = PathOf(key);
                return !File.Exists(path) || long.Parse(File.ReadAllLines(path)[0]) <= DateTime.UtcNow.Ticks;
            }
        }

        public void Empty(params string[] key)
        {
            lock (gate)
                foreach (var k in key)
                    File.Delete(PathOf(k));
        }
    }
}
