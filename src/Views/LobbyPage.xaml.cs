/*
 * Builds the card shown for each player in the lobby's playersLayout and installs it as that
 * layout's item template when the page is constructed. Each card is a frame holding two overlaid
 * layers: one shows the player's avatar, nickname, status, a host badge and a kick button, and the
 * other shows a dashed placeholder with a plus sign. Triggers bound to the item's PlayerRole
 * decide which layer and badges appear, so an item whose role is null or empty is drawn as an open
 * slot. Colours, font sizes and icon glyphs come from the page's resources, falling back to the
 * application's.
 */
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Elmezo.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace Elmezo.Views
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class LobbyPage : ContentPage
    {
        public LobbyPage()
        {
            InitializeComponent();
            // The template is built from a factory, so LoadPlayerTemplate runs once per item and
            // each player gets its own view tree. This call must come after InitializeComponent,
            // because playersLayout is created there.
            BindableLayout.SetItemTemplate(playersLayout, new Xamarin.Forms.DataTemplate(LoadPlayerTemplate));
        }

        /// <summary>
        /// Resources defined on the page take precedence. Otherwise the application dictionary's
        /// indexer is used, and it throws if the key is in neither dictionary. Callers cast the
        /// result directly, so a resource of the wrong type fails with an invalid cast.
        /// </summary>
        private object FindTemplateResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private object LoadPlayerTemplate()
        {
            var playerView = new Frame
            {
                Margin = new Thickness(2, 5),
                Padding = new Thickness(0),
                BorderColor = (Color)FindTemplateResource("RoyalBlueSecondary"),
                CornerRadius = 10f,
                HasShadow = false,
                HeightRequest = 120d,
                VerticalOptions = LayoutOptions.Start
            };
            // A relative basis of 0.5 makes each card take half of the parent FlexLayout's
            // main-axis size.
            FlexLayout.SetBasis(playerView, new FlexBasis(0.5f, true));

            // The grid has no row or column definitions, so every child sits in the same single
            // cell. Children added later draw on top of earlier ones, which lets the empty-slot
            // layer cover the player layer.
            var layersGrid = new Grid();

            // Row 0 is fixed at 25 units and holds the host badge in column 0 and the kick button
            // in column 2. Rows 1 to 3 hold the avatar, nickname and status, each spanning all
            // three columns.
            var PlayerGrid = new Grid
            {
                StyleId = "PlayerGrid",
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(25) },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                RowSpacing = 0d
            };

            // The host badge stays hidden unless the trigger below matches. It gets no Grid.SetRow
            // or SetColumn call, so it takes the default cell, row 0 column 0.
            var HostRoleLayout = new StackLayout
            {
                IsVisible = false,
                Orientation = StackOrientation.Horizontal
            };
            // Only an exact PlayerRole of "Host" shows the badge; any other value, null included,
            // leaves it hidden.
            HostRoleLayout.Triggers.Add(new DataTrigger(typeof(StackLayout))
            {
                Binding = new Binding("PlayerRole"),
                Value = "Host",
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = true } }
            });

            var hostRoleFrame = new Frame
            {
                Margin = new Thickness(5, 5, 0, 0),
                Padding = new Thickness(0),
                BackgroundColor = Color.FromRgb(203, 153, 201),
                CornerRadius = 10f,
                HasShadow = false,
                HeightRequest = 20d,
                WidthRequest = 20d
            };
            var xfaHostRoleIcon = new FontAwesomeIcon
            {
                FontSize = (double)FindTemplateResource("FontSizeCaption"),
                HorizontalTextAlignment = TextAlignment.Center,
                Text = (string)FindTemplateResource("fa-crown"),
                TextColor = (Color)FindTemplateResource("AccentColor"),
                VerticalTextAlignment = TextAlignment.Center
            };
            hostRoleFrame.Content = xfaHostRoleIcon;
            HostRoleLayout.Children.Add(hostRoleFrame);

            var HostRoleLabel = new Label
            {
                FontFamily = "MontserratSemiBold",
                FontSize = (double)FindTemplateResource("FontSizeCaption"),
                HorizontalTextAlignment = TextAlignment.Start,
                Text = "Host",
                VerticalTextAlignment = TextAlignment.Center
            };
            HostRoleLayout.Children.Add(HostRoleLabel);
            PlayerGrid.Children.Add(HostRoleLayout);

            var kickPlayerFrame = new Frame
            {
                Margin = new Thickness(0, 5, 5, 0),
                Padding = new Thickness(0),
                BackgroundColor = (Color)FindTemplateResource("RoyalBlueSecondary"),
                CornerRadius = 10f,
                HasShadow = false,
                HeightRequest = 20d,
                IsVisible = false,
                Opacity = 0.7d,
                WidthRequest = 20d
            };
            Grid.SetColumn(kickPlayerFrame, 2);
            // The kick button appears only when both conditions hold: the signed-in user is the
            // host, and this card's player is a Joiner. For example, a host sees the button on a
            // joiner's card, while a joiner never sees it on any card.
            kickPlayerFrame.Triggers.Add(new MultiTrigger(typeof(Frame))
            {
                Conditions =
                {
                    new BindingCondition
                    {
                        // The source of this binding is the page, so the path is resolved through
                        // the page's BindingContext rather than through the card's player item.
                        Binding = new Binding("BindingContext.CurrentAppUser.CurrentPlayer.PlayerRole", source: this),
                        Value = "Host"
                    },
                    new BindingCondition
                    {
                        Binding = new Binding("PlayerRole"),
                        Value = "Joiner"
                    }
                },
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = true } }
            });
            kickPlayerFrame.Triggers.Add(new DataTrigger(typeof(Frame))
            {
                Binding = new Binding("Id"),
                Value = new Binding("BindingContext.CurrentAppUser.CurrentPlayer.Id", source: this),
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = false } }
            });
            // TargetNullValue turns a null role into "", so both a null role and an empty one
            // count as an empty slot and hide the kick button.
            kickPlayerFrame.Triggers.Add(new DataTrigger(typeof(Frame))
            {
                Binding = new Binding("PlayerRole") { TargetNullValue = "" },
                Value = "",
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = false } }
            });

            var kickTapGesture = new TapGestureRecognizer();
            // The command comes from the page's view model, and the "." binding passes the card's
            // own player item as the parameter, so the command receives the player to remove.
            kickTapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.KickPlayerCommand", source: this));
            kickTapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            kickPlayerFrame.GestureRecognizers.Add(kickTapGesture);

            var xfaKickPlayerIcon = new FontAwesomeIcon
            {
                FontSize = (double)FindTemplateResource("FontSizeCaption"),
                HorizontalTextAlignment = TextAlignment.Center,
                Text = (string)FindTemplateResource("fa-times"),
                TextColor = (Color)FindTemplateResource("AccentColor"),
                VerticalTextAlignment = TextAlignment.Center
            };
            kickPlayerFrame.Content = xfaKickPlayerIcon;
            PlayerGrid.Children.Add(kickPlayerFrame);

            // The same placeholder image is shown while the avatar loads and when it fails to
            // load. Both the width and the height are 50, so the circle crop added below yields a
            // round avatar.
            var PlayerProfileImg = new CachedImage
            {
                Aspect = Aspect.AspectFill,
                ErrorPlaceholder = "userplaceholder.png",
                HeightRequest = 50d,
                HorizontalOptions = LayoutOptions.Center,
                LoadingPlaceholder = "userplaceholder.png",
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 50d
            };
            Grid.SetRow(PlayerProfileImg, 1);
            Grid.SetColumnSpan(PlayerProfileImg, 3);
            PlayerProfileImg.SetBinding(CachedImage.SourceProperty, new Binding("Avatar"));
            PlayerProfileImg.Transformations.Add(new CircleTransformation());
            PlayerGrid.Children.Add(PlayerProfileImg);

            var lblNickname = new Label
            {
                FontFamily = "MontserratSemiBold",
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetRow(lblNickname, 2);
            Grid.SetColumnSpan(lblNickname, 3);
            lblNickname.SetBinding(Label.TextProperty, new Binding("Nickname"));
            PlayerGrid.Children.Add(lblNickname);

            var lblPlayerStatus = new Label
            {
                FontSize = (double)FindTemplateResource("FontSizeCaption"),
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetRow(lblPlayerStatus, 3);
            Grid.SetColumnSpan(lblPlayerStatus, 3);
            lblPlayerStatus.SetBinding(Label.TextProperty, new Binding("PlayerStatus"));
            PlayerGrid.Children.Add(lblPlayerStatus);
            layersGrid.Children.Add(PlayerGrid);

            // This layer becomes visible under the same null-or-empty role rule that hides the
            // kick button. Because it is added after PlayerGrid, it draws over that grid.
            var emptySlotGrid = new Grid
            {
                IsVisible = false
            };
            emptySlotGrid.Triggers.Add(new DataTrigger(typeof(Grid))
            {
                Binding = new Binding("PlayerRole") { TargetNullValue = "" },
                Value = "",
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = true } }
            });

            // Dash lengths are measured in multiples of StrokeThickness. With a thickness of 3,
            // the pattern {5, 2} gives 15-unit dashes separated by 6-unit gaps around the 50-unit
            // circle.
            var emptySlotEllipse = new Ellipse
            {
                HeightRequest = 50d,
                HorizontalOptions = LayoutOptions.Center,
                Stroke = new SolidColorBrush(Color.FromHex("#145CC8")),
                StrokeDashArray = new DoubleCollection { 5, 2 },
                StrokeThickness = 3d,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 50d
            };
            emptySlotGrid.Children.Add(emptySlotEllipse);

            // The plus glyph is centred in the same cell as the ellipse, so it sits in the middle
            // of the dashed circle.
            var emptySlotIcon = new FontAwesomeIcon
            {
                FontSize = (double)FindTemplateResource("FontSizeLarge"),
                HorizontalOptions = LayoutOptions.Center,
                Text = (string)FindTemplateResource("fa-plus"),
                TextColor = (Color)FindTemplateResource("RoyalBlueSecondary"),
                VerticalOptions = LayoutOptions.Center
            };
            emptySlotGrid.Children.Add(emptySlotIcon);
            layersGrid.Children.Add(emptySlotGrid);

            // The frame, with both layers inside it, is the root view that the item template
            // returns for each item.
            playerView.Content = layersGrid;
            return playerView;
        }
    }
}
