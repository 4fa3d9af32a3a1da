using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Elmezo.CustomControls;
using Elmezo.Entity;
using Elmezo.Helpers;
using Elmezo.Model;
using Elmezo.Repositories;
using Elmezo.ViewModels;
using Elmezo.Views;
using Plugin.CloudFirestore;
using Prism.Ioc;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Headless;
using Xunit;

namespace Elmezo.Tests
{
    /// <summary>
    /// The results of a finished round: podium, back to room, quit, share, interstitial, score sheet and its pop-ups.
    /// Each test signs a new user in through LoginPage, saves a finished round with the app's repositories and opens
    /// /ResultsPage as the competition room does.
    /// </summary>
    public class ResultsTests
    {
        [Fact]
        public void PodiumRanksAo5AndMo3ByAverageWithDnfLast()
        {
            var me = SignIn("Ann");
            ShowResults(me, true, ("Ann", "12.00 11.00 13.00 10.00 14.00"), ("Bea", "9.00 9.50 10.00 10.50 DNF"),
                ("Cal", "DNF 8.00 DNF 8.00 8.00"), ("Dan", "15.00 15.00 15.00 15.00 15.00"), ("Eve", "11.00 11.00 11.00 11.00 11.00"));
            Assert.Equal("Rubik's Cube|2|Eve|11.00|1|Bea|10.00|3|Ann|12.00|4|Dan|15.00|15.00|5|Cal|8.00|DNF", Texts(TestApp.CurrentPage));

            ShowResults(me, false, ("Ann", "12.00 11.00 13.00"), ("Bea", "DNF 9.00 9.00"), ("Cal", "10.00 10.00 10.00"), ("Dan", "11.00 11.00 11.00"));
            Assert.Equal("Rubik's Cube|2|Dan|11.00|1|Cal|10.00|3|Ann|12.00|4|Bea|9.00|DNF", Texts(TestApp.CurrentPage));
        }

        [Fact]
        public void FewerThanThreePlayersLeaveThePlacesAndTheListEmpty()
        {
            var me = SignIn("Ann");
            var vm = ShowResults(me, true, ("Ann", "DNF 9.00 DNF 9.00 9.00"), ("Bea", "12.00 12.00 12.00 12.00 12.00"));
            Assert.Equal("Rubik's Cube|2|Ann|DNF|1|Bea|12.00", Texts(TestApp.CurrentPage));
            TestApp.On(() => Assert.Equal((null, 0), (vm.BronzePlayer, vm.PlayerAo5ModelsWithoutPodium.Count)));
        }

        [Fact]
        public void HostBackToRoomMovesTheRoomToTheLobby()
        {
            var me = SignIn("Ann");
            var vm = ShowResults(me, true, ("Ann", "10.00 10.00 10.00 10.00 10.00"), ("Bea", "11.00 11.00 11.00 11.00 11.00"));
            var roomId = me.CurrentPlayer.CurrentRoomId.ToString();
            HeadlessPlatform.WaitUntil(() => Status(roomId, me.CurrentPlayer.Id) == "Connecting", what: "Connecting");

            var opened = LobbyOpenedBy(() => TestApp.Run(vm.BackToRoomCommand));
            var room = Read(() => new RoomRepository().GetRoomById(roomId));
            Assert.Equal(("InLobby", 0f), (room.Status, room.LoadingPercentage));
            Assert.Equal(("Ready", "Ready"), (Status(roomId, me.CurrentPlayer.Id), me.CurrentPlayer.PlayerStatus));
            Assert.Equal((me.CurrentPlayer.CurrentRoomId, true), (opened.Room.Id, opened.IsFromResults));
        }

