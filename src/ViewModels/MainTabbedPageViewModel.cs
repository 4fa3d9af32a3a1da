/*
 * Backs the main tabbed page; it stores the navigation service passed in by the container and does
 * nothing on arrival or departure.
 */
using Prism.Navigation;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Commands;

namespace Elmezo.ViewModels
{
    public class MainTabbedPageViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;

        public ICommand TemplateMethodCommand => new DelegateCommand(async () => await TemplateMethod());

        public MainTabbedPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            // Kept here as well as in the base class, for use by this class's own commands.
            _navigationService = navigationService;
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {

        }

        public async Task TemplateMethod()
        {

        }
    }
}
