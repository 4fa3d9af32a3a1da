using Elmezo.ViewModels;
using Elmezo.Views;
using Prism;
using Prism.Ioc;
using Prism.Unity;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Elmezo
{
    public partial class App : PrismApplication
    {
        public App(IPlatformInitializer platformInitializer = null) : base(platformInitializer) { }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }

        protected async override void OnInitialized()
        {
            InitializeComponent();

            // Keeps the display awake for the whole session, so the screen does not dim during
            // practice.
            DeviceDisplay.KeepScreenOn = true;

            // Page names must match the navigation registrations; the app always starts on the
            // loading page.
            await NavigationService.NavigateAsync("NavPage/LoadingPage");
        }
    }
}
