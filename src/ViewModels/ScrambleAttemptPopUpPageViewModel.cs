/*
 * Popup view model that shows one solve attempt chosen by tapping a cell in a Syncfusion data
 * grid. OnNavigatedTo reads the puzzle, the tap arguments with a frozen-column count, and the view
 * mode. It maps the tapped column to an entry in the player's attempt list and copies its
 * scramble, result time and attempt number into bindable properties. The 3D and 2D commands switch
 * View, and Is3DSelected follows from View. ShareAttempt builds a text summary from the populated
 * properties and opens the platform share sheet.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

using Elmezo.Entity;
using Elmezo.Entity.Enums;
using Elmezo.Helpers;
using Elmezo.Model;

using Prism.Commands;
using Prism.Navigation;

using Syncfusion.SfDataGrid.XForms;

using Xamarin.Essentials;

namespace Elmezo.ViewModels
{
    public class ScrambleAttemptPopUpPageViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;

        private GridTappedEventArgs _gridTappedArgs;
        public GridTappedEventArgs GridTappedArgs
        {
            get => _gridTappedArgs;
            set
            {
                if (object.Equals(_gridTappedArgs, value))
                    return;

                _gridTappedArgs = value;
                OnPropertyChanged(nameof(GridTappedArgs));
            }
        }

        private PlayerModel _playerModel;
        public PlayerModel PlayerModel
        {
            get => _playerModel;
            set
            {
                if (object.Equals(_playerModel, value))
                    return;

                _playerModel = value;
                OnPropertyChanged(nameof(PlayerModel));
            }
        }

        private TimeSpan _resultTimeSpan;
        public TimeSpan ResultTimeSpan
        {
            get => _resultTimeSpan;
            set
            {
                if (TimeSpan.Equals(_resultTimeSpan, value))
                    return;

                _resultTimeSpan = value;
                OnPropertyChanged(nameof(ResultTimeSpan));
            }
        }

        private int _attemptNumber;
        public int AttemptNumber
        {
            get => _attemptNumber;
            set
            {
                if (_attemptNumber == value)
                    return;

                _attemptNumber = value;
                OnPropertyChanged(nameof(AttemptNumber));
            }
        }

        private string _scramble;
        public string Scramble
        {
            get => _scramble;
            set
            {
                if (string.Equals(_scramble, value, StringComparison.Ordinal))
                    return;

                _scramble = value;
                OnPropertyChanged(nameof(Scramble));
            }
        }

        private string _puzzle;
        public string Puzzle
        {
            get => _puzzle;
            set
            {
                if (string.Equals(_puzzle, value, StringComparison.Ordinal))
                    return;

                _puzzle = value;
                OnPropertyChanged(nameof(Puzzle));
            }
        }

        private PuzzleViewEnum _view;
        public PuzzleViewEnum View
        {
            get => _view;
            set
            {
                if (_view == value)
                    return;

                _view = value;
                // Is3DSelected has no field of its own, so its change notification has to be
                // raised here, whenever View changes.
                OnPropertyChanged(nameof(Is3DSelected));
                OnPropertyChanged(nameof(View));
            }
        }

        public bool Is3DSelected
        {
            get => View == PuzzleViewEnum.ThreeDimension;
        }

        public ICommand View3DCommand
        {
            // Each read returns a new command that just sets View; setting the current value again
            // is ignored by the setter.
            get => new DelegateCommand(() => View = PuzzleViewEnum.ThreeDimension);
        }

        public ICommand View2DCommand
        {
            get => new DelegateCommand(() => View = PuzzleViewEnum.Flat);
        }

        public ICommand ShareAttemptCommand
        {
            get => new DelegateCommand(async () => await ShareAttempt());
        }

        public ScrambleAttemptPopUpPageViewModel(
            INavigationService navigationService)
            : base(navigationService)
        {
            _navigationService = navigationService;
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        { }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Puzzle is optional here, but ShareAttempt calls a helper on it, so sharing expects
            // it to have been passed.
            if (parameters.ContainsKey(nameof(Puzzle)))
                Puzzle = parameters[nameof(Puzzle)].ToString();

            if (parameters.ContainsKey(nameof(GridTappedEventArgs)))
            {
                // When the tap arguments are present, "FrozenColumnsCount" must be passed too. Its
                // string form is parsed with int.Parse, which throws on non-numeric text.
                var frozenColumnsCount = int.Parse(parameters["FrozenColumnsCount"].ToString());

                GridTappedArgs = parameters[nameof(GridTappedEventArgs)] as GridTappedEventArgs;

                // The tapped row's data object is expected to be a PlayerModel; the lookups below
                // read from it.
                PlayerModel = GridTappedArgs.RowData as PlayerModel;
                // Frozen columns sit before the attempt columns, so subtracting their count turns
                // a grid column into a list index. For example, ColumnIndex 5 with 2 frozen
                // columns reads PlayerAttempts[3].
                Scramble = PlayerModel.PlayerAttempts[GridTappedArgs.RowColumnIndex.ColumnIndex - frozenColumnsCount].Scramble;
                ResultTimeSpan = PlayerModel.PlayerAttempts[GridTappedArgs.RowColumnIndex.ColumnIndex - frozenColumnsCount].ResultTimeSpan;
                AttemptNumber = PlayerModel.PlayerAttempts[GridTappedArgs.RowColumnIndex.ColumnIndex - frozenColumnsCount].AttemptNumber;
            }

            if (parameters.ContainsKey(nameof(View)))
                View = (PuzzleViewEnum)Enum.Parse(typeof(PuzzleViewEnum), parameters[nameof(View)].ToString());
        }

        private async Task ShareAttempt()
        {
            // Lines are joined with "\n": header, blank line, player name, event name, blank line,
            // formatted time, scramble. The event name and time come from helper extension
            // methods.
            var shareText = $"Generated by Kyubr - Online Speedcubing and Racing App \n" +
                $"\n" +
                $"Player: {PlayerModel.PlayerName}\n" +
                $"{Puzzle.ConvertToEventName()}\n" +
                $"\n" +
                $"{ResultTimeSpan.ConvertToString()}\n" +
                $"{Scramble}";

            // Opens the platform share sheet with the text; it completes without telling which
            // target, if any, was chosen.
            await Share.RequestAsync(new ShareTextRequest
            {
                Text = shareText,
            });
        }
    }
}
