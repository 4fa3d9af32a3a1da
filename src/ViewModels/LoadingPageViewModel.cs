/*
 * Chooses the first page after launch. Initialize goes to login when offline; otherwise it
 * subscribes to the AppSettings/Config Firestore document. Each snapshot stores the settings
 * globally, then routes to the new-version page, the maintenance page or NavigateToCorrectPage.
 * NavigateToCorrectPage checks the Firebase user, its email verification and the matching app user
 * before going to player creation or the tabbed page. The listener is never removed, so a later
 * change to that document runs the routing again.
 */
using Elmezo.DependencyService;
using Elmezo.Entity;
using Elmezo.Repositories;
using Prism.Navigation;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using Plugin.CloudFirestore;
using Plugin.FirebaseAuth;
using Xamarin.Essentials;
using Acr.UserDialogs;
using Newtonsoft.Json;

namespace Elmezo.ViewModels
{
    public partial class LoadingPageViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IUserRepository _userRepository;

        #region --- Constructor ---

        public LoadingPageViewModel(INavigationService navigationService,
                                    IUserRepository userRepository)
            : base(navigationService)
        {
            _navigationService = navigationService;
            _userRepository = userRepository;
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        public override async void Initialize(INavigationParameters parameters)
        {
            try
            {
                if (!IsConnectedToInternet())
                {
                    await _navigationService.NavigateAsync("/NavPage/LoginPage");
                    return;
                }

                // The registration returned by AddSnapshotListener is not kept. The callback fires
                // for the initial snapshot and for each later change.
                CrossCloudFirestore.Current.Instance.Collection("AppSettings").Document("Config")
                    .AddSnapshotListener(async (snapshot, error) =>
                    {
                        await HandleSettingsSnapshot(snapshot, error);
                    });
            }
            catch (FirebaseAuthException ex)
            {
                // Only Firebase auth and Firestore exceptions raised while registering are caught.
                // Both go to login after the same 500 ms pause used elsewhere.
                await Task.Delay(500);
                await _navigationService.NavigateAsync("/NavPage/LoginPage");
            }
            catch (CloudFirestoreException ex)
            {
                await Task.Delay(500);
                await _navigationService.NavigateAsync("/NavPage/LoginPage");
            }

        }

        #endregion

        #region --- Private Helpers ---

        private async Task HandleSettingsSnapshot(IDocumentSnapshot documentSnapshot, System.Exception error)
        {
            try
            {
                // A null snapshot yields null settings.
                AppSettings appSettings = documentSnapshot?.ToObject<AppSettings>();

                // Assigned before the error check, so even a failed snapshot overwrites the global
                // settings.
                AppConfiguration.AppSettings = appSettings;

                // Only a CloudFirestoreException error goes to login here; an error of any other
                // type falls through to the version checks.
                if (error is CloudFirestoreException)
                {
                    await Task.Delay(500);
                    await _navigationService.NavigateAsync("/NavPage/LoginPage");
                    return;
                }

                // CurrentBuild must be an integer build number, or the parse throws and the
                // catch below goes to login.
                int currentBuild = int.Parse(VersionTracking.CurrentBuild);

                // With null settings the lifted comparison is false, so the update page is
                // skipped. For example, latest 12 against build 10 opens NewAppVersionPage.
                if (appSettings?.LatestAppVersionNumber > currentBuild)
                {
                    await Task.Delay(500);
                    await _navigationService.NavigateAsync("/NewAppVersionPage");
                    return;
                }

                // The version check runs first, so an outdated build sees the update page even
                // during maintenance.
                if (appSettings?.IsMaintenance == true)
                {
                    await Task.Delay(500);
                    await _navigationService.NavigateAsync("/MaintenancePage");
                    return;
                }

                await NavigateToCorrectPage();

            }
            catch (Exception ex)
            {
                // Nothing handles an exception thrown inside the listener callback, so a failure
                // goes to login, as in Initialize.
                await Task.Delay(500);
                await _navigationService.NavigateAsync("/NavPage/LoginPage");
            }
        }

        private async Task NavigateToCorrectPage()
        {
            var currentFirebaseUser = CrossFirebaseAuth.Current.Instance.CurrentUser;

            if (currentFirebaseUser == null)
            {
                await Task.Delay(500);
                await _navigationService.NavigateAsync("/NavPage/LoginPage");
                return;
            }

            if (!currentFirebaseUser.IsEmailVerified)
            {
                // Signing out leaves CurrentUser null, so the next pass through this method goes
                // straight to login.
                CrossFirebaseAuth.Current.Instance.SignOut();

                await Task.Delay(500);
                await _navigationService.NavigateAsync("/NavPage/LoginPage");
                return;
            }

            // The app's user record must match both the Firebase email and the Uid. With no match
            // the app goes to login without the 500 ms pause.
            User appUser = await _userRepository.GetUserByEmailAndFirebaseId(currentFirebaseUser.Email, currentFirebaseUser.Uid);

            if (appUser == null)
            {
                await _navigationService.NavigateAsync("/NavPage/LoginPage");
                return;
            }

            CurrentAppUser.CurrentUser = appUser;
            // The player is built from the user record: same Id, DisplayName as nickname, PhotoUrl
            // as avatar.
            CurrentAppUser.CurrentPlayer = new Player() 
            { 
                Id = appUser.Id, 
                Nickname = appUser.DisplayName, 
                Avatar = appUser.PhotoUrl
            };

            // A null or empty DisplayName sends the user to CreatePlayerPage instead of the tabbed
            // page.
            if (string.IsNullOrEmpty(appUser?.DisplayName))
            {
                await _navigationService.NavigateAsync("/CreatePlayerPage");

                return;
            }

            await Task.Delay(500);
            // NavigateToTabbedPage is a base-class helper; here it receives IsAppJustStarted set
            // to true.
            NavigationParameters param = new NavigationParameters()
            {
                { "IsAppJustStarted", true }
            };

            await NavigateToTabbedPage(param);
        }

        #endregion

    }
}
