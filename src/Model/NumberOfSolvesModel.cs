/*
 * Selectable option holding a title, a solve count and whether it is chosen.
 */
using System.ComponentModel;
using System.Reactive.Linq;

namespace Elmezo.Model
{
    public class NumberOfSolvesModel : INotifyPropertyChanged
    {
        public string Title { get; set; }

        public int NumberOfSolves { get; set; }

        public bool IsSelected { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
