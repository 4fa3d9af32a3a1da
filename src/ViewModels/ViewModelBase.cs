/*
 * Shared base for the app's view models. It provides change-notifying IsBusy, Title and service
 * properties, Prism navigation hooks for subclasses to override, and helpers for going back,
 * resetting to the tabbed main page, checking connectivity and spending user energy. The
 * constructor pulls the current user and app configuration from the Prism container, so that
 * container must exist before any view model is created.
 */
using Acr.UserDialogs;
using Elmezo.Entity;
using Elmezo.Services.Interfaces;
using Plugin.CloudFirestore;
using Prism.Common;
using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Elmezo.ViewModels
{
    public class ViewModelBase : BindableBase, INavigationAware, IInitialize
    {
        #region Member variables
        private readonly INavigationService _navigationService;
        #endregion

        #region Variables
        private bool isBusy;
        public bool IsBusy
        {
            get => isBusy;
            set
            {
                if (isBusy == value)
                    return;
                isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        private ICurrentAppUser currentAppUser;
        public ICurrentAppUser CurrentAppUser
        {
            get => currentAppUser;
            set
            {
                if (Equals(CurrentAppUser, value))
                    return;
                currentAppUser = value;
                OnPropertyChanged(nameof(CurrentAppUser));
            }
        }

        private IAppConfigurationService appConfiguration;
        public IAppConfigurationService AppConfiguration
        {
            get => appConfiguration;
            set
            {
                if (Equals(AppConfiguration, value))
                    return;
                appConfiguration = value;
                OnPropertyChanged(nameof(AppConfiguration));
            }
        }

        public System.Windows.Input.ICommand GoBackCommand => new DelegateCommand(async () => await GoBack());
        public System.Windows.Input.ICommand NavigateToTabbedPageCommand => new DelegateCommand(async () => await NavigateToTabbedPage());

        private string title;
        public string Title
        {
            get => title;
            set
            {
                if (string.Equals(title, value, StringComparison.Ordinal))
                    return;
                title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        #endregion

        #region Constructors
        public ViewModelBase(INavigationService navigationService)
        {
            // Services come from the application's container, so subclasses only forward the
            // navigation service to this constructor.
            var container = Prism.PrismApplicationBase.Current.Container;

            CurrentAppUser = container.Resolve<ICurrentAppUser>();
            AppConfiguration = container.Resolve<IAppConfigurationService>();
            _navigationService = navigationService;
        }
        #endregion

        #region Methods
        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        public virtual void Initialize(INavigationParameters parameters)
        {        
        }

        private async Task GoBack()
        {
            await _navigationService.GoBackAsync();
        }
        #endregion

        public virtual bool OnBackButtonPressed()
        {
            return true;
        }

        public bool IsConnectedToInternet()
        {
            // IsBusy is set here and never cleared by this method, even when it returns false, so
            // the caller resets it.
            IsBusy = true;
            // Any state other than full internet access, including constrained or local-only
            // access, shows an alert and returns false.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                UserDialogs.Instance.Alert("Please check your internet connection and try again.", null, "OK");
                return false;
            }
            return true;
        }

        public bool IsCurrentPageActive(Type pageType)
        {
            // Compares the exact runtime type of the current page under the main page, so a
            // derived page type does not match.
            return PageUtilities.GetCurrentPage(Xamarin.Forms.Application.Current.MainPage).GetType() == pageType;
        }

        protected async Task DecreaseUserEnergyAsync()
        {
            // Energy is spent only while advertisements are enabled; otherwise the user is left
            // untouched.
            if (!AppConfiguration.AppSettings.IsAdvertisementEnabled)
                return;

            int energyToSet = CurrentAppUser.CurrentUser.Energy - 1;
            // Energy never goes below zero. With Energy 0 the new value is -1 and nothing is
            // written, while Energy 3 writes 2.
            if (energyToSet < 0)
                return;

            var fieldPath = FieldPath.CreateFrom<User, int>(
               (user) => user.Energy);
            await CrossCloudFirestore.Current.Instance.Collection("Users").Document(CurrentAppUser.CurrentUser.Id.ToString())
              .UpdateAsync(fieldPath, energyToSet);
            // The cached user changes only after the Firestore update completes, so a failed write
            // leaves both values unchanged.
            CurrentAppUser.CurrentUser.Energy = energyToSet;
        }

        public async Task NavigateToTabbedPage(NavigationParameters parameters = null)
        {
            // The leading slash resets the navigation stack to a tabbed page with two tabs, each
            // wrapped in a navigation page; any parameters go with that navigation.
            await _navigationService.NavigateAsync("/MainTabbedPage?createTab=NavPage|PlayOptionsPage&createTab=NavPage|ProfilePage", parameters);
        }

        protected void DisposeListener(IDisposable disposable)
        {
            // A null listener is ignored and any exception from Dispose is swallowed, so this is
            // safe to call whether or not a listener was ever started.
            try
            {
                if (disposable != null)
                    disposable.Dispose();
            }
            catch (ObjectDisposedException)
            {
            }
            catch (Exception)
            {
            }
        }
    }
}
