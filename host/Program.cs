using System;
using System.IO;
using System.Linq;
using Acr.UserDialogs;
using Elmezo.DependencyService;
using Newtonsoft.Json.Linq;
using Plugin.CloudFirestore;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Headless;

namespace Elmezo.Host
{
    /// <summary>
    /// Does the phone head's part: starts the platform, seeds the settings document, registers the head's services,
    /// starts the app, and prints each page shown and each dialog. A line typed on the console taps that button of
    /// the newest open dialog.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            HeadlessPlatform.Run(Start);
        }

        public static void Start()
        {
            SeedSettings();
            Xamarin.Forms.DependencyService.Register<IQrScanningService, QrScanningService>();
            Xamarin.Forms.DependencyService.Register<IAdInterstitial, AdInterstitial>();
            PageNavigationService.Navigated += page => Console.WriteLine($"[page] {page.GetType().Name}");
            UserDialogs.DialogShown += dialog =>
                Console.WriteLine($"[{dialog.Kind}] {dialog.Title} {dialog.Message} [{string.Join("] [", dialog.Buttons)}]");
            DeviceLog.Written += entry => Console.WriteLine($"[device] {entry}");
            new System.Threading.Thread(TapFromConsole) { IsBackground = true }.Start();
            new App();
        }

        /// <summary>The remote settings document, as the backend holds it.</summary>
        public static void SeedSettings()
        {
            var settings = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "AppSettings.Config.json")));
            CrossCloudFirestore.Current.Instance.Collection("AppSettings").Document("Config").SetAsync(settings).Wait();
        }

        private static void TapFromConsole()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var dialog = UserDialogs.Shown.LastOrDefault(shown => shown.IsOpen && shown.Buttons.Contains(line.Trim()));
                if (dialog == null)
                    Console.WriteLine("No open dialog has that button.");
                else
                    dialog.Tap(line.Trim());
            }
        }
    }
}
