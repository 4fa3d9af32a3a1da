/*
 * Describes one event by its code and picks a string replacement map from its enabled and selected
 * flags.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Reactive.Linq;
using System.Dynamic;

namespace Elmezo.Model
{
    public class EventModel : INotifyPropertyChanged
    {
        public string EventNameCode { get; set; }
        public bool IsSelected { get; set; }
        public bool IsEnabled { get; set; }

        public Dictionary<string, string> ReplaceStringMap
        {
            get
            {
                // A disabled event gets the disabled map whatever IsSelected is, and an enabled
                // but unselected event gets null.
                if(IsEnabled)
                {
                    if (IsSelected)
                    {
                        return _selectedStringMap;
                    }
                    return null;

                }
                return _disabledStringMap;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each map has the single key "000000". Callers get these instances themselves, so any
        /// change to a returned map persists.
        /// </summary>
        private Dictionary<string, string> _selectedStringMap = new Dictionary<string, string> { { "000000", "145CC8" } };
        private Dictionary<string, string> _disabledStringMap = new Dictionary<string, string> { { "000000", "D3D3D3" } };
    }
}
