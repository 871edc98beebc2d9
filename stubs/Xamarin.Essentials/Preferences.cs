// Stands in for Xamarin.Essentials.Preferences: one JSON file of key/value pairs per shared name under the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly object gate = new object();

        static string PathOf(string sharedName)
        {
            var folder = Path.Combine(Environment.GetEnvironmentVariable("PELSATIX_DATA")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PelsaTix"), "Preferences");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, Uri.EscapeDataString(string.IsNullOrEmpty(sharedName) ? "default" : "shared." + sharedName) + ".json");
        }

        static Dictionary<string, string> Read(string sharedName)
        {
            var path = PathOf(sharedName);
            return File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
        }

        /// <summary>
        /// Only the string overload on the default container. Xamarin.Essentials also offers typed
        /// overloads and a shared-name argument.
        /// </summary>
        public static string Get(string key, string defaultValue)
        {
            lock (gate)
                return Read(null).TryGetValue(key, out var value) ? value : defaultValue;
        }

        // A null value removes the key.
        public static void Set(string key, string value)
        {
            lock (gate)
            {
                var values = Read(null);
                if (value == null)
                    values.Remove(key);
                else
                    values[key] = value;
                File.WriteAllText(PathOf(null), JsonConvert.SerializeObject(values));
            }
        }

        public static void Remove(string key) => Set(key, null);

        // Wipes the container named sharedName.
        public static void Clear(string sharedName)
        {
            lock (gate)
                File.Delete(PathOf(sharedName));
        }
    }
}
