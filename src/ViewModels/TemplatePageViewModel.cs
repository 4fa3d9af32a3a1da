/*
 * A view model for a page with one bindable command that runs the empty async TemplateMethod. The
 * navigation service goes to the base class and is also kept in a field, and both navigation
 * callbacks do nothing.
 */
using Prism.Commands;
using Prism.Navigation;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Elmezo.ViewModels
{
    public class TemplatePageViewModel : ViewModelBase
    {
        readonly INavigationService _navigationService;

        public ICommand TemplateMethodCommand
        {
            get { return new DelegateCommand(async () => await TemplateMethod()); }
        }

        public TemplatePageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            _navigationService = navigationService;
        }

        public async Task TemplateMethod()
        {
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
        }
    }
}
