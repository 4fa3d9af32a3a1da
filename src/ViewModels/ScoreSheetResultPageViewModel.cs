/*
 * Shows a session's final results as a grid of players and lets the user open details or share
 * them. OnNavigatedTo receives the IsAverageOf5 flag, the player models and the event name. It
 * sorts the models by Average into one of two lists, chosen by that flag. Taps on grid cells open
 * one of two pop-up pages with the tap details and display settings. The share command turns the
 * current list into plain text for the platform share sheet. IsAverageOf5 decides which list every
 * later step reads, so it must be set before the models are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Elmezo.Entity.Enums;
using Elmezo.Helpers;
using Elmezo.Model;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Essentials;

namespace Elmezo.ViewModels
{
    public class ScoreSheetResultPageViewModel : ViewModelBase
    {
        #region -- Public properties --

        /// <summary>
        /// Column 0 holds the position and column 1 the player name; DataGridTapped uses these to
        /// ignore position taps and to route name taps.
        /// </summary>
        private const int PlayerNameColumnIndex = 1;
        private const int PositionColumnIndex = 0;
        
        /// <summary>
        /// Starts at 2 and is handed to the pop-up pages with every accepted cell tap.
        /// </summary>
        private int _frozenColumnsCount = 2;
        public int FrozenColumnsCount 
        {
            get => _frozenColumnsCount;
            set
            {
                if (_frozenColumnsCount == value)
                    return;
                
                _frozenColumnsCount = value;
                OnPropertyChanged();
            }
        }

        private List<PlayerAo5Model> _playerAo5Models;
        public List<PlayerAo5Model> PlayerAo5Models
        {
            get => _playerAo5Models;
            set
            {
                if (Equals(PlayerAo5Models, value))
                    return;

                _playerAo5Models = value;
                OnPropertyChanged();
            }
        }

        private List<PlayerMo3Model> _playerMo3Models;
        public List<PlayerMo3Model> PlayerMo3Models
        {
            get => _playerMo3Models;
            set
            {
                if (Equals(PlayerMo3Models, value))
                    return;

                _playerMo3Models = value;
                OnPropertyChanged();
            }
        }

        private string _currentEvent;
        public string CurrentEvent
        {
            get => _currentEvent;
            set
            {
                if (string.Equals(_currentEvent, value, StringComparison.Ordinal))
                    return;
                
                _currentEvent = value;
                OnPropertyChanged();
            }
        }

        private bool _isAverageOf5;
        public bool IsAverageOf5
        {
            get => _isAverageOf5;
            set
            {
                if (_isAverageOf5 == value)
                    return;

                _isAverageOf5 = value;
                OnPropertyChanged();
            }
        }
        #endregion

        #region -- Private helpers --
        
        private readonly INavigationService _navigationService;
 
        #endregion
        
        #region -- Commands --

        public ICommand DataGridTappedCommand => new DelegateCommand<GridTappedEventArgs>(async (args) => await DataGridTapped(args));

        public ICommand ShareSessionCommand => new DelegateCommand(async () => await ShareSession());

        #endregion
        
        #region -- Overrides --
        
        public ScoreSheetResultPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            _navigationService = navigationService;
        }
        
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("IsAverageOf5"))
            {
                // bool.Parse accepts True or False in any letter case, which is what ToString
                // gives for a boxed bool; any other text throws FormatException.
                IsAverageOf5 = bool.Parse(parameters["IsAverageOf5"].ToString()); 
            }
            
            // The flag is read first because it selects the list type the payload is cast to. The
            // list is sorted ascending by Average, so the smallest average comes first. If the
            // payload is not of that list type, as yields null and OrderBy throws. The list for
            // the other mode keeps whatever it held before.
            if (parameters.ContainsKey("PlayerModels"))
            {
                if (IsAverageOf5)
                {
                    PlayerAo5Models = (parameters["PlayerModels"] as List<PlayerAo5Model>)
                     .OrderBy(p => p.Average).ToList();
                }
                else
                {
                    PlayerMo3Models = (parameters["PlayerModels"] as List<PlayerMo3Model>)
                     .OrderBy(p => p.Average).ToList();
                }
            }
            
            if (parameters.ContainsKey("CurrentEvent"))
            {
                CurrentEvent = parameters["CurrentEvent"].ToString();
            }
        }
        
        /// <summary>
        /// Nothing here sets IsBusy, but the finally clears it. Every exception, including one from
        /// a null row, is swallowed by the empty catch with no message.
        /// </summary>
        private async Task DataGridTapped(GridTappedEventArgs args)
        {
            try
            {
                var rowData = args.RowData as PlayerModel;
                // Taps are ignored on the position column, on an empty index and on columns past
                // the row's attempts. With 5 attempts, column 6 passes because 5 < 5 is false, and
                // column 7 is dropped because 5 < 6.
                if (args.RowColumnIndex.ColumnIndex == PositionColumnIndex || args.RowColumnIndex.IsEmpty ||
                    rowData.PlayerAttempts.Count < (args.RowColumnIndex.ColumnIndex - 1))
                    return;
                
                // The pop-up receives the raw tap arguments along with the event, a flat puzzle
                // view and the current grid settings.
                NavigationParameters parameters = new NavigationParameters
                {
                    {"Puzzle", CurrentEvent},
                    {"GridTappedEventArgs", args},
                    {"View", PuzzleViewEnum.Flat},
                    {"FrozenColumnsCount", FrozenColumnsCount},
                    {"IsAverageOf5", IsAverageOf5}
                };
                
                // A tap on the name column opens the player-attempts pop-up; any other accepted
                // column opens the scramble-attempt pop-up.
                if (args.RowColumnIndex.ColumnIndex == PlayerNameColumnIndex)
                {
                    await _navigationService.NavigateAsync("PlayerAttemptsPopUpPage", parameters);
                }
                else
                {
                    await _navigationService.NavigateAsync("ScrambleAttemptPopUpPage", parameters);
                }

            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion

        #region -- Private helpers --

        /// <summary>
        /// Builds a text report and hands it to the platform share sheet. The report has a header
        /// and the event name, then one leaderboard line per player with position, name and Ave,
        /// then that player's times, then the numbered scrambles. Players appear in list order,
        /// which is the ascending Average order from OnNavigatedTo. If the list for the current
        /// mode is null, the loop throws, and nothing here catches it.
        /// </summary>
        private async Task ShareSession()
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append($"Generated by Kyubr - Online Speedcubing and Racing App \n\n");
            stringBuilder.Append($"{CurrentEvent.ConvertToEventName()}\n\n");
            
            stringBuilder.Append($"Leaderboard:\n");

            List<PlayerAttemptModel> scrambleAttempts = new List<PlayerAttemptModel>();
            if (IsAverageOf5)
            {
                foreach (var playerModel in PlayerAo5Models)
                {
                    stringBuilder.Append($"{playerModel.Position}. {playerModel.PlayerName} - {playerModel.Ave}\n");
                    stringBuilder.Append("Times: ");

                    // The counter puts a comma between times but not after the last one, so three
                    // attempts give a, b, c. A null converted time adds an empty entry that keeps
                    // its separators.
                    int playerAttemptsCount = playerModel.PlayerAttempts.Count;
                    int counter = 0;
                    foreach (var attempt in playerModel.PlayerAttempts)
                    {
                        stringBuilder.Append(attempt.ResultTimeSpan.ConvertToString() ?? "");
                        counter++;
                        if (counter != playerAttemptsCount)
                        {
                            stringBuilder.Append(", ");
                        }
                    }
                    
                    stringBuilder.Append("\n");
                }
                
                stringBuilder.Append("\n\n");
                stringBuilder.Append("Scrambles:\n");
                // Scrambles are taken from the first player's attempts, on the assumption that
                // every player in the session solved the same scrambles. If the list is empty,
                // no scrambles are listed.
                scrambleAttempts = PlayerAo5Models.FirstOrDefault()?.PlayerAttempts ?? scrambleAttempts;
            }
            else
            {
                // Same format as the IsAverageOf5 branch, read from PlayerMo3Models.
                foreach (var playerModel in PlayerMo3Models)
                {
                    stringBuilder.Append($"{playerModel.Position}. {playerModel.PlayerName} - {playerModel.Ave}\n");
                    stringBuilder.Append("Times: ");

                    int playerAttemptsCount = playerModel.PlayerAttempts.Count;
                    int counter = 0;
                    foreach (var attempt in playerModel.PlayerAttempts)
                    {
                        stringBuilder.Append(attempt.ResultTimeSpan.ConvertToString() ?? "");
                        counter++;
                        if (counter != playerAttemptsCount)
                        {
                            stringBuilder.Append(", ");
                        }
                    }

                    stringBuilder.Append("\n");
                }

                stringBuilder.Append("\n\n");
                stringBuilder.Append("Scrambles:\n");
                scrambleAttempts = PlayerMo3Models.FirstOrDefault()?.PlayerAttempts ?? scrambleAttempts;
            }

            
            
            // Each line is the attempt number, a dot and the scramble text; an empty player list
            // leaves only the Scrambles heading.
            foreach (var attempt in scrambleAttempts)
            {
                stringBuilder.Append($"{attempt.AttemptNumber}. {attempt.Scramble}\n");
            }
            
            await Share.RequestAsync(new ShareTextRequest
            {
                Text = stringBuilder.ToString()
            });
        }
        #endregion
    }
}
