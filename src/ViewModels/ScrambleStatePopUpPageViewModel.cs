/*
 * Popup view model that shows a puzzle scramble and lets the user switch between 3D and flat
 * views. Puzzle, Scramble and View are all read in Initialize from navigation parameters, each
 * only if its key is present. Missing keys leave Puzzle and Scramble null and View at the enum's
 * default value. The two view commands only set View, whose setter also raises the change for
 * Is3DSelected.
 */
using System;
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
    public class ScrambleStatePopUpPageViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;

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
                // Is3DSelected is computed from View, so its notification is raised here.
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
            get => new DelegateCommand(() => View = PuzzleViewEnum.ThreeDimension);
        }

        public ICommand View2DCommand
        {
            get => new DelegateCommand(() => View = PuzzleViewEnum.Flat);
        }

        public ScrambleStatePopUpPageViewModel(
            INavigationService navigationService)
            : base(navigationService)
        {}

        public override void OnNavigatedFrom(INavigationParameters parameters)
        { }

        /// <summary>
        /// All parameters are read in Initialize; OnNavigatedTo below does nothing.
        /// </summary>
        public override void Initialize(INavigationParameters parameters)
        {
            if (parameters.ContainsKey(nameof(Puzzle)))
                Puzzle = parameters[nameof(Puzzle)].ToString();

            if (parameters.ContainsKey(nameof(Scramble)))
                Scramble = parameters[nameof(Scramble)].ToString();

            if (parameters.ContainsKey(nameof(View)))
                View = (PuzzleViewEnum)Enum.Parse(typeof(PuzzleViewEnum), parameters[nameof(View)].ToString());
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        { }
    }
}
