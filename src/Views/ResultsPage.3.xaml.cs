using Elmezo.CustomControl;
using Elmezo.Model;
using Elmezo.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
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
            ResultsLister.ItemTapped += ResultsLister_ItemTapped;
            ResultsLister.ItemDataBound += ResultsLister_ItemDataBound;
            Appearing += ResultsPage_Appearing;
        }

        /// <summary>
        /// Subscribes on every Appearing without unsubscribing, so each return to the page adds
        /// another CollectionChanged handler.
        /// </summary>
        private void ResultsPage_Appearing(object sender, EventArgs e)
        {
            (BindingContext as ResultsViewModel).RecentResults.CollectionChanged += (d, args) =>
            {
                if (d is null)
                {
                    return;
                }

                // Resets ItemsSource to the changed collection on every change; d is the
                // RecentResults collection raising the event.
                ResultsLister.ItemsSource = (IEnumerable<PlayerAo5Model>)d;
            };
        }

        private void ResultsLister_ItemDataBound(object sender, ItemDataBoundEventArgs e)
        {
            var item = e.DataItem as PlayerAo5Model;

            if (item is PlayerAo5Model p && e.ItemView is ResultCard childCard)
            {
                // Removing before adding keeps exactly one SwapInvoked handler per card, since
                // recycled cards raise ItemDataBound again each time they are rebound.
                childCard.SwapInvoked -= ChildCard_SwapInvoked;
                childCard.SwapInvoked += ChildCard_SwapInvoked;
            }
        }

        /// <summary>
        /// Clearing the selection lets the same card be tapped again and leaves no row highlighted.
        /// </summary>
        private void ResultsLister_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }

        private async void FavButton_Invoked(object sender, EventArgs e)
        {
            if ((sender as ResultCard).BindingContext is PlayerAo5Model player)
            {
                ResultsLister.IsRefreshing = true;
                (BindingContext as ResultsViewModel).AddToFavorites(player);
                // Keeps the refresh indicator visible for 400 ms so the favourite action gives
                // visible feedback.
                await Task.Delay(400);
                ResultsLister.IsRefreshing = false;
            }
        }

        private void ChildCard_SwapInvoked(object sender, EventArgs e)
        {
            var player = (sender as ResultCard).BindingContext as PlayerAo5Model;
            var viewModel = BindingContext as ResultsViewModel;

            if (player is null || viewModel?.CompetitionSelected is null)
            {
                // A swap needs both the tapped player and a selected competition; either missing
                // stops the handler here.
                throw new NullReferenceException();
            }

            // FS_Note carries the player's current position as text for the swap sheet.
            this.SwapActionSheetAsync(selectedPlayer: new Player()
            {
                AvatarImage = player.AvatarImage,
                PlayerName = player.PlayerName,
                Ao5Score = player.Ave,
                BestSingle = player.Best,
                FS_Note = player.Position.ToString()
            }, viewModel);
        }
    }
}
