// Stand-in for Xamarin.Essentials' device facts: VersionTracking, DeviceInfo, DeviceDisplay and an in-memory Clipboard.
using System;
using System.Reflection;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        static Version AppVersion =>
            (Xamarin.Forms.Application.Current?.GetType().Assembly ?? Assembly.GetEntryAssembly()).GetName().Version;

        public static string CurrentVersion => $"{AppVersion.Major}.{AppVersion.Minor}.{Math.Max(0, AppVersion.Build)}";
        public static string CurrentBuild => Math.Max(0, AppVersion.Revision).ToString();
    }

    public readonly struct DevicePlatform
    {
        readonly string name;
        DevicePlatform(string name) => this.name = name;
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public override string ToString() => name;
    }

    public readonly struct DeviceIdiom
    {
        readonly string name;
        DeviceIdiom(string name) => this.name = name;
        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");
        public override string ToString() => name;
    }

    /// <summary>
    /// Fixed here: every run reports an Android phone named Headless whatever the host, and
    /// VersionString is the host's OS version, where Xamarin.Essentials reports the actual device.
    /// </summary>
    public static class DeviceInfo
    {
        public static string Model => "Headless";
        public static string Manufacturer => ".NET";
        public static string VersionString => Environment.OSVersion.Version.ToString();
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static DeviceIdiom Idiom => DeviceIdiom.Phone;
    }

    public static class DeviceDisplay
    {
        public static bool KeepScreenOn { get; set; }
    }

    public static class Clipboard
    {
        static string text;
        public static bool HasText => !string.IsNullOrEmpty(text);
        public static Task<string> GetTextAsync() => Task.FromResult(text);
        public static Task SetTextAsync(string value) { text = value; return Task.CompletedTask; }
    }
}
