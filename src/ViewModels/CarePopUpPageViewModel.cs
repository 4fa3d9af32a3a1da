/*
 * Backs an informational pop-up whose only action closes it by going back without parameters. It
 * keeps no state of its own and does nothing on arrival or departure.
 */
using System;
using Prism.Navigation;
using System.Threading.Tasks;
using Prism.Commands;
using System.Windows.Input;
using Elmezo.Views;
using Elmezo.Entity;

namespace Elmezo.ViewModels
{
    public class CarePopUpPageViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;

        public ICommand ClosePopUpCommand => new DelegateCommand(async () => await ClosePopUp());

        public CarePopUpPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            _navigationService = navigationService;
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {

        }


        private async Task ClosePopUp()
        {
            // PlayOptionsPageViewModel opens this pop-up after start-up, so going back here
            // returns to that tab.
            await _navigationService.GoBackAsync();
        }
    }
}