        [Fact]
        public void GuestBackToRoomWaitsAndFollowsTheHostToTheLobby()
        {
            var me = SignIn("Bea");
            var vm = ShowResults(me, false, ("Bea", "11.00 11.00 11.00"), ("Ann", "10.00 10.00 10.00"));
            var roomId = me.CurrentPlayer.CurrentRoomId.ToString();
            var opened = LobbyOpenedBy(() =>
            {
                TestApp.Run(vm.BackToRoomCommand);
                TestApp.Run(vm.BackToRoomCommand);
                HeadlessPlatform.WaitUntil(() => Status(roomId, me.CurrentPlayer.Id) == "NotReady", what: "NotReady");
                Assert.IsType<ResultsPage>(TestApp.CurrentPage);
                var room = Read(() => new RoomRepository().GetRoomById(roomId));
                room.Status = "InLobby";
                HeadlessPlatform.InvokeAsync(() => new RoomRepository().AddOrUpdateRoom(room));
            });
            Assert.Equal(("InLobby", true), (opened.Room.Status, opened.IsFromResults));

            // Back to room was tapped twice. After leaving the lobby, the host leaving is no longer this player's business.
            TestApp.Run(TestApp.ViewModelOf<LobbyPage, LobbyPageViewModel>().LeaveRoomCommand);
            TestApp.WaitForDialog("Do you want to leave the room?").Tap("LEAVE");
            TestApp.WaitForPage<PlayOptionsPage>();
            var shown = UserDialogs.Shown.Count;
            HeadlessPlatform.InvokeAsync(() => new PlayerRepository().DeletePlayerInRoomAsync(roomId, opened.Room.Id));
            TestApp.On(() => { });
            Assert.Equal(shown, UserDialogs.Shown.Count);
        }

        [Fact]
        public void GuestLeavesWhenTheHostEndsTheGame()
        {
            var me = SignIn("Bea");
            var vm = ShowResults(me, false, ("Bea", "11.00 11.00 11.00"), ("Ann", "10.00 10.00 10.00"));
            var roomId = me.CurrentPlayer.CurrentRoomId.ToString();
            TestApp.Run(vm.BackToRoomCommand);
            HeadlessPlatform.WaitUntil(() => Status(roomId, me.CurrentPlayer.Id) == "NotReady", what: "NotReady");
            var host = Read(() => new PlayerRepository().GetAllPlayersInRoomAsync(roomId)).Single(p => p.PlayerRole == "Host");

            HeadlessPlatform.InvokeAsync(() => new PlayerRepository().DeletePlayerInRoomAsync(roomId, host.Id));
            TestApp.WaitForDialog("Host decided to end the game.");
            TestApp.WaitForPage<PlayOptionsPage>();
            Assert.Empty(Read(() => new PlayerRepository().GetAllPlayersInRoomAsync(roomId)));
            Assert.Equal(Guid.Empty, me.CurrentPlayer.CurrentRoomId);
        }

        [Fact]
        public void QuitRoomAfterConfirmationDeletesThePlayer()
        {
            var me = SignIn("Ann");
            var vm = ShowResults(me, false, ("Ann", "10.00 10.00 10.00"), ("Bea", "11.00 11.00 11.00"));
            var roomId = me.CurrentPlayer.CurrentRoomId.ToString();

            TestApp.Run(vm.QuitRoomCommand);
            var confirm = UserDialogs.Shown.Last();
            Assert.Equal(("Do you want to leave the room?", "LEAVE", "CANCEL"), (confirm.Message, confirm.Buttons[0], confirm.Buttons[1]));
            confirm.Tap("CANCEL");
            // Then quitting while waiting for the host after back to room.
            TestApp.Run(vm.BackToRoomCommand);
            HeadlessPlatform.WaitUntil(() => Status(roomId, me.CurrentPlayer.Id) == "NotReady", what: "NotReady");
            TestApp.Run(vm.QuitRoomCommand);
            Assert.Equal(2, Read(() => new PlayerRepository().GetAllPlayersInRoomAsync(roomId)).Count());
            Assert.IsType<ResultsPage>(TestApp.CurrentPage);

            UserDialogs.Shown.Last().Tap("LEAVE");
            TestApp.WaitForPage<PlayOptionsPage>();
            var bea = Read(() => new PlayerRepository().GetAllPlayersInRoomAsync(roomId)).Single();
            Assert.Equal("Bea", bea.Nickname);
            Assert.Equal(Guid.Empty, me.CurrentPlayer.CurrentRoomId);

            // The host leaving later is no longer this player's business.
            var shown = UserDialogs.Shown.Count;
            HeadlessPlatform.InvokeAsync(() => new PlayerRepository().DeletePlayerInRoomAsync(roomId, bea.Id));
            TestApp.On(() => { });
            Assert.Equal(shown, UserDialogs.Shown.Count);
        }

