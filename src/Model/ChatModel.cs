/*
 * Pairs a Chat entity with the avatar image and username shown with it, through plain
 * auto-properties and a PropertyChanged event.
 */
using System.ComponentModel;
using System.Reactive.Linq;
using Elmezo.Entity;

namespace Elmezo.Model
{
    public class ChatModel : INotifyPropertyChanged
    {
        public ChatModel()
        {
        }

        public string AvatarImage { get; set; }

        public string Username { get; set; }

        public Chat Chat { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
