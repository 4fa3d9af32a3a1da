/*
 * Backs the donation page, whose single command opens a fixed donation web page in the
 * system-preferred browser.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Essentials;

namespace Elmezo.ViewModels
{
    public class DonationPageViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;

        public ICommand DonateUsingPayPalCommand =>
            new DelegateCommand(async () => await DonateUsingPayPal());
        public DonationPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            _navigationService = navigationService;
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
        }
       
        async Task DonateUsingPayPal()
        {
            // Any exception from opening the browser is swallowed, so a failure leaves the user on
            // the page with no message.
            try
            {
                await Browser.OpenAsync("https://www.paypal.com/donate/?hosted_button_id=YOUR_BUTTON_ID", BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception)
            {             
            }
        }
    }
}
