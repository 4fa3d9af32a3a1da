/*
 * Builds the visual tree for one player row in the results list and returns it as an untyped
 * object. Each call creates a new padded stack holding a rounded card, and inside the card a
 * five-column grid. The grid's labels and avatar get their values by binding to properties of
 * PlayerAo5Model by name, so they fill in once a matching binding context is set on the returned
 * view. Font sizes and colours are read from the application-wide resource dictionary when the
 * tree is built, not per bound item.
 */
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Elmezo.Model;
using Elmezo.ViewModels;
using Prism.Navigation;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elmezo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResultsPage : ContentPage
    {
        private sealed class PlayerRowTemplate
        {
            internal object LoadDataTemplate()
            {
                var root = new StackLayout { Padding = new Thickness(20, 10) };

                var card = new Frame
                {
                    Padding = new Thickness(5),
                    CornerRadius = 10f,
                    HasShadow = false,
                    HeightRequest = 60
                };
                // The Frame's own shadow is turned off, so the black shadow with a 2-unit downward
                // offset and 4-unit radius comes from the toolkit's attached shadow properties.
                card.SetValue(ShadowEffect.ColorProperty, Color.Black);
                card.SetValue(ShadowEffect.OffsetYProperty, 2d);
                card.SetValue(ShadowEffect.RadiusProperty, 4d);

                // The first two columns are fixed at 20 and 40 units; the 40 matches the avatar's
                // 40x40 request. The star column takes whatever width the two Auto columns for
                // best and average leave over.
                var grid = new Grid
                {
                    Padding = new Thickness(10),
                    ColumnSpacing = 20,
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition { Width = new GridLength(20) },
                        new ColumnDefinition { Width = new GridLength(40) },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Auto }
                    }
                };

                var positionLabel = new Label
                {
                    FontFamily = "MontserratSemiBold",
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                // No column is set here, so the position label stays in column 0, the 20-unit
                // column.
                positionLabel.SetBinding(Label.TextProperty, nameof(PlayerAo5Model.Position));
                grid.Children.Add(positionLabel);

                // The same placeholder image is shown while the bound source loads and when
                // loading fails.
                var avatar = new CachedImage
                {
                    ErrorPlaceholder = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("userplaceholder.png"),
                    LoadingPlaceholder = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("userplaceholder.png"),
                    HeightRequest = 40,
                    WidthRequest = 40,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(avatar, 1);
                avatar.SetBinding(CachedImage.SourceProperty, nameof(PlayerAo5Model.AvatarImage));
                // The circle crop applies to the 40x40 image, so the avatar shows as a round
                // picture.
                avatar.Transformations.Add(new CircleTransformation());
                grid.Children.Add(avatar);

                var nameLabel = new Label
                {
                    FontFamily = "MontserratSemiBold",
                    FontSize = (double)Resource("FontSizeCaption"),
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalOptions = LayoutOptions.Center
                };
                // The name sits in the star column, which shrinks when the Auto columns need more
                // room, so long names are cut off with an ellipsis at the end.
                Grid.SetColumn(nameLabel, 2);
                nameLabel.SetBinding(Label.TextProperty, nameof(PlayerAo5Model.PlayerName));
                grid.Children.Add(nameLabel);

                var bestLabel = new Label
                {
                    FontFamily = "MontserratSemiBold",
                    FontSize = (double)Resource("FontSizeCaption"),
                    TextColor = (Color)Resource("ColorGrayBackground"),
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(bestLabel, 3);
                bestLabel.SetBinding(Label.TextProperty, nameof(PlayerAo5Model.Best));
                grid.Children.Add(bestLabel);

                var averageLabel = new Label
                {
                    FontFamily = "MontserratBold",
                    FontSize = (double)Resource("FontSizeCaption"),
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = (Color)Resource("ColorGray"),
                    VerticalOptions = LayoutOptions.Center
                };
                // The average is drawn in bold and centred in the last Auto column, which sizes
                // itself to the text.
                Grid.SetColumn(averageLabel, 4);
                averageLabel.SetBinding(Label.TextProperty, nameof(PlayerAo5Model.Ave));
                grid.Children.Add(averageLabel);

                card.Content = grid;
                root.Children.Add(card);
                return root;
            }

            /// <summary>
            /// Looks up a key in the current application's resource dictionary. The callers' casts
            /// require the entry to hold a double for font sizes and a Color for colours.
            /// </summary>
            private static object Resource(string key)
            {
                return Application.Current.Resources[key];
            }
        }
    }
}
