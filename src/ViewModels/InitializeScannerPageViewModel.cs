using Elmezo.DependencyService;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elmezo.ViewModels
{
    public partial class InitializeScannerPageViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;
        public ICommand TemplateMethodCommand => new DelegateCommand(async() => await TemplateMethod()); 
  
        #region --- Constructor ---

        public InitializeScannerPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            _navigationService = navigationService;
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        /// <summary>
        /// The short delay lets this page appear before the next navigation replaces it.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            await Task.Delay(500);

            // When coming back from the scanner this goes to the tabbed page; otherwise it opens
            // the scanner as a new root. A non-boolean value makes bool.Parse throw inside
            // async void.
            if (parameters.ContainsKey("IsFromScannerPage") && bool.Parse(parameters["IsFromScannerPage"].ToString()))
            {
                await NavigateToTabbedPage(null);

                return;
            }

            await _navigationService.NavigateAsync("/ScannerPage");
        }

        #endregion

        #region --- Private Helpers ---

        public async Task TemplateMethod()
        {

        }

        #endregion

    }
}
