using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Acr.UserDialogs;
using Elmezo.DependencyService;
using Elmezo.Entity;
using Elmezo.Repositories;
using Elmezo.ViewModels;
using Elmezo.Views;
using Elmezo.Host;
using Newtonsoft.Json.Linq;
using Plugin.CloudFirestore;
using Plugin.FirebaseAuth;
using Prism.Common;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Headless;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Elmezo.Tests
{
    /// <summary>
    /// Boots the app on the headless platform as the host does, and looks at it as a user would.
    /// </summary>
    public static class TestApp
    {
        static TestApp()
        {
            Environment.SetEnvironmentVariable("ESSENTIALS_DATA_DIR", Path.Combine(Path.GetTempPath(), "elmezo-tests-" + Guid.NewGuid().ToString("N")));
            HeadlessPlatform.Init();
            HeadlessPlatform.Invoke(() =>
            {
                Xamarin.Forms.DependencyService.Register<IQrScanningService, QrScanningService>();
                Xamarin.Forms.DependencyService.Register<IAdInterstitial, AdInterstitial>();
            });
        }

        private static int dialogsBefore;

        /// <summary>Starts a new App with nobody signed in, online, and the given settings document.</summary>
        public static void Boot(Action<JObject> settings = null, bool online = true)
        {
            HeadlessPlatform.Invoke(() =>
            {
                CrossFirebaseAuth.Current.Instance.SignOut();
                Connectivity.NetworkAccess = online ? NetworkAccess.Internet : NetworkAccess.None;
                SetSettings(settings);
                dialogsBefore = UserDialogs.Shown.Count;
                new App();
            });
        }

        /// <summary>
        /// Creates a verified account with its user record, boots the app and signs in on the login page; the welcome
        /// pop-up is then open.
        /// </summary>
        public static User SignIn(string nickname, int energy = 5, string country = null, string photoUrl = null)
        {
            var email = $"{Guid.NewGuid():N}@mail.example";
            var user = HeadlessPlatform.Invoke(async () =>
            {
                var account = (await CrossFirebaseAuth.Current.Instance.CreateUserWithEmailAndPasswordAsync(email, "secret1")).User;
                await account.SendEmailVerificationAsync();
                var record = new User { Id = Guid.NewGuid(), Uid = account.Uid, Email = email, ProviderId = account.ProviderId, DisplayName = nickname, Country = country, PhotoUrl = photoUrl, Energy = energy };
                await new UserRepository().AddOrUpdateUser(record);
                return record;
            }).Result;
            Boot();
            var login = ViewModelOf<LoginPage, LoginPageViewModel>();
            On(() => { login.Email = email; login.Password = "secret1"; });
            Run(login.LoginCommand);
            WaitForPage<CarePopUpPage>();
            return user;
        }

        /// <summary>Writes the settings document: the shipped one, changed by the given action.</summary>
        public static void SetSettings(Action<JObject> change = null)
        {
            var document = CrossCloudFirestore.Current.Instance.Collection("AppSettings").Document("Config");
            var settings = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "AppSettings.Config.json")));
            change?.Invoke(settings);
            var current = HeadlessPlatform.Invoke(() => document.GetAsync()).Result.ToObject<JObject>();
            if (!JToken.DeepEquals(current, settings))
                HeadlessPlatform.Invoke(() => document.SetAsync(settings)).Wait();
        }

        /// <summary>The page the user sees: the top popup, else the current page.</summary>
        public static Page CurrentPage => HeadlessPlatform.Invoke(() =>
            (Page)PopupNavigation.PopupStack.LastOrDefault() ?? PageUtilities.GetCurrentPage(Application.Current.MainPage));

        public static TPage WaitForPage<TPage>() where TPage : Page
        {
            HeadlessPlatform.WaitUntil(() => Application.Current.MainPage != null && CurrentPage is TPage, what: $"page {typeof(TPage).Name} (now {CurrentPage?.GetType().Name})");
            return (TPage)CurrentPage;
        }

        /// <summary>Waits for the page and gives its view model.</summary>
        public static TViewModel ViewModelOf<TPage, TViewModel>() where TPage : Page
        {
            var page = WaitForPage<TPage>();
            return HeadlessPlatform.Invoke(() => (TViewModel)page.BindingContext);
        }

        /// <summary>The element and all the views inside it.</summary>
        public static IEnumerable<Element> Views(Element root) =>
            new[] { root }.Concat(((IElementController)root).LogicalChildren.SelectMany(Views));

        /// <summary>Waits for a dialog shown since boot whose message contains the text.</summary>
        public static Dialog WaitForDialog(string text)
        {
            Dialog found = null;
            HeadlessPlatform.WaitUntil(() => (found = UserDialogs.Shown.Skip(dialogsBefore)
                .LastOrDefault(dialog => (dialog.Message ?? dialog.Title ?? string.Empty).Contains(text))) != null, what: $"dialog '{text}'");
            return found;
        }

        /// <summary>Runs a command of a view model on the main thread, as a tap would.</summary>
        public static void Run(System.Windows.Input.ICommand command, object parameter = null) =>
            HeadlessPlatform.Invoke(() => command.Execute(parameter));

        public static void On(Action action) => HeadlessPlatform.Invoke(action);
    }
}
