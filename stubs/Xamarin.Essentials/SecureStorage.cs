// Stand-in for Xamarin.Essentials.SecureStorage and Preferences: one file per key under the device folder ($HOME).
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        /// <summary>
        /// This stub stores values as plain text files, whereas Xamarin.Essentials encrypts them
        /// with the Android KeyStore.
        /// </summary>
        static readonly KeyFiles files = new KeyFiles("secure_storage");

        public static Task<string> GetAsync(string key) => Task.FromResult(files.Get(key));

        public static Task SetAsync(string key, string value) { files.Set(key, value); return Task.CompletedTask; }

        public static bool Remove(string key) => files.Remove(key);
    }

    public static class Preferences
    {
        static readonly KeyFiles files = new KeyFiles("shared_prefs");

        public static bool Get(string key, bool defaultValue) => files.Get(key) is string v ? bool.Parse(v) : defaultValue;

        public static void Set(string key, bool value) => files.Set(key, value.ToString());
    }

    class KeyFiles
    {
        readonly string dir;

        public KeyFiles(string name) { dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".essentials", name); }

        public string Get(string key) => File.Exists(Path.Combine(dir, key)) ? File.ReadAllText(Path.Combine(dir, key)) : null;

        public void Set(string key, string value) { Directory.CreateDirectory(dir); File.WriteAllText(Path.Combine(dir, key), value); }

        public bool Remove(string key)
        {
            if (!File.Exists(Path.Combine(dir, key)))
                return false;
            File.Delete(Path.Combine(dir, key));
            return true;
        }
    }
}
