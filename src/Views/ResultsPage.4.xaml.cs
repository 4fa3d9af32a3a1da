using Elmezo.Common;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elmezo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResultsPage : ContentPage
    {
        public ResultsPage()
        {
            InitializeComponent();

            BindingContext = new ViewModels.ResultsPageViewModel();
        }

        /// <summary>
        /// Builds one result card. The bindings expect each row object to have Position,
        /// AvatarImage, PlayerName, Best and Ave properties.
        /// </summary>
        private object LoadResultRowTemplate()
        {
            var positionLabel = new Label
            {
                FontFamily = "MontserratSemiBold",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            positionLabel.SetBinding(Label.TextProperty, "Position");

            var avatarImage = new CachedImage
            {
                ErrorPlaceholder = "userplaceholder.png",
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.Start,
                LoadingPlaceholder = "userplaceholder.png",
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 40
            };
            avatarImage.SetBinding(CachedImage.SourceProperty, "AvatarImage");
            // CircleTransformation crops the loaded bitmap into a circle. The same placeholder is
            // shown while loading and on failure, so a broken or missing avatar still fills the
            // 40x40 slot.
            avatarImage.Transformations.Add(new CircleTransformation());
            Grid.SetColumn(avatarImage, 1);

            var nameLabel = new Label
            {
                FontFamily = "MontserratSemiBold",
                FontSize = GetStaticResource<double>("FontSizeCaption"),
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalOptions = LayoutOptions.Center
            };
            nameLabel.SetBinding(Label.TextProperty, "PlayerName");
            Grid.SetColumn(nameLabel, 2);

            var bestLabel = new Label
            {
                FontFamily = "MontserratSemiBold",
                FontSize = GetStaticResource<double>("FontSizeCaption"),
                TextColor = GetStaticResource<Color>("ColorGrayBackground"),
                VerticalOptions = LayoutOptions.Center
            };
            bestLabel.SetBinding(Label.TextProperty, "Best");
            Grid.SetColumn(bestLabel, 3);

            var averageLabel = new Label
            {
                FontFamily = "MontserratBold",
                FontSize = GetStaticResource<double>("FontSizeCaption"),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = GetStaticResource<Color>("ColorGray"),
                VerticalOptions = LayoutOptions.Center
            };
            averageLabel.SetBinding(Label.TextProperty, "Ave");
            Grid.SetColumn(averageLabel, 4);

            // Five columns: position (20), avatar (40), name taking the leftover width, then best
            // and average sized to their text. The name column truncates at the tail, so a long
            // name never pushes the times off the card.
            var grid = new Grid
            {
                Padding = 10,
                ColumnSpacing = 20,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(20) },
                    new ColumnDefinition { Width = new GridLength(40) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            grid.Children.Add(positionLabel);
            grid.Children.Add(avatarImage);
            grid.Children.Add(nameLabel);
            grid.Children.Add(bestLabel);
            grid.Children.Add(averageLabel);

            // A HeightRequest of 60 leaves room for the 40-unit avatar plus the grid padding of 10
            // on each side.
            var frame = new Frame
            {
                Padding = 5,
                CornerRadius = 10,
                HasShadow = false,
                HeightRequest = 60,
                Content = grid
            };
            // The shadow comes from the toolkit's ShadowEffect attached properties, so the Frame's
            // own HasShadow stays false to avoid drawing two shadows.
            frame.SetValue(ShadowEffect.ColorProperty, Color.Black);
            frame.SetValue(ShadowEffect.OffsetYProperty, 2d);
            frame.SetValue(ShadowEffect.RadiusProperty, 4d);

            var layout = new StackLayout
            {
                Padding = new Thickness(20, 10)
            };
            layout.Children.Add(frame);

            return layout;
        }

        /// <summary>
        /// Looks up the key in this page's own resources first, then in the application's. The cast
        /// throws if the stored value is not a T, and the application indexer throws if the key is
        /// in neither dictionary.
        /// </summary>
        private T GetStaticResource<T>(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (T)value;

            return (T)Application.Current.Resources[key];
        }
    }
}
