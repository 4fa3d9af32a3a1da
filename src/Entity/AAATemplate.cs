/*
 * Empty class that implements INotifyPropertyChanged, declaring only its event.
 */
using System.ComponentModel;

namespace Elmezo.Entity
{
    public class AAATemplate : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
