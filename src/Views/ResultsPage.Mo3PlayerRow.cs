/*
 * Builds the row template for a player results list: each row is a one-row, five-column grid
 * showing position, avatar, name, best and average. Each control is bound by property name to
 * PlayerMo3Model, so the values come from whatever item the row receives as its binding context.
 */
using Elmezo.Model;
using Elmezo.ViewModels;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;
using static System.Runtime.CompilerServices.RuntimeHelpers;

namespace Elmezo.Views
{
    using DataTemplate = Xamarin.Forms.DataTemplate;

    /// <summary>
    /// Pageutilisé pour afficher le résultat 
    /// </summary>
    public partial class ResultsPage : ContentPage
    {
        private DataTemplate CreatePlayerResultTemplate()
        {
            // The factory lambda runs once per row the template creates, so each row gets its own
            // labels, image and grid.
            return new DataTemplate(() =>
            {
                var positionLabel = new Label { VerticalOptions = LayoutOptions.Center };
                positionLabel.SetBinding(Label.TextProperty, nameof(PlayerMo3Model.Position));

                // The fixed 40x40 size keeps the avatar column the same width in every row, even
                // though each row sizes its Auto columns on its own.
                var avatarImage = new Image { WidthRequest = 40, HeightRequest = 40, VerticalOptions = LayoutOptions.Center };
                avatarImage.SetBinding(Image.SourceProperty, nameof(PlayerMo3Model.AvatarImage));

                var playerNameLabel = new Label { VerticalOptions = LayoutOptions.Center };
                playerNameLabel.SetBinding(Label.TextProperty, nameof(PlayerMo3Model.PlayerName));

                var bestLabel = new Label { VerticalOptions = LayoutOptions.Center };
                bestLabel.SetBinding(Label.TextProperty, nameof(PlayerMo3Model.Best));

                var aveLabel = new Label { VerticalOptions = LayoutOptions.Center };
                aveLabel.SetBinding(Label.TextProperty, nameof(PlayerMo3Model.Ave));

                // Only the third column is Star, so the name takes the leftover width and pushes
                // best and average to the right edge.
                var grid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Auto }
                    }
                };
                // Arguments are column then row; every control sits in row 0, in the column order
                // defined above.
                grid.Children.Add(positionLabel, 0, 0);
                grid.Children.Add(avatarImage, 1, 0);
                grid.Children.Add(playerNameLabel, 2, 0);
                grid.Children.Add(bestLabel, 3, 0);
                grid.Children.Add(aveLabel, 4, 0);
                return grid;
            });
        }
    }
}