        [Fact]
        public void ShareHidesTheButtonAndSharesAScreenshotFromTheCache()
        {
            var me = SignIn("Ann");
            var vm = ShowResults(me, false, ("Ann", "10.00 10.00 10.00"));
            var button = HeadlessPlatform.Invoke(() => TestApp.CurrentPage.FindByName<View>("shareButton"));
            var before = DeviceLog.Entries.Count;

            TestApp.Run(vm.ShareScreenshotCommand);
            Assert.False(HeadlessPlatform.Invoke(() => button.IsVisible));
            HeadlessPlatform.WaitUntil(() => button.IsVisible, what: "the share button back");
            var entry = DeviceLog.Entries.Skip(before).Single();
            var file = entry.Substring("Share file: ".Length, entry.IndexOf(" (") - "Share file: ".Length);
            Assert.Equal($"Share file: {file} ({file})", entry);
            Assert.Equal(FileSystem.CacheDirectory, Path.GetDirectoryName(file));
            Assert.StartsWith("kyubr-", Path.GetFileName(file));
            Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(file).Take(4));
        }

        [Fact]
        public void EveryThirdResultsVisitLoadsAnInterstitial()
        {
            var me = SignIn("Ann");
            var busyOnArrival = new List<bool>();
            Action<Page> arrived = page => { if (page is ResultsPage results) busyOnArrival.Add(((ResultsPageViewModel)results.BindingContext).IsSkeletonBusy && ((Grid)results.Content).Children[1].IsVisible); };
            PageNavigationService.Navigated += arrived;
            try
            {
                for (int visit = 1; visit <= 3; visit++)
                {
                    var vm = ShowResults(me, false, ("Ann", "10.00 10.00 10.00"));
                    HeadlessPlatform.WaitUntil(() => !vm.IsSkeletonBusy && Preferences.Get("NumberOfGamesPlayed", -1) == visit % 3, what: $"count after visit {visit}");
                }
            }
            finally
            {
                PageNavigationService.Navigated -= arrived;
            }
            Assert.Equal(new[] { false, false, true }, busyOnArrival);
        }

        [Fact]
        public void ScoreSheetShowsTheTableAndOpensThePopUps()
        {
            var me = SignIn("Ann");
            var results = ShowResults(me, true, ("Ann", "10.00 11.00 12.00 13.00 14.00"), ("Bea", "9.00 9.00 DNF 9.00 9.00"));
            TestApp.Run(results.ViewScoreSheetCommand);
            var sheet = TestApp.ViewModelOf<ScoreSheetResultPage, ScoreSheetResultPageViewModel>();
            var grid = VisibleGrid();
            Assert.Equal("#|Player|1|2|3|4|5|Best|Worst|Ave", Row(grid, 0));
            Assert.Equal("1|Bea|9.00|9.00|DNF|9.00|9.00|9.00|DNF|9.00", Row(grid, 1));
            Assert.Equal("2|Ann|10.00|11.00|12.00|13.00|14.00|10.00|14.00|12.00", Row(grid, 2));
            var before = DeviceLog.Entries.Count;

            TestApp.On(() => grid.TapCell(2, 1));
            var player = TestApp.WaitForPage<PlayerAttemptsPopUpPage>();
            Assert.Equal("#2|Ann|Rubik's Cube|Best|10.00|Times|10.00, 11.00, 12.00, 13.00, 14.00|Average|12.00", Texts(player));
            TestApp.Run(((PlayerAttemptsPopUpPageViewModel)player.BindingContext).ShareAttemptCommand);
            TestApp.On(() => player.TapBackground());
            TestApp.WaitForPage<ScoreSheetResultPage>();

            TestApp.On(() => grid.TapCell(1, 4));
            var scramble = TestApp.WaitForPage<ScrambleAttemptPopUpPage>();
            Assert.Equal("Bea|Solve #3|DNF|R U3", string.Join("|", Texts(scramble).Split('|').Take(4)));
            TestApp.On(() => scramble.TapBackground());
            TestApp.WaitForPage<ScoreSheetResultPage>();

            TestApp.Run(sheet.ShareSessionCommand);
            var shared = DeviceLog.Entries.Skip(before).ToList();
            Assert.StartsWith("Share text: Generated by Kyubr - Online Speedcubing and Racing App \n\nPlayer: Ann\n\nRubik's Cube - Average of 5", shared[0]);
            Assert.StartsWith("Share text: Generated by Kyubr - Online Speedcubing and Racing App \n\nRubik's Cube\n\nLeaderboard:\n1. Bea - 9.00", shared[1]);
            TestApp.Run(sheet.GoBackCommand);
            TestApp.WaitForPage<ResultsPage>();
        }

