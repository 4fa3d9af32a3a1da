/*
 * A popup page view model shaped like the page one. Its command awaits a private TemplateMethod
 * that returns an already completed task, the navigation service is kept after being passed to the
 * base class, and the navigation callbacks are empty.
 */
using Prism.Commands;
using Prism.Navigation;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Elmezo.ViewModels
{
    public class TemplatePopUpPageViewModel : ViewModelBase
    {
        readonly INavigationService _navigationService;

        public ICommand TemplateMethodCommand
        {
            get { return new DelegateCommand(async () => await TemplateMethod()); }
        }

        public TemplatePopUpPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            _navigationService = navigationService;
        }

        private Task TemplateMethod()
        {
            return Task.CompletedTask;
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
        }
    }
}
