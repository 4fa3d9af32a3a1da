using System;
using Elmezo.Entity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elmezo.CustomControls
{
    /// <summary>
    ///     This class represents lobby player template
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlayerLobbyTemplate
    {
        /// <summary>
        ///     The Player property
        /// </summary>
        public static readonly BindableProperty PlayerProperty =
            BindableProperty.Create(
                nameof(Player),
                typeof(Player), 
                typeof(PlayerLobbyTemplate), 
                default(Player), 
                BindingMode.OneWay,
                propertyChanged: PlayerPropertyChanged);

        /// <summary>
        ///     Initializes a new instance of the <see cref="PlayerLobbyTemplate" /> class.
        /// </summary>
        public PlayerLobbyTemplate() {
            InitializeComponent();
        }

        /// <summary>
        ///     Sets or gets the Player value.
        /// </summary>
        public Player Player
        {
            get => (Player) GetValue(PlayerProperty);
            set {
                // Skipping equal values avoids a redundant SetValue and a second change
                // notification.
                if (Equals(Player, value)) return;
                SetValue(PlayerProperty, value);
                OnPropertyChanged(nameof(Player));
            }
        }

        /// <summary>
        /// Event of changing the player
        /// </summary>
        /// <param name="bindable"></param>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        private static void PlayerPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is PlayerLobbyTemplate customView))
                return;

            // A null player shows the vacant dashed-circle seat, without the taken seat's tint.
            if ( newValue == null )
            {
                customView.ClearValue(BackgroundColorProperty);
                customView.PlayerGrid.IsVisible = false;
                customView.PlayerVacantGrid.IsVisible = true;
                return;
            }

            if (!(newValue is Player player))
                return;

            // A player with an empty Id is ignored, so the card keeps whatever it showed before
            // rather than switching to vacant.
            if (player.Id == Guid.Empty)
                return;

            // The tint marks a taken seat; a vacant seat clears it.
            customView.BackgroundColor = Color.FromHex("e9f0fc");
            customView.PlayerGrid.IsVisible = true;
            customView.PlayerVacantGrid.IsVisible = false;
            customView.PlayerImage.Source = player.Avatar;
            customView.PlayerName.Text = player.Nickname;
            customView.PlayerStatus.Text = player.PlayerStatus;
            // The crown shows only when the role is exactly "Host"; the comparison is ordinal and
            // case-sensitive.
            customView.HostStackLayout.IsVisible = player.PlayerRole == "Host";
        }
    }
}
