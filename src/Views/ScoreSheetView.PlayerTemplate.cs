/*
 * Builds, in code, the cell that the players strip shows for each player: a fixed-height grid with
 * a role badge row, a round avatar with a status animation laid over it, the nickname and the raw
 * status text. Each cell's controls bind to its own player item, while the kick badge's visibility
 * and command also read the app user's current player and a command from a binding context reached
 * through thisView. Colours, font sizes and icon glyphs come from FindResource, which tries this
 * view's resources before the application's.
 */
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Elmezo.CustomControls;
using Elmezo.Entity;
using Elmezo.ViewModels;
using Lottie.Forms;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elmezo.Views
{
    using DataTemplate = Xamarin.Forms.DataTemplate;

    public partial class ScoreSheetView : ContentView
    {
        /// <summary>
        /// The players strip's item template (ScoreSheetView.xaml): one LoadPlayerTemplate cell per player.
        /// </summary>
        public DataTemplate PlayerTemplate => new DataTemplate(LoadPlayerTemplate);

        /// <summary>
        /// Called by the DataTemplate each time it creates a cell, so every player gets a fresh
        /// tree of controls and triggers; nothing is shared between cells except looked-up
        /// resources.
        /// </summary>
        private View LoadPlayerTemplate()
        {
            // Rows are 15, 60, 20 and 20 units tall, so each cell is 115 high and 80 wide; row 0
            // holds both badges, row 1 the avatar, row 2 the nickname, row 3 the status.
            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = 15 },
                    new RowDefinition { Height = 60 },
                    new RowDefinition { Height = 20 },
                    new RowDefinition { Height = 20 }
                },
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 80
            };

            // Kick badge, hidden until the triggers below make it visible; tapping it sends this
            // player to the kick command.
            var kickFrame = new Frame
            {
                Padding = new Thickness(0),
                BackgroundColor = (Color)FindResource("RoyalBlueSecondary"),
                CornerRadius = 8,
                HasShadow = false,
                HeightRequest = 20,
                HorizontalOptions = LayoutOptions.Center,
                IsVisible = false,
                Opacity = 0.7,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 40
            };
            Grid.SetRow(kickFrame, 0);

            // Shows the badge only when both hold: the app user's current player, read through
            // four Parent steps from thisView, has role "Host", and this cell's player has role
            // "Joiner".
            var hostSeesJoinerTrigger = new MultiTrigger(typeof(Frame));
            hostSeesJoinerTrigger.Conditions.Add(new BindingCondition
            {
                Binding = new Binding("Parent.Parent.Parent.Parent.BindingContext.CurrentAppUser.CurrentPlayer.PlayerRole", source: thisView),
                Value = "Host"
            });
            hostSeesJoinerTrigger.Conditions.Add(new BindingCondition
            {
                Binding = new Binding("PlayerRole"),
                Value = "Joiner"
            });
            hostSeesJoinerTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            kickFrame.Triggers.Add(hostSeesJoinerTrigger);

            // Hides the badge when this cell's Id matches the app user's current player Id, so
            // this trigger targets the user's own cell.
            var currentPlayerTrigger = new DataTrigger(typeof(Frame))
            {
                Binding = new Binding("Id"),
                Value = new Binding("Parent.Parent.Parent.Parent.BindingContext.CurrentAppUser.CurrentPlayer.Id", source: thisView)
            };
            currentPlayerTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            kickFrame.Triggers.Add(currentPlayerTrigger);

            // TargetNullValue turns a null PlayerRole into "", so a player with no role and one
            // with an empty role both hide the badge.
            var noRoleTrigger = new DataTrigger(typeof(Frame))
            {
                Binding = new Binding("PlayerRole") { TargetNullValue = "" },
                Value = ""
            };
            noRoleTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            kickFrame.Triggers.Add(noRoleTrigger);

            // The command comes from the outer binding context, and "." passes this cell's whole
            // player item as the parameter.
            var kickTap = new TapGestureRecognizer();
            kickTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("Parent.Parent.Parent.Parent.BindingContext.KickPlayerCommand", source: thisView));
            kickTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            kickFrame.GestureRecognizers.Add(kickTap);

            kickFrame.Content = new FontAwesomeIcon
            {
                FontSize = (double)FindResource("FontSizeCaption"),
                HorizontalTextAlignment = TextAlignment.Center,
                Text = (string)FindResource("fa-times"),
                TextColor = (Color)FindResource("AccentColor"),
                VerticalTextAlignment = TextAlignment.Center
            };
            grid.Children.Add(kickFrame);

            // Crown badge for the host; it shares row 0 with the kick badge, but they can never
            // both show, because one needs role "Host" and the other "Joiner".
            var crownFrame = new Frame
            {
                Padding = new Thickness(0),
                BackgroundColor = Color.FromHex("#CB99C9"),
                CornerRadius = 8,
                HeightRequest = 15,
                HorizontalOptions = LayoutOptions.Center,
                IsVisible = false,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 15
            };
            Grid.SetRow(crownFrame, 0);

            var hostTrigger = new DataTrigger(typeof(Frame))
            {
                Binding = new Binding("PlayerRole"),
                Value = "Host"
            };
            hostTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            crownFrame.Triggers.Add(hostTrigger);

            crownFrame.Content = new FontAwesomeIcon
            {
                FontSize = (double)FindResource("FontSizeMicro"),
                HorizontalOptions = LayoutOptions.Center,
                Text = (string)FindResource("fa-crown"),
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            grid.Children.Add(crownFrame);

            // Single-cell grid so the status animation can sit on top of the avatar.
            var avatarGrid = new Grid
            {
                Padding = new Thickness(5),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(avatarGrid, 1);

            // The same placeholder image is shown while the avatar loads and when loading fails.
            var avatar = new CachedImage
            {
                ErrorPlaceholder = "userplaceholder.png",
                HeightRequest = 100,
                HorizontalOptions = LayoutOptions.Center,
                LoadingPlaceholder = "userplaceholder.png",
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 100
            };
            avatar.SetBinding(CachedImage.SourceProperty, new Binding("Avatar"));
            // Crops the loaded image to a circle.
            avatar.Transformations.Add(new CircleTransformation());
            avatarGrid.Children.Add(avatar);

            // Added after the avatar, so it draws over it; TranslationY shifts it 20 units down
            // from the avatar's centre.
            var statusAnimation = new AnimationView
            {
                AnimationSource = AnimationSource.EmbeddedResource,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RepeatMode = RepeatMode.Infinite,
                TranslationY = 20,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // For "NotReady" and "Ready" the animation is hidden; any status without a trigger
            // keeps it visible with no animation set.
            var notReadyTrigger = new DataTrigger(typeof(AnimationView))
            {
                Binding = new Binding("PlayerStatus"),
                Value = "NotReady"
            };
            notReadyTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            statusAnimation.Triggers.Add(notReadyTrigger);

            var readyTrigger = new DataTrigger(typeof(AnimationView))
            {
                Binding = new Binding("PlayerStatus"),
                Value = "Ready"
            };
            readyTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            statusAnimation.Triggers.Add(readyTrigger);

            var scramblingTrigger = new DataTrigger(typeof(AnimationView))
            {
                Binding = new Binding("PlayerStatus"),
                Value = "Scrambling"
            };
            // Each active status picks an embedded Lottie JSON resource by its path.
            scramblingTrigger.Setters.Add(new Setter { Property = AnimationView.AnimationProperty, Value = "Resources.scrambling.json" });
            statusAnimation.Triggers.Add(scramblingTrigger);

            var solvingTrigger = new DataTrigger(typeof(AnimationView))
            {
                Binding = new Binding("PlayerStatus"),
                Value = "Solving"
            };
            solvingTrigger.Setters.Add(new Setter { Property = AnimationView.AnimationProperty, Value = "Resources.solving.json" });
            statusAnimation.Triggers.Add(solvingTrigger);

            var doneTrigger = new DataTrigger(typeof(AnimationView))
            {
                Binding = new Binding("PlayerStatus"),
                Value = "Done"
            };
            doneTrigger.Setters.Add(new Setter { Property = AnimationView.AnimationProperty, Value = "Resources.done.json" });
            // Replaces the Infinite repeat mode set above with Restart while the status is "Done".
            doneTrigger.Setters.Add(new Setter { Property = AnimationView.RepeatModeProperty, Value = RepeatMode.Restart });
            statusAnimation.Triggers.Add(doneTrigger);

            avatarGrid.Children.Add(statusAnimation);
            grid.Children.Add(avatarGrid);

            var nicknameLabel = new Label
            {
                FontFamily = "MontserratSemiBold",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(nicknameLabel, 2);
            nicknameLabel.SetBinding(Label.TextProperty, new Binding("Nickname"));
            grid.Children.Add(nicknameLabel);

            var statusLabel = new Label
            {
                FontSize = (double)FindResource("FontSizeMicro"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(statusLabel, 3);
            // Shows the PlayerStatus value as it is, e.g. "Scrambling", with no converter.
            statusLabel.SetBinding(Label.TextProperty, new Binding("PlayerStatus"));
            grid.Children.Add(statusLabel);

            return grid;
        }

        /// <summary>
        /// Resolves a style key used while building a cell: this view's own resources first, then
        /// the application's.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // Falls back to the application dictionary, whose indexer throws if the key is missing
            // there too; callers cast the result straight to Color, double or string, so a wrongly
            // typed entry also throws.
            return Application.Current.Resources[key];
        }
    }
}
