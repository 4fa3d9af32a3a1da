/*
 * Boots a fresh App and waits for the page LoadingPage routes to. A user who isn't signed in, or
 * who is offline (shown with an alert), goes to login. A newer version number goes to the update
 * page, and a maintenance flag goes to the maintenance page. A version that isn't a number goes to
 * login. Tests that change the shared settings document put it back in finally, so the next test
 * starts from the shipped settings; the tests run one at a time.
 */
using Elmezo.Views;
using Xamarin.Forms;
using Xunit;

namespace Elmezo.Tests
{
    /// <summary>The start routes of LoadingPage, from a fresh App.</summary>
    public class StartTests
    {
        [Fact]
        public void NobodySignedInGoesToLogin()
        {
            TestApp.Boot();
            TestApp.WaitForPage<LoginPage>();
            // The login page has to sit inside a NavPage that is the main page.
            TestApp.On(() => Assert.IsType<NavPage>(Application.Current.MainPage));
        }

        [Fact]
        public void OfflineGoesToLoginWithAnAlert()
        {
            TestApp.Boot(online: false);
            TestApp.WaitForPage<LoginPage>();
            TestApp.WaitForDialog("Please check your internet connection");
        }

        [Fact]
        public void NewerVersionGoesToUpdatePage()
        {
            try
            {
                // A version number of 2 is expected to count as newer than the running app.
                TestApp.Boot(settings => settings["LatestAppVersionNumber"] = 2);
                TestApp.WaitForPage<NewAppVersionPage>();
            }
            finally
            {
                RestoreSettings();
            }
        }

        [Fact]
        public void UnreadableSettingsGoToLogin()
        {
            try
            {
                // A version given as text rather than a number must still end on login instead of
                // stopping startup.
                TestApp.Boot(settings => settings["LatestAppVersionNumber"] = "1.0.3");
                TestApp.WaitForPage<LoginPage>();
            }
            finally
            {
                RestoreSettings();
            }
        }

        [Fact]
        public void MaintenanceGoesToMaintenancePage()
        {
            try
            {
                TestApp.Boot(settings => settings["IsMaintenance"] = true);
                TestApp.WaitForPage<MaintenancePage>();
            }
            finally
            {
                RestoreSettings();
            }
        }

        /// <summary>
        /// Every LoadingPage so far keeps listening to the settings, so after putting them back this waits until
        /// their routing has settled on the login page.
        /// </summary>
        private static void RestoreSettings()
        {
            TestApp.SetSettings();
            TestApp.WaitForPage<LoginPage>();
            // The pause gives earlier LoadingPages extra time to finish reacting to the restored
            // settings after login appears.
            System.Threading.Thread.Sleep(700);
        }
    }
}
