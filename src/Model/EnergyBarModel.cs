/*
 * Holds one bar's Xamarin.Forms color, set through the only constructor.
 */
using System.ComponentModel;
using System.Reactive.Linq;
using Xamarin.Forms;

namespace Elmezo.Model
{
    public class EnergyBarModel : INotifyPropertyChanged
    {
        public Color BarColor { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public EnergyBarModel(Color barColor)
        {
            BarColor = barColor;
        }
    }
}
