/*
 * Shows the results of one player tapped in a results grid and lets them be shared as text.
 * OnNavigatedTo reads the puzzle code, an IsAverageOf5 flag and the grid tap arguments. The flag
 * decides whether the tapped row is read as an average-of-5 or a mean-of-3 model, and that model
 * fills the name, avatar, position, best, average and a comma-separated list of times.
 * ShareAttempt later reads the same flag and model to build its text, so it relies on
 * OnNavigatedTo having set them together.
 */
using Elmezo.Helpers;
using Elmezo.Model;
using Prism.Commands;
using Prism.Navigation;
using Syncfusion.SfDataGrid.XForms;
using System;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;

namespace Elmezo.ViewModels
{
    public class PlayerAttemptsPopUpPageViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;

        /// <summary>
        /// Kept so the tapped row can be read; only its RowData is used.
        /// </summary>
        private GridTappedEventArgs _gridTappedArgs;
        public GridTappedEventArgs GridTappedArgs
        {
            get => _gridTappedArgs;
            set
            {
                if (Equals(_gridTappedArgs, value))
                {
                    return;
                }

                _gridTappedArgs = value;
                OnPropertyChanged();
            }
        }

        private PlayerAo5Model _playerAo5Model;
        public PlayerAo5Model PlayerAo5Model
        {
            get => _playerAo5Model;
            set
            {
                if (Equals(_playerAo5Model, value))
                {
                    return;
                }

                _playerAo5Model = value;
                OnPropertyChanged();
            }
        }

        private PlayerMo3Model _playerMo3Model;
        public PlayerMo3Model PlayerMo3Model
        {
            get => _playerMo3Model;
            set
            {
                if (Equals(_playerMo3Model, value))
                {
                    return;
                }

                _playerMo3Model = value;
                OnPropertyChanged();
            }
        }

