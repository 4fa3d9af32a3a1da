/*
 * Presents a fixed list of puzzle events to choose from. OnNavigatedTo rebuilds the list on each
 * visit. If a previous choice is passed under "SelectedEvent", it flags the list entry with the
 * same EventNameCode. SelectEventCommand clears every flag before flagging the tapped enabled
 * entry and storing it, or shows a coming-soon alert for a disabled one. ConfirmEventCommand sends
 * the stored choice back to the previous page under the same "SelectedEvent" key.
 */
using Acr.UserDialogs;
using Elmezo.Converters;
using Elmezo.Model;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Elmezo.ViewModels
{
    public class EventSelectionPopUpPageViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;

        private List<EventModel> _events;
        public List<EventModel> Events
        {
            get => _events;
            set
            {
                // Compares through the getter, which reads the same backing field as the other
                // properties compare directly.
                if (Equals(Events, value))
                {
                    return;
                }
                _events = value;
                OnPropertyChanged();
            }
        }

        private EventModel _selectedEvent;
        public EventModel SelectedEvent
        {
            get => _selectedEvent;
            set
            {
                if (Equals(_selectedEvent, value))
                {
                    return;
                }
                _selectedEvent = value;
                OnPropertyChanged();
            }
        }

        public ICommand ConfirmEventCommand => new DelegateCommand(async () =>
        {
            await ConfirmEvent();
        });

        /// <summary>
        /// The tapped EventModel arrives as the command parameter.
        /// </summary>
        public ICommand SelectEventCommand => new DelegateCommand<EventModel>(async (e)=> 
        {
            await SelectEvent(e);
        });

        public EventSelectionPopUpPageViewModel(INavigationService navigationService)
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
            // Runs first so the flag set below lands on a fresh list in which every entry starts
            // unselected.
            InitializeEvents();

            if (parameters.ContainsKey("SelectedEvent"))
            {
                // The passed object is kept as SelectedEvent even though it is a different
                // instance from the matching entry in the freshly built list; only that list entry
                // gets IsSelected.
                SelectedEvent = parameters["SelectedEvent"] as EventModel;
                // Matching is by EventNameCode, e.g. a passed "333oh" flags the fourth entry of
                // the list.
                Events.FirstOrDefault(e => e.EventNameCode == SelectedEvent.EventNameCode).IsSelected = true;
            }
        }
        #endregion

        public async Task ConfirmEvent()
        {
            // SelectedEvent is sent back as it stands, which is null if nothing was passed in or
            // tapped.
            var navigationParams = new NavigationParameters
            {
                { "SelectedEvent", SelectedEvent }
            };
            // GoBackAsync delivers these parameters to the page being returned to.
            await _navigationService.GoBackAsync(navigationParams);
        }

        private async Task SelectEvent(EventModel selectedEvent)
        {
            if (selectedEvent.IsEnabled)
            {
                // Clearing every entry before flagging the tapped one keeps a single visible
                // selection.
                foreach (var item in Events)
                {
                    item.IsSelected = false;
                }
                selectedEvent.IsSelected = true;
                SelectedEvent = selectedEvent;
            }
            else
            {
                // The converter turns the event code into the display name used in the alert;
                // parameter and target type are passed as null.
                var converter = new EventNameCodeToNameConverter();
                var eventName = converter.Convert(selectedEvent.EventNameCode, null, null, CultureInfo.CurrentCulture);
                await UserDialogs.Instance.AlertAsync($"Hey Kyubr, {eventName} is coming up soon!", "Coming soon", "OK");
            }
        }

        private void InitializeEvents()
        {
            // Thirteen entries in display order, each created enabled and unselected; a new list
            // replaces the old one on every navigation, so earlier flags do not carry over.
            Events = new List<EventModel>
            {
                new EventModel
                {
                    // EventNameCode is the key used both for matching a passed selection and for
                    // converting to a display name.
                    EventNameCode = "222",
                    IsSelected = false,
                    IsEnabled = true
                },
                new EventModel
                {
                    EventNameCode = "333",
                    IsSelected = false,
                    IsEnabled = true
                },
                new EventModel
                {
                    EventNameCode = "333bf",
                    IsSelected = false,
                    IsEnabled = true
                },
                new EventModel
                {
                    EventNameCode = "333oh",
                    IsSelected = false,
                    IsEnabled = true
                },
                new EventModel
                {
                    EventNameCode = "444",
                    IsSelected = false,
                    IsEnabled = true
                },
                new EventModel
                {
                    EventNameCode = "555",
                    IsSelected = false,
                    IsEnabled = true
                },
                new EventModel
                {
                    EventNameCode = "666",
                    IsSelected = false,
                    IsEnabled = true
                },
                new EventModel
                {
                    EventNameCode = "777",
                    IsSelected = false,
                    IsEnabled = true
                },
                new EventModel
                {
                    EventNameCode = "minx",
                    IsSelected = false,
                    IsEnabled = true
                },
                new EventModel
                {
                    EventNameCode = "pyram",
                    IsSelected = false,
                    IsEnabled = true
                },
                new EventModel
                {
                    EventNameCode = "skewb",
                    IsSelected = false,
                    IsEnabled = true
                },
                new EventModel
                {
                    EventNameCode = "sq1",
                    IsSelected = false,
                    IsEnabled = true
                },
                new EventModel
                {
                    EventNameCode = "clock",
                    IsSelected = false,
                    IsEnabled = true
                },
            };
        }
    }
}
