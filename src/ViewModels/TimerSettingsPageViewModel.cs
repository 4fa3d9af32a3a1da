/*
 * Shows timer settings backed by Xamarin.Essentials Preferences. InitializeSettings loads three
 * switches and two text sizes on Initialize and on every OnNavigatedTo, and the switch setters
 * write each user change back through the Set methods. The _isFirstLoad flag is raised only while
 * loading, so those setters do not write the just-read values back. Both text size commands open
 * the same popup page and pass which size to change as a navigation parameter. The text size
 * properties are only loaded here and never saved.
 */
using Prism.Commands;
using Prism.Navigation;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;

namespace Elmezo.ViewModels
{
    public class TimerSettingsPageViewModel : ViewModelBase
    {
        #region -- Dependency Injections --

        readonly INavigationService _navigationService;

        #endregion

        #region -- Backing Fields --
        /// <summary>
        /// True only inside InitializeSettings. While it is set, the switch setters update the
        /// field and raise change events without calling Preferences.Set.
        /// </summary>
        bool _isFirstLoad = false;

        bool _isHoldToStart;

        bool _isTimerDisplayed;

        bool _isManualTimeInput;

        int _timerTextSize;

        int _scrambleTextSize;

        #endregion

        #region -- Public Commands --

        public ICommand NavigateToTimerTextSettingsCommand
        {
            get
            {
                // Each read builds a new command. The string command parameter from the view is
                // passed on unchanged as the size to edit.
                return new DelegateCommand<string>(async (s) => await NavigateToTextSizeSettings(s));
            }
        }

        public ICommand NavigateToScrambleTextSettingsCommand
        {
            get
            {
                // Same target as the timer command; only the bound command parameter tells the two
                // apart.
                return new DelegateCommand<string>(async (s) => await NavigateToTextSizeSettings(s));
            }
        }
        #endregion

        #region -- Public Properties --

        public bool IsHoldToStart
        {
            get
            {
                return _isHoldToStart;
            }

            set
            {
                // An unchanged value returns here, so nothing is written to Preferences and no
                // event is raised; each real toggle is persisted exactly once.
                if (_isHoldToStart == value)
                    return;

                // Persists before the field is updated, but only for user changes and not for
                // values being loaded from Preferences.
                if (!_isFirstLoad)
                    SetHoldToStart(value);

                _isHoldToStart = value;
                OnPropertyChanged(nameof(IsHoldToStart));
            }
        }

        public bool IsTimerDisplayed
        {
            get
            {
                return _isTimerDisplayed;
            }

            set
            {
                if (_isTimerDisplayed == value)
                    return;

                if (!_isFirstLoad)
                    SetTimerDisplayed(value);

                _isTimerDisplayed = value;
                OnPropertyChanged(nameof(IsTimerDisplayed));
            }
        }

        public bool IsManualTimeInput
        {
            get
            {
                return _isManualTimeInput;
            }

            set
            {
                if (_isManualTimeInput == value)
                    return;

                if (!_isFirstLoad)
                    SetManualTimeInput(value);

                _isManualTimeInput = value;
                OnPropertyChanged(nameof(IsManualTimeInput));
            }
        }

        public int TimerTextSize
        {
            get
            {
                return _timerTextSize;
            }

            set
            {
                // Unlike the switch properties, this setter never writes to Preferences; the value
                // comes only from InitializeSettings or a binding.
                if (_timerTextSize == value)
                    return;

                _timerTextSize = value;
                OnPropertyChanged(nameof(TimerTextSize));
            }
        }

        public int ScrambleTextSize
        {
            get
            {
                return _scrambleTextSize;
            }

            set
            {
                if (_scrambleTextSize == value)
                    return;

                _scrambleTextSize = value;
                OnPropertyChanged(nameof(ScrambleTextSize));
            }
        }
        #endregion

        #region -- Constructors --

        public TimerSettingsPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            _navigationService = navigationService;
        }

        #endregion

        #region -- Public Methods --
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// Sends the caller's string, null included, under the key "TextSizeToSet" to the page
        /// registered as TimerTextSettingsPopUpPage.
        /// </summary>
        async Task NavigateToTextSizeSettings(string textSizeToBeSet)
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("TextSizeToSet", textSizeToBeSet);

            await _navigationService.NavigateAsync("TimerTextSettingsPopUpPage", parameters);
        }

        public override void Initialize(Prism.Navigation.INavigationParameters parameters)
        {
            InitializeSettings();
        }

        /// <summary>
        /// Reloading here as well as in Initialize means each call shows the values currently
        /// stored, including any saved elsewhere while this page was away.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            InitializeSettings();
        }

        void InitializeSettings()
        {
            // The flag must be set before the assignments and cleared after them, or each loaded
            // value would be written straight back. The second argument of each Get is the default
            // when no key is stored, so a fresh install shows hold-to-start on, the timer shown,
            // manual input off, and text sizes 55 and 14.
            _isFirstLoad = true;
            IsHoldToStart = Preferences.Get(nameof(IsHoldToStart), true);
            IsTimerDisplayed = Preferences.Get(nameof(IsTimerDisplayed), true);
            IsManualTimeInput = Preferences.Get(nameof(IsManualTimeInput), false);
            TimerTextSize = Preferences.Get(nameof(TimerTextSize), 55);
            ScrambleTextSize = Preferences.Get(nameof(ScrambleTextSize), 14);
            _isFirstLoad = false;
        }

        /// <summary>
        /// Keys are the property names via nameof, so renaming a property changes the stored key
        /// and earlier saved values stop being read.
        /// </summary>
        public void SetHoldToStart(bool isHoldToStart)
        {
            Preferences.Set(nameof(IsHoldToStart), isHoldToStart);
        }

        public void SetTimerDisplayed(bool isTimerDisplayed)
        {
            Preferences.Set(nameof(IsTimerDisplayed), isTimerDisplayed);
        }

        public void SetManualTimeInput(bool isManualTimeInput)
        {
            Preferences.Set(nameof(IsManualTimeInput), isManualTimeInput);
        }
        #endregion
    }
}