        [Fact]
        public void GridTapsSkipThePositionTheHeaderAndTheColumnsAfterTheAttempts()
        {
            var me = SignIn("Ann");
            var results = ShowResults(me, false, ("Ann", "10.00 11.00 12.00"), ("Bea", "9.00 9.00 9.00"));
            TestApp.Run(results.ViewScoreSheetCommand);
            TestApp.WaitForPage<ScoreSheetResultPage>();
            var grid = VisibleGrid();
            Assert.Equal("#|Player|1|2|3|Best|Worst|Ave", Row(grid, 0));

            TestApp.On(() => { grid.TapCell(1, 0); grid.TapCell(0, 1); grid.TapCell(0, 3); grid.TapCell(2, 5); grid.TapCell(2, 7); });
            Assert.Empty(PopupNavigation.PopupStack);

            TestApp.On(() => grid.TapCell(2, 4));
            var attempt = TestApp.ViewModelOf<ScrambleAttemptPopUpPage, ScrambleAttemptPopUpPageViewModel>();
            TestApp.On(() => Assert.Equal(("Ann", 3, "R U3", "12.00"), (attempt.PlayerModel.PlayerName, attempt.AttemptNumber, attempt.Scramble, attempt.ResultTimeSpan.ConvertToString())));
        }

        [Fact]
        public void SessionTextListsTheLeaderboardTimesAndTheFirstPlayersScrambles()
        {
            var me = SignIn("Ann");
            var results = ShowResults(me, false, ("Ann", "DNF 11.00 12.00"), ("Bea", "9.00 9.50 10.00"));
            TestApp.Run(results.ViewScoreSheetCommand);
            var sheet = TestApp.ViewModelOf<ScoreSheetResultPage, ScoreSheetResultPageViewModel>();
            var before = DeviceLog.Entries.Count;
            TestApp.Run(sheet.ShareSessionCommand);
            Assert.Equal("Share text: Generated by Kyubr - Online Speedcubing and Racing App \n\nRubik's Cube\n\nLeaderboard:\n" +
                "1. Bea - 9.50\nTimes: 9.00, 9.50, 10.00\n2. Ann - DNF\nTimes: DNF, 11.00, 12.00\n\n\nScrambles:\n1. R U1\n2. R U2\n3. R U3\n",
                DeviceLog.Entries.Skip(before).Single());
        }

        /// <summary>Signs in with no results visits counted yet.</summary>
        private static ICurrentAppUser SignIn(string name)
        {
            TestApp.On(() => Preferences.Set("NumberOfGamesPlayed", 0));
            TestApp.SignIn(name, photoUrl: "avatar1.png");
            return HeadlessPlatform.Invoke(() => Prism.PrismApplicationBase.Current.Container.Resolve<ICurrentAppUser>());
        }

        /// <summary>
        /// Saves a finished round of event 333 (the signed-in user first, the host unless hostIsMe is false, then the
        /// second player is; the room takes its host's Id, as CreateRoomPage does) and opens /ResultsPage with the parameters the competition room sends.
        /// </summary>
        private static ResultsPageViewModel ShowResults(ICurrentAppUser me, bool hostIsMe, params (string Name, string Results)[] players)
        {
            var solves = players[0].Results.Split(' ').Length;
            var room = new Room { Id = hostIsMe ? me.CurrentPlayer.Id : Guid.NewGuid(), RoomName = "Results", EventNameCode = "333", MaxPlayers = 8, NumberOfSolves = solves, Status = "Playing", LoadingPercentage = 100 };
            var round = new SolveAttemptRound { Id = Guid.NewGuid(), RoomId = room.Id, EventNameCode = "333", NumberOfSolves = solves };
            for (int n = 1; n <= solves; n++)
                round.Scrambles.Add(new ScrambleAttempt { Id = Guid.NewGuid(), AttemptNumber = n, Scramble = $"R U{n}" });
            HeadlessPlatform.InvokeAsync(async () =>
            {
                await new RoomRepository().AddOrUpdateRoom(room);
                await new RoundRepository().AddOrUpdateRound(round);
                for (int i = 0; i < players.Length; i++)
                {
                    var player = i == 0 ? me.CurrentPlayer : new Player { Id = !hostIsMe && i == 1 ? room.Id : Guid.NewGuid(), Nickname = players[i].Name, Avatar = "avatar2.png" };
                    player.CurrentRoomId = room.Id;
                    player.PlayerRole = (hostIsMe ? i == 0 : i == 1) ? "Host" : "Joiner";
                    player.PlayerStatus = "Done";
                    await new PlayerRepository().AddOrUpdatePlayerInRoomAsync(room.Id, player);
                    var results = players[i].Results.Split(' ');
                    for (int n = 1; n <= results.Length; n++)
                        await new PlayerAttemptRepository().AddAttemptToRoundAsync(round.Id, new PlayerAttempt { Id = Guid.NewGuid(), PlayerId = player.Id, SolveAttemptRoundId = round.Scrambles[n - 1].Id, AttemptNumber = n, Result = results[n - 1] });
                }
            });
            var parameters = new NavigationParameters
            {
                { "IsAverageOf5", solves >= 5 },
                { "PlayerModels", solves >= 5 ? (object)Models<PlayerAo5Model>(room.Id, round.Id) : Models<PlayerMo3Model>(room.Id, round.Id) },
                { "CurrentEvent", "333" },
                { "CurrentRoundId", round.Id }
            };
            HeadlessPlatform.InvokeAsync(() => new PageNavigationService { Page = TestApp.CurrentPage }.NavigateAsync("/ResultsPage", parameters));
            return TestApp.ViewModelOf<ResultsPage, ResultsPageViewModel>();
        }

