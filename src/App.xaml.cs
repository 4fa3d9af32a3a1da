/*
 * Starts the Prism app on a Unity container. Prism calls RegisterTypes first, binding services and
 * pages, then OnInitialized, which loads the XAML resources, keeps the screen awake and opens the
 * loading page inside the navigation page. Only the current user and the app configuration are
 * singletons. Each repository, the scramble generator and the ad service are built anew for every
 * resolve. Pages are resolved by the names used in navigation URIs, so a page missing from
 * RegisterTypes cannot be reached.
 */
using Elmezo.Entity;
using Elmezo.Repositories;
using Elmezo.Services;
using Elmezo.Services.Interfaces;
using Elmezo.ViewModels;
using Elmezo.Views;
using Prism;
using Prism.Ioc;
using Prism.Unity;
using Xamarin.Essentials;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]

namespace Elmezo
{
    public partial class App : PrismApplication
    {
        /// <summary>
        /// The platform projects can pass an initializer that adds their own registrations; null
        /// means the shared registrations alone are used.
        /// </summary>
        public App(IPlatformInitializer platformInitializer = null) : base(platformInitializer) { }

        /// <summary>
        /// These lifecycle hooks are empty, so nothing runs on start, sleep or resume.
        /// </summary>
        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Shared state: every view model must see the same signed-in user and settings.
            containerRegistry.RegisterSingleton<ICurrentAppUser, CurrentAppUser>();
            containerRegistry.RegisterSingleton<IAppConfigurationService, AppConfigurationService>();

            // Register is transient: each view model gets its own instance, so nothing held in
            // these objects is shared between view models.
            containerRegistry.Register<IUserRepository, UserRepository>();
            containerRegistry.Register<IPlayerRepository, PlayerRepository>();
            containerRegistry.Register<IRoomRepository, RoomRepository>();
            containerRegistry.Register<IRoundRepository, RoundRepository>();
            containerRegistry.Register<IPlayerAttemptRepository, PlayerAttemptRepository>();
            containerRegistry.Register<IChatRepository, ChatRepository>();
            containerRegistry.Register<IScrambleGenerator, ScrambleGenerator>();
            // Because AdService is transient, setting IsAdvertisementEnabled on one injected
            // instance has no effect on the instances other view models receive.
            containerRegistry.Register<IAdService, AdService>();

            // Pages and popups are navigated to by their class names.
            containerRegistry.RegisterForNavigation<NavPage>();
            containerRegistry.RegisterForNavigation<MainTabbedPage>();
            containerRegistry.RegisterForNavigation<LoadingPage>();
            containerRegistry.RegisterForNavigation<LoginPage>();
            containerRegistry.RegisterForNavigation<CreateAccountPage>();
            containerRegistry.RegisterForNavigation<EmailSentPage>();
            containerRegistry.RegisterForNavigation<ForgotPasswordPage>();
            containerRegistry.RegisterForNavigation<CreatePlayerPage>();
            containerRegistry.RegisterForNavigation<MaintenancePage>();
            containerRegistry.RegisterForNavigation<NewAppVersionPage>();
            containerRegistry.RegisterForNavigation<PlayOptionsPage>();
            containerRegistry.RegisterForNavigation<ProfilePage>();
            containerRegistry.RegisterForNavigation<SettingsPage>();
            containerRegistry.RegisterForNavigation<EditProfilePage>();
            containerRegistry.RegisterForNavigation<TimerSettingsPage>();
            containerRegistry.RegisterForNavigation<AboutPage>();
            containerRegistry.RegisterForNavigation<AcknowledgementsPage>();
            containerRegistry.RegisterForNavigation<DonationPage>();
            containerRegistry.RegisterForNavigation<CreateRoomPage>();
            containerRegistry.RegisterForNavigation<RoomsPage>();
            containerRegistry.RegisterForNavigation<JoinRoomPage>();
            containerRegistry.RegisterForNavigation<InitializeScannerPage>();
            containerRegistry.RegisterForNavigation<ScannerPage>();
            containerRegistry.RegisterForNavigation<LobbyPage>();
            containerRegistry.RegisterForNavigation<CompetitionRoomTabbedPage>();
            containerRegistry.RegisterForNavigation<ResultsPage>();
            containerRegistry.RegisterForNavigation<ScoreSheetResultPage>();
            containerRegistry.RegisterForNavigation<TemplatePage>();
            // Popup pages are registered the same way and so are keyed by their class names too.
            containerRegistry.RegisterForNavigation<AvatarSelectionPopUpPage>();
            containerRegistry.RegisterForNavigation<CarePopUpPage>();
            containerRegistry.RegisterForNavigation<CountrySelectionPopUpPage>();
            containerRegistry.RegisterForNavigation<EnterRoomPasswordPopUpPage>();
            containerRegistry.RegisterForNavigation<EventSelectionPopUpPage>();
            containerRegistry.RegisterForNavigation<JoinRoomOptionsPopUpPage>();
            containerRegistry.RegisterForNavigation<LowEnergyPopUpPage>();
            containerRegistry.RegisterForNavigation<PlayerAttemptsPopUpPage>();
            containerRegistry.RegisterForNavigation<RoomInformationPopUpPage>();
            containerRegistry.RegisterForNavigation<RoomQRCodePopUpPage>();
            containerRegistry.RegisterForNavigation<ScrambleAttemptPopUpPage>();
            containerRegistry.RegisterForNavigation<ScrambleStatePopUpPage>();
            containerRegistry.RegisterForNavigation<TemplatePopUpPage>();
            containerRegistry.RegisterForNavigation<TimerTextSettingsPopUpPage>();
        }

        /// <summary>
        /// This is async void, so an exception from the navigation below is not returned to any
        /// caller.
        /// </summary>
        protected async override void OnInitialized()
        {
            // This must run first so that resources from App.xaml exist before any page is
            // created.
            InitializeComponent();

            // This is set once and not reset anywhere in this class, so the screen stays on for
            // the whole session.
            DeviceDisplay.KeepScreenOn = true;

            // The URI builds the stack in order: NavPage becomes the root, and LoadingPage is
            // pushed inside it.
            await NavigationService.NavigateAsync("NavPage/LoadingPage");
        }
    }
}
