/*
 * Bindable title and link pair with a parameterless constructor and a PropertyChanged event.
 */
using System.ComponentModel;

namespace Elmezo.Model
{
    public class AcknowledgementModel : INotifyPropertyChanged
    {
        public string Title { get; set; }

        public string Link { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public AcknowledgementModel()
        {
        }
    }
}
