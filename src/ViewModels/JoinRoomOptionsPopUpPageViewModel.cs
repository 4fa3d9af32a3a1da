/*
 * Offers two ways into a room: scanning a QR code, which first requests camera permission and
 * opens the scanner page only when it is granted, or entering a room id on the join page. Both
 * navigations use relative routes, pushing onto the current stack.
 */
using Prism.Commands;
using Prism.Navigation;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;

namespace Elmezo.ViewModels
{
    public class JoinRoomOptionsPopUpPageViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;

        public ICommand JoinUsingQRCodeCommand => new DelegateCommand(async () =>
        {
            await JoinUsingQRCode();
        });

        public ICommand JoinUsingRoomIdCommand => new DelegateCommand(async () =>
        {
            await JoinUsingRoomId();
        });

        public JoinRoomOptionsPopUpPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            _navigationService = navigationService;
        }

        #region -- Overrides --
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            
        }
        #endregion

        private async Task JoinUsingQRCode()
        {
            // If permission is not granted, the method returns quietly and the user stays on this
            // pop-up.
            var status = await Permissions.RequestAsync<Permissions.Camera>();

            if(status != PermissionStatus.Granted)
            {
                return;
            }

            await _navigationService.NavigateAsync("InitializeScannerPage");
        }

        private async Task JoinUsingRoomId()
        {
            await _navigationService.NavigateAsync("JoinRoomPage");
        }
    }
}
