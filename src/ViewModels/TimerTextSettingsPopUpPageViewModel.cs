/*
 * Popup view model for choosing the size of either the timer text or the scramble text, chosen by
 * a navigation parameter. OnNavigatedTo sets IsTimerText, loads the saved size from Preferences
 * with a default, and fills Text with a sample string to preview. When a drag completes,
 * DragCompleted writes TextSize back under the key that matches IsTimerText. Because of this,
 * IsTimerText has to be set before the first drag for the size to be stored under the right key.
 */
using System;
using System.Windows.Input;

using Prism.Commands;
using Prism.Navigation;

using Xamarin.Essentials;

namespace Elmezo.ViewModels
{
    public class TimerTextSettingsPopUpPageViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;

        private int _textSize;
        public int TextSize
        {
            get => _textSize;
            set
            {
                if (_textSize == value)
                    return;

                _textSize = value;
                // Also raises a change for DragCompletedCommand, so a bound view re-reads it and
                // gets a new command instance.
                OnPropertyChanged(nameof(DragCompletedCommand));
                OnPropertyChanged(nameof(TextSize));
            }
        }

        private string _text;
        public string Text
        {
            get => _text;
            set
            {
                if (string.Equals(_text, value, StringComparison.Ordinal))
                    return;

                _text = value;
                OnPropertyChanged(nameof(Text));
            }
        }

        private bool _isTimerText;
        public bool IsTimerText
        {
            get => _isTimerText;
            set
            {
                if (_isTimerText == value)
                    return;

                _isTimerText = value;
                OnPropertyChanged(nameof(DragCompletedCommand));
                OnPropertyChanged(nameof(IsTimerText));
            }
        }

        public ICommand DragCompletedCommand
        {
            // Built fresh on every read, like the other commands; it has no CanExecute condition.
            get => new DelegateCommand(DragCompleted);
        }

        public TimerTextSettingsPopUpPageViewModel(
            INavigationService navigationService)
            : base(navigationService)
        {
            _navigationService = navigationService;
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        { }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("TextSizeToSet"))
            {
                // Only the exact value "TimerTextSize" selects the timer; any other value selects
                // scramble text.
                IsTimerText = parameters["TextSizeToSet"].ToString() == "TimerTextSize";
                if (IsTimerText)
                {
                    // Falls back to 55 when no timer size has been saved yet.
                    TextSize = Preferences.Get("TimerTextSize", 55);
                    Text = "12.34";
                }
                else
                {
                    // Falls back to 14 when no scramble size has been saved yet.
                    TextSize = Preferences.Get("ScrambleTextSize", 14);
                    Text = "R B' R2 F2 D B2 D' B2 U F2 R2 D F2 B L' D2 L R U R'";
                }
            }
        }

        /// <summary>
        /// Saves only when a drag ends, not on every TextSize change, so intermediate slider values
        /// are never stored.
        /// </summary>
        private void DragCompleted()
        {
            if(IsTimerText)
                Preferences.Set("TimerTextSize", TextSize);
            else
                Preferences.Set("ScrambleTextSize", TextSize);
        }
    }
}
