// Stand-in for Xamarin.Essentials' Preferences and FileSystem: values kept in preferences.json in the app's data folder.
using System;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly object fileLock = new object();
        static string FilePath => Path.Combine(FileSystem.DataDirectory, "preferences.json");

        public static bool Get(string key, bool defaultValue) => Get<bool>(key, defaultValue);
        public static int Get(string key, int defaultValue) => Get<int>(key, defaultValue);
        public static string Get(string key, string defaultValue) => Get<string>(key, defaultValue);
        public static void Set(string key, bool value) => Set(key, new JValue(value));
        public static void Set(string key, int value) => Set(key, new JValue(value));
        public static void Set(string key, string value) => Set(key, new JValue(value));

        /// <summary>
        /// Values are kept in a JSON file that is parsed whole on every get and rewritten on every
        /// set, where Xamarin.Essentials uses the platform's own settings store.
        /// </summary>
        static JObject Read() => File.Exists(FilePath) ? JObject.Parse(File.ReadAllText(FilePath)) : new JObject();

        static T Get<T>(string key, T defaultValue)
        {
            lock (fileLock)
            {
                var token = Read()[key];
                return token == null ? defaultValue : token.ToObject<T>();
            }
        }

        static void Set(string key, JValue value)
        {
            lock (fileLock)
            {
                var all = Read();
                all[key] = value;
                File.WriteAllText(FilePath, all.ToString());
            }
        }
    }

    public static class FileSystem
    {
        internal static string DataDirectory => Directory.CreateDirectory(
            Environment.GetEnvironmentVariable("ESSENTIALS_DATA_DIR") ?? Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
                Assembly.GetEntryAssembly()?.GetName().Name ?? "app")).FullName;

        public static string CacheDirectory => Directory.CreateDirectory(Path.Combine(DataDirectory, "cache")).FullName;
    }
}
