/*
 * Country entry with a name and a code, from which the image file name is derived.
 */
using System;
using System.ComponentModel;
using System.Reactive.Linq;

namespace Elmezo.Model
{
    public class CountryModel : INotifyPropertyChanged
    {
        public CountryModel()
        {
        }

        public string name { get; set; }

        public string code { get; set; }

        public string image
        {
            get
            {
                // The code must not be null, or ToLower throws; for example, "US" gives "us.png".
                return code.ToLower() + ".png";
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

}
