/*
 * Selectable option holding a player count and whether it is chosen.
 */
using System.ComponentModel;
using System.Reactive.Linq;

namespace Elmezo.Model
{
    public class NumberOfPlayersModel : INotifyPropertyChanged
    {
        public int NumberOfPlayers { get; set; }

        public bool IsSelected { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