        private string _puzzle;
        public string Puzzle
        {
            get => _puzzle;
            set
            {
                if (string.Equals(_puzzle, value, StringComparison.Ordinal))
                {
                    return;
                }

                _puzzle = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Attempt times joined with ", ", e.g. three results give "a, b, c" with no trailing
        /// separator.
        /// </summary>
        private string _times;
        public string Times
        {
            get => _times;
            set
            {
                if (string.Equals(_times, value, StringComparison.Ordinal))
                {
                    return;
                }

                _times = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Chooses which of the two row models is used, both when loading and when sharing.
        /// </summary>
        private bool _isAverageOf5;
        public bool IsAverageOf5
        {
            get => _isAverageOf5;
            set
            {
                if (value.Equals(_isAverageOf5))
                {
                    return;
                }

                _isAverageOf5 = value;
                OnPropertyChanged();
            }
        }

        private string _playerName;
        public string PlayerName
        {
            get => _playerName;
            set
            {
                if (string.Equals(_playerName, value, StringComparison.Ordinal))
                {
                    return;
                }

                _playerName = value;
                OnPropertyChanged();
            }
        }

        private string _avatarImage;
        public string AvatarImage
        {
            get => _avatarImage;
            set
            {
                if (string.Equals(_avatarImage, value, StringComparison.Ordinal))
                {
                    return;
                }

                _avatarImage = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Rank shown with a leading #, e.g. Position 2 becomes "#2".
        /// </summary>
        private string _playerPosition;
        public string PlayerPosition
        {
            get => _playerPosition;
            set
            {
                if (string.Equals(_playerPosition, value, StringComparison.Ordinal))
                {
                    return;
                }

                _playerPosition = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Zero when the row model has no best solve.
        /// </summary>
        private TimeSpan _bestSolve;
        public TimeSpan BestSolve
        {
            get => _bestSolve;
            set
            {
                if (TimeSpan.Equals(_bestSolve, value))
                {
                    return;
                }

                _bestSolve = value;
                OnPropertyChanged();
            }
        }

        private TimeSpan _average;
        public TimeSpan Average
        {
            get => _average;
            set
            {
                if (TimeSpan.Equals(_average, value))
                {
                    return;
                }

                _average = value;
                OnPropertyChanged();
            }
        }

        public ICommand ShareAttemptCommand => new DelegateCommand(async () =>
        {
            await ShareAttempt();
        });

        public PlayerAttemptsPopUpPageViewModel(INavigationService navigationService)
            :base(navigationService)
        {
            _navigationService = navigationService;
        }

        #region -- Overrides --
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("Puzzle"))
            {
                // Kept as the raw event code; ShareAttempt converts it to an event name.
                Puzzle = parameters["Puzzle"].ToString();
            }

            // Read before the grid arguments below, because the flag decides how the row is cast;
            // if the key is absent the flag keeps its previous value, false at first.
            if (parameters.ContainsKey("IsAverageOf5"))
            {
                // The value goes through ToString, so a bool or the text "True"/"False" in any
                // case parses; other text throws FormatException, and this line is outside the try
                // below.
                IsAverageOf5 = bool.Parse(parameters["IsAverageOf5"].ToString());
            }

            if (parameters.ContainsKey("GridTappedEventArgs"))
            {
                try
                {
                    GridTappedArgs = (parameters["GridTappedEventArgs"] as GridTappedEventArgs);

                    var attemptsText = new StringBuilder();

                    if (IsAverageOf5)
                    {
                        // A row of the other type gives null here, and reading its attempts then
                        // throws into the catch below, leaving the display properties unset.
                        PlayerAo5Model = GridTappedArgs.RowData as PlayerAo5Model;

                        var playerAttemptsCount = PlayerAo5Model.PlayerAttempts.Count;
                        // Counts appended items so a separator follows every item but the last;
                        // with three attempts, two separators are written.
                        var counter = 0;

                        foreach (var item in PlayerAo5Model.PlayerAttempts)
                        {
                            attemptsText.Append(item.ResultTimeSpan.ConvertToString());

                            counter++;

                            if (counter != playerAttemptsCount)
                            {
                                attemptsText.Append(", ");
                            }
                        }

                        PlayerName = PlayerAo5Model.PlayerName;
                        AvatarImage = PlayerAo5Model.AvatarImage;
                        // A missing best solve is shown as zero.
                        BestSolve = PlayerAo5Model.BestSolve ?? TimeSpan.Zero;
                        Average = PlayerAo5Model.Average;
                        PlayerPosition = $"#{PlayerAo5Model.Position}";
                    }
                    else
                    {
                        // Same steps as the branch above, for the mean-of-3 row type.
                        PlayerMo3Model = GridTappedArgs.RowData as PlayerMo3Model;

                        var playerAttemptsCount = PlayerMo3Model.PlayerAttempts.Count;
                        var counter = 0;

                        foreach (var item in PlayerMo3Model.PlayerAttempts)
                        {
                            attemptsText.Append(item.ResultTimeSpan.ConvertToString());

                            counter++;

                            if (counter != playerAttemptsCount)
                            {
                                attemptsText.Append(", ");
                            }
                        }

                        PlayerName = PlayerMo3Model.PlayerName;
                        AvatarImage = PlayerMo3Model.AvatarImage;
                        BestSolve = PlayerMo3Model.BestSolve ?? TimeSpan.Zero;
                        Average = PlayerMo3Model.Average;
                        PlayerPosition = $"#{PlayerMo3Model.Position}";
                    }

                    // Reached only when the whole branch ran without an exception; otherwise Times
                    // keeps its earlier value.
                    Times = attemptsText.ToString();
                }
                catch (Exception)
                {

                }
            }
        }
        #endregion

        /// <summary>
        /// Builds a header, the event name with the format, average and best, then one line per
        /// attempt in the model's order.
        /// </summary>
        private async Task ShareAttempt()
        {
            StringBuilder stringBuilder = new StringBuilder();

            if (IsAverageOf5)
            {
                stringBuilder.Append("Generated by Kyubr - Online Speedcubing and Racing App \n\n");
                stringBuilder.Append("Player: " + PlayerAo5Model.PlayerName + "\n\n");
                // ConvertToEventName turns the stored code into the event's name for the shared
                // text.
                stringBuilder.Append(Puzzle.ConvertToEventName() + " - Average of 5 \n");
                stringBuilder.Append("Average: " + Average.ConvertToString() + " \n");
                stringBuilder.Append("Best: " + BestSolve.ConvertToString() + " \n\n");                

                foreach (var item in PlayerAo5Model.PlayerAttempts)
                {
                    // Each line is the attempt number, its formatted time and its scramble, e.g.
                    // "3. <time> - <scramble>".
                    stringBuilder.Append($"{item.AttemptNumber}. {item.ResultTimeSpan.ConvertToString()} - {item.Scramble}\n");
                }
            }
            else
            {
                stringBuilder.Append("Generated by Kyubr - Online Speedcubing and Racing App \n\n");
                stringBuilder.Append("Player: " + PlayerMo3Model.PlayerName + "\n\n");
                stringBuilder.Append(Puzzle.ConvertToEventName() + " - Mean of 3 \n");
                stringBuilder.Append("Average: " + Average.ConvertToString() + " \n");
                stringBuilder.Append("Best: " + BestSolve.ConvertToString() + " \n\n");

                foreach (var item in PlayerMo3Model.PlayerAttempts)
                {
                    stringBuilder.Append($"{item.AttemptNumber}. {item.ResultTimeSpan.ConvertToString()} - {item.Scramble}\n");
                }
            }

            // Hands the text to the platform share sheet through Xamarin.Essentials.
            await Share.RequestAsync(new ShareTextRequest
            {
                Text = stringBuilder.ToString()
            });
        }
    }
}
