/*
 * Drives the app headlessly through the energy rules: a signed-in user with no energy is sent to a
 * low-energy pop-up, starting a match spends one energy, and the ad service only shows
 * interstitials when ads are enabled. Each test first signs a user in with a chosen energy, then
 * runs view-model commands or navigations on the UI thread. Assertions read energy both from the
 * Firestore "Users" document and from the in-memory current user, so a value that is only held in
 * memory, or only written, fails the test. The interstitial test swaps the platform ad
 * implementation for a counter and puts the host one back afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elmezo.DependencyService;
using Elmezo.Entity;
using Elmezo.Repositories;
using Elmezo.Services.Interfaces;
using Elmezo.ViewModels;
using Elmezo.Views;
using Plugin.CloudFirestore;
using Prism.Ioc;
using Prism.Navigation;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Headless;
using Xunit;

namespace Elmezo.Tests
{
    /// <summary>Energy and ads: the low-energy pop-up, the play-options gate and the interstitial service.</summary>
    public class EnergyTests
    {
        /// <summary>Signs a user with the given energy in and closes the welcome pop-up.</summary>
        private static User SignIn(int energy)
        {
            var user = TestApp.SignIn("Racer", energy);
            TestApp.On(() => ((PopupPage)TestApp.CurrentPage).TapBackground());
            // Waiting here lets callers fetch the PlayOptionsPage view model without racing the
            // pop-up's close.
            TestApp.WaitForPage<PlayOptionsPage>();
            return user;
        }

        /// <summary>
        /// Reads the persisted document keyed by the user's Id string and blocks on it, so the
        /// check covers the stored value rather than the current user object.
        /// </summary>
        private static int StoredEnergy(User user) => HeadlessPlatform.Invoke(() =>
            CrossCloudFirestore.Current.Instance.Collection("Users").Document(user.Id.ToString()).GetAsync()).Result.ToObject<User>().Energy;

        [Fact]
        public void NoEnergyLeftOpensTheLowEnergyPopUpAndClaimingRefillsIt()
        {
            var user = SignIn(energy: 0);
            var playOptions = TestApp.ViewModelOf<PlayOptionsPage, PlayOptionsPageViewModel>();
            var statuses = new List<string>();
            // Only the first low-energy view model seen is hooked (statuses still empty). It
            // records the status at open, then again on every property change of any name, so
            // duplicates occur and the assertion below compares distinct values.
            Action<Page> shown = page =>
            {
                if (page.BindingContext is LowEnergyPopUpPageViewModel lowEnergy && statuses.Count == 0)
                {
                    statuses.Add(lowEnergy.AdStatus);
                    lowEnergy.PropertyChanged += (s, e) => statuses.Add(lowEnergy.AdStatus);
                }
            };
            // Subscribed only while the create-room command navigates, so later pop-ups opened in
            // this test add nothing.
            PageNavigationService.Navigated += shown;
            TestApp.Run(playOptions.NavigateToCreateRoomPageCommand);
            var popUp = TestApp.ViewModelOf<LowEnergyPopUpPage, LowEnergyPopUpPageViewModel>();
            PageNavigationService.Navigated -= shown;
            // In the headless host no ad loads, so the pop-up must reach "Failed" after "Loading".
            HeadlessPlatform.WaitUntil(() => popUp.AdStatus == "Failed", what: "no ad to load");
            Assert.Equal(new[] { "Loading", "Failed" }, statuses.Distinct());

            // Even with the ad failed, the action refills energy to 5, both stored and in memory,
            // and the page shows "Energy Refilled".
            TestApp.Run(popUp.ExecuteActionCommand);
            HeadlessPlatform.WaitUntil(() => popUp.AdStatus == "Rewarded", what: "energy refilled");
            Assert.Equal(5, StoredEnergy(user));
            Assert.Equal(5, HeadlessPlatform.Invoke(() => popUp.CurrentAppUser.CurrentUser.Energy));
            Assert.Contains("Energy Refilled", HeadlessPlatform.Invoke(() =>
                TestApp.Views(TestApp.CurrentPage).OfType<Label>().Select(label => label.Text).ToList()));

            // A second run of the same command, once rewarded, closes the pop-up.
            TestApp.Run(popUp.ExecuteActionCommand);
            TestApp.WaitForPage<PlayOptionsPage>();

            // With ads turned off while the pop-up opens, the energy is claimed and the pop-up closes.
            HeadlessPlatform.InvokeAsync(async () =>
            {
                // Set before navigating so the new pop-up reads ads as off when it opens.
                popUp.AppConfiguration.AppSettings.IsAdvertisementEnabled = false;
                await new PageNavigationService { Page = TestApp.CurrentPage }.NavigateAsync("LowEnergyPopUpPage");
            });
            popUp = TestApp.ViewModelOf<LowEnergyPopUpPage, LowEnergyPopUpPageViewModel>();
            TestApp.Run(popUp.ExecuteActionCommand);
            HeadlessPlatform.WaitUntil(() => popUp.AdStatus == "Rewarded", what: "energy claimed without ads");
            TestApp.Run(popUp.ExecuteActionCommand);
            TestApp.WaitForPage<PlayOptionsPage>();
            // With energy refilled, the join path now opens the join options instead of the
            // low-energy pop-up.
            TestApp.Run(playOptions.NavigateToJoinRoomOptionsPageCommand);
            TestApp.WaitForPage<JoinRoomOptionsPopUpPage>();
        }

        [Fact]
        public void JoiningWithNoEnergyLeftOpensTheLowEnergyPopUpToo()
        {
            SignIn(energy: 0);
            var playOptions = TestApp.ViewModelOf<PlayOptionsPage, PlayOptionsPageViewModel>();
            TestApp.Run(playOptions.NavigateToJoinRoomOptionsPageCommand);
            TestApp.WaitForPage<LowEnergyPopUpPage>();
        }

        /// <summary>Starts a one-player match as the lobby does: the player, the round and the room saved, then the competition room opened.</summary>
        private static void StartMatch(bool adsEnabled)
        {
            // Settings and current player come from the app's container, so changes made here
            // reach the view models that start the match.
            var settings = HeadlessPlatform.Invoke(() => Prism.PrismApplicationBase.Current.Container.Resolve<IAppConfigurationService>().AppSettings);
            var me = HeadlessPlatform.Invoke(() => Prism.PrismApplicationBase.Current.Container.Resolve<ICurrentAppUser>().CurrentPlayer);
            // The room id is the player's own id, as for a host, and the round carries one
            // scramble.
            var round = new SolveAttemptRound { Id = Guid.NewGuid(), RoomId = me.Id, EventNameCode = "333", NumberOfSolves = 3 };
            round.Scrambles.Add(new ScrambleAttempt { Id = Guid.NewGuid(), AttemptNumber = 1, Scramble = "R U" });
            HeadlessPlatform.InvokeAsync(async () =>
            {
                settings.IsAdvertisementEnabled = adsEnabled;
                me.PlayerRole = "Host";
                me.PlayerStatus = "Ready";
                // The assignment inside the call also sets the player's CurrentRoomId to that room
                // id.
                await new PlayerRepository().AddOrUpdatePlayerInRoomAsync(me.CurrentRoomId = me.Id, me);
                await new RoundRepository().AddOrUpdateRound(round);
                await new RoomRepository().AddOrUpdateRoom(new Room { Id = me.Id, EventNameCode = "333", MaxPlayers = 2, NumberOfSolves = 3, Status = "Playing", CurrentActiveRound = round.Id.ToString() });
                // An absolute path replaces the navigation stack with the competition room.
                await new PageNavigationService { Page = TestApp.CurrentPage }.NavigateAsync("/NavPage/CompetitionRoomTabbedPage",
                    new NavigationParameters { { "CurrentRoundId", round.Id.ToString() }, { "CurrentRoomId", me.Id } });
            });
            var room = TestApp.ViewModelOf<CompetitionRoomTabbedPage, CompetitionRoomTabbedPageViewModel>();
            // Busy turning false marks the room as loaded, which is when the energy change is
            // checked.
            HeadlessPlatform.WaitUntil(() => !room.IsBusy, what: "the competition room");
        }

        [Fact]
        public void StartingAMatchSpendsOneEnergy()
        {
            var user = SignIn(energy: 5);
            StartMatch(adsEnabled: true);
            // 5 before the match, 4 after, in both the stored and the in-memory user.
            Assert.Equal(4, StoredEnergy(user));
            Assert.Equal(4, HeadlessPlatform.Invoke(() => Prism.PrismApplicationBase.Current.Container.Resolve<ICurrentAppUser>().CurrentUser.Energy));
        }

        [Fact]
        public void EnergyIsNotSpentBelowZeroNorWithAdsOff()
        {
            var empty = SignIn(energy: 0);
            StartMatch(adsEnabled: true);
            // At 0 energy the match still opens but the stored energy stays 0, not -1.
            Assert.Equal(0, StoredEnergy(empty));

            var full = SignIn(energy: 5);
            StartMatch(adsEnabled: false);
            // With ads off the match spends nothing: 5 stays 5.
            Assert.Equal(5, StoredEnergy(full));
        }

        /// <summary>
        /// Both kinds of ad feed one counter, so one call of each gives 2.
        /// </summary>
        private class CountingInterstitial : IAdInterstitial
        {
            public int Shown;
            public void ShowInterstitialAd() => Shown++;
            public void ShowInterstitialVideoAd() => Shown++;
        }

        [Fact]
        public void AdServiceShowsInterstitialsOnlyWhenAdsAreEnabled()
        {
            // Only booted to the login page: no user is signed in, and the ad service is resolved
            // fresh.
            TestApp.Boot();
            TestApp.WaitForPage<LoginPage>();
            var interstitial = new CountingInterstitial();
            TestApp.On(() =>
            {
                // Registered as the singleton the ad service reaches through DependencyService, so
                // every show call lands in the counter.
                Xamarin.Forms.DependencyService.RegisterSingleton<IAdInterstitial>(interstitial);
                try
                {
                    var adService = Prism.PrismApplicationBase.Current.Container.Resolve<IAdService>();
                    adService.ShowInterstitialAd();
                    adService.ShowInterstitialVideoAd();
                    // Ads start disabled here, so neither call reaches the platform.
                    Assert.Equal(0, interstitial.Shown);
                    adService.IsAdvertisementEnabled = true;
                    adService.ShowInterstitialAd();
                    adService.ShowInterstitialVideoAd();
                    Assert.Equal(2, interstitial.Shown);
                }
                finally
                {
                    // Restores the host implementation even when an assertion throws, so later
                    // tests get real ad behaviour.
                    Xamarin.Forms.DependencyService.Register<IAdInterstitial, Host.AdInterstitial>();
                }
            });
        }
    }
}