        /// <summary>The rows as CompetitionRoomTabbedPageViewModel builds them from the stored players, attempts and round.</summary>
        private static List<T> Models<T>(Guid roomId, Guid roundId) where T : PlayerModel, new()
        {
            var players = Read(() => new PlayerRepository().GetAllPlayersInRoomAsync(roomId.ToString()));
            var round = Read(() => new RoundRepository().GetRoundById(roundId.ToString()));
            var attempts = Read(() => CrossCloudFirestore.Current.Instance.Collection("Rounds").Document(roundId.ToString()).Collection("PlayerAttempts").GetAsync()).ToObjects<PlayerAttempt>().ToArray();
            return players.Select((player, index) => new T
            {
                Position = ++index,
                PlayerName = player.Nickname,
                AvatarImage = player.Avatar,
                PlayerAttempts = attempts.Where(a => a.PlayerId == player.Id).Select(a => new PlayerAttemptModel
                {
                    AttemptNumber = attempts.FirstOrDefault(s => s.SolveAttemptRoundId == a.SolveAttemptRoundId)?.AttemptNumber ?? 0,
                    ResultTimeSpan = a.Result == "DNF" ? TimeSpan.MaxValue : a.Result.ConvertToTimeSpan(),
                    Scramble = round.Scrambles.FirstOrDefault(s => s.AttemptNumber == a.AttemptNumber).Scramble
                }).OrderBy(a => a.AttemptNumber).ToList()
            }).ToList();
        }

        /// <summary>
        /// Runs the action, waits until the app shows /NavPage/LobbyPage and gives the room and the IsFromResults flag
        /// its view model was opened with.
        /// </summary>
        private static (Room Room, bool IsFromResults) LobbyOpenedBy(Action action)
        {
            action();
            var lobby = TestApp.ViewModelOf<LobbyPage, LobbyPageViewModel>();
            TestApp.On(() => Assert.IsType<NavPage>(Application.Current.MainPage));
            return HeadlessPlatform.Invoke(() => (lobby.CurrentRoom,
                (bool)typeof(LobbyPageViewModel).GetField("_isFromResults", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(lobby)));
        }

        private static T Read<T>(Func<Task<T>> read) => HeadlessPlatform.Invoke(read).Result;

        private static string Status(string roomId, Guid playerId) =>
            Read(() => new PlayerRepository().GetAllPlayersInRoomAsync(roomId)).Single(p => p.Id == playerId).PlayerStatus;

        /// <summary>The texts of a page's labels in order, icons and empty ones left out.</summary>
        private static string Texts(Page page) => HeadlessPlatform.Invoke(() => string.Join("|", TestApp.Views(page).OfType<Label>()
            .Where(label => !(label is FontAwesomeIcon)).Select(label => label.FormattedText?.ToString() ?? label.Text).Where(text => !string.IsNullOrEmpty(text))));

        private static SfDataGrid VisibleGrid() => HeadlessPlatform.Invoke(() =>
            ((StackLayout)((ContentPage)TestApp.CurrentPage).Content).Children.OfType<SfDataGrid>().Single(grid => grid.IsVisible));

        private static string Row(SfDataGrid grid, int row) =>
            HeadlessPlatform.Invoke(() => string.Join("|", grid.Columns.Select((column, index) => grid.GetCellText(row, index))));
    }
}
