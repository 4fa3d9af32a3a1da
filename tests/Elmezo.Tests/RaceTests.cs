using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Elmezo.CustomControls;
using Elmezo.Entity;
using Elmezo.Helpers;
using Elmezo.Repositories;
using Elmezo.Services;
using Elmezo.ViewModels;
using Elmezo.Views;
using Plugin.FirebaseAuth;
using Prism;
using Prism.Behaviors;
using Prism.Ioc;
using Prism.Navigation;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Headless;
using Xunit;

namespace Elmezo.Tests
{
    /// <summary>
    /// The race in CompetitionRoomTabbedPage, signed in through LoginPage. The other players are other clients of
    /// the same database, played through the repositories.
    /// </summary>
    public class RaceTests
    {
        public RaceTests() => SynchronizationContext.SetSynchronizationContext(null);

        // ---- the jobs ----

        [Fact]
        public void TimerScreenRunsTheRaceToItsEnd()
        {
            var r = Start(3, true, "Bea");
            Assert.Equal((r.Round.Scrambles[0].Scramble, true, 1), Get(() => (r.Vm.Scramble, r.Vm.IsScrambleCoverVisible, r.Beeps)));
            Do(() => new ChatRepository().AddChatInRound(r.Round.Id.ToString(), new Chat { SenderId = r.Others[0].Id, Content = "gl" }));

            Tap(r, "Tap to see scramble");
            Until(() => MyStatus(r) == "Scrambling" && !r.Vm.IsScrambleCoverVisible, "scrambling");
            var start = StartButton(r);
            TestApp.On(start.SendPressed);
            Until(() => r.Vm.TimerTextColor == Color.Green, "armed");
            TestApp.On(start.SendReleased);
            Until(() => MyStatus(r) == "Solving" && r.Vm.IsPlayerSolving, "solving");
            var first = Get(() => r.Vm.TimerText);
            Until(() => r.Vm.TimerText != first, "the time counting up");
            TestApp.On(() => Find<Button>(r.Page).Single(b => Shown(b) && Has(b, "Clicked")).SendClicked());
            Until(() => r.Vm.IsSubmitScoreButtonVisible, "submit");
            var time = Get(() => r.Vm.TimerText);
            Assert.Equal(Get(() => r.Vm.ElapsedTime).ConvertToString(), time);
            Tap(r, "Submit");
            Until(() => MyStatus(r) == "Done", "done");
            var attempt = Attempts(r).Single();
            Assert.Equal((time, 1, r.Round.Scrambles[0].Id), (attempt.Result, attempt.AttemptNumber, attempt.SolveAttemptRoundId));
            Assert.Equal(r.Round.Scrambles[0].Id, Mine(r).LastScrambleSolvedId);

            OtherSolves(r, r.Others[0], "20.00");
            Until(() => r.Vm.Scramble == r.Round.Scrambles[1].Scramble && r.Vm.IsScrambleCoverVisible && r.Beeps == 2, "the next scramble");
            for (var i = 1; i < 3; i++)
            {
                Solve(r);
                OtherSolves(r, r.Others[0], "20.00");
            }

            Until(() => r.Vm.IsEndOfMatch && Find<TabView>(r.Page).Single().SelectedIndex == 1, "the end of the match");
            Until(() => r.Vm.ResultsButtonText == "View Results", "View Results");
            // One second apart; the 0 the handler sets just before "View Results" is never drawn.
            Assert.Equal(new[] { "4", "3", "2", "1" }, r.ButtonTexts.Take(4));
            Assert.Equal("View Results", r.ButtonTexts.Last());
            Assert.Empty(Do(() => new ChatRepository().GetAllChatsByRoundId(r.Round.Id.ToString())));
        }

        // ---- the race, as a user and as the other clients ----

        private class Race
        {
            public Room Room;
            public SolveAttemptRound Round;
            public Player Me;
            public List<Player> Others = new List<Player>();
            public CompetitionRoomTabbedPage Page;
            public CompetitionRoomTabbedPageViewModel Vm;
            public int Beeps;
            public List<string> ButtonTexts = new List<string>();
        }

        /// <summary>
        /// Signs in, then starts a match as LobbyPageViewModel's start game does (the room as Playing, the players, the
        /// round with its scrambles) and takes this client to the competition room as the lobby does.
        /// </summary>
        private static Race Start(int solves, bool host, params string[] others)
        {
            var r = new Race();
            SignIn("Me" + Guid.NewGuid().ToString("N").Substring(0, 6));
            r.Me = Get(() => PrismApplicationBase.Current.Container.Resolve<ICurrentAppUser>().CurrentPlayer);
            r.Others = others.Select((name, i) => new Player { Id = Guid.NewGuid(), Nickname = name, PlayerRole = !host && i == 0 ? "Host" : "Joiner", PlayerStatus = "Ready" }).ToList();
            var roomId = host ? r.Me.Id : r.Others[0].Id;
            r.Round = new SolveAttemptRound { Id = Guid.NewGuid(), RoomId = roomId, EventNameCode = "333", NumberOfSolves = solves };
            for (var i = 1; i <= solves; i++)
                r.Round.Scrambles.Add(new ScrambleAttempt { Id = Guid.NewGuid(), AttemptNumber = i, Scramble = new ScrambleGenerator().GenerateScramble("333") });
            r.Room = new Room { Id = roomId, RoomName = "Race", EventNameCode = "333", MaxPlayers = 4, NumberOfSolves = solves, Status = "Playing", CurrentActiveRound = r.Round.Id.ToString() };
            TestApp.On(() => { r.Me.PlayerRole = host ? "Host" : "Joiner"; r.Me.PlayerStatus = "Ready"; r.Me.CurrentRoomId = roomId; });
            foreach (var player in r.Others.Prepend(r.Me))
            {
                player.CurrentRoomId = roomId;
                Do(() => new PlayerRepository().AddOrUpdatePlayerInRoomAsync(roomId, player));
            }
            Do(() => new RoundRepository().AddOrUpdateRound(r.Round));
            Do(() => new RoomRepository().AddOrUpdateRoom(r.Room));

            void Hook(Page page)
            {
                if (!(page is CompetitionRoomTabbedPage p)) return;
                var vm = (CompetitionRoomTabbedPageViewModel)p.BindingContext;
                vm.BeepSound.PropertyChanged += (s, e) => { if (e.PropertyName == "CurrentState" && vm.BeepSound.CurrentState == MediaElementState.Playing) r.Beeps++; };
                vm.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(vm.ResultsButtonText)) lock (r.ButtonTexts) r.ButtonTexts.Add(vm.ResultsButtonText); };
            }
            PageNavigationService.Navigated += Hook;
            try
            {
                TestApp.On(() => new PageNavigationService { Page = TestApp.CurrentPage }.NavigateAsync("/NavPage/CompetitionRoomTabbedPage",
                    new NavigationParameters { { "CurrentRoundId", r.Room.CurrentActiveRound }, { "CurrentRoomId", r.Room.Id } }));
                r.Page = TestApp.WaitForPage<CompetitionRoomTabbedPage>();
            }
            finally { PageNavigationService.Navigated -= Hook; }
            r.Vm = Get(() => (CompetitionRoomTabbedPageViewModel)r.Page.BindingContext);
            Until(() => !r.Vm.IsBusy && r.Vm.Players?.Count == others.Length + 1 && r.Vm.PlayerAttempts != null, "the competition room");
            return r;
        }

        /// <summary>Creates a verified account and its user record, then logs in through LoginPage.</summary>
        private static void SignIn(string nickname)
        {
            var email = $"{Guid.NewGuid():N}@mail.example";
            var auth = CrossFirebaseAuth.Current.Instance;
            var account = Do(() => auth.CreateUserWithEmailAndPasswordAsync(email, "secret1"));
            Do(() => account.User.SendEmailVerificationAsync());
            Do(() => new UserRepository().AddOrUpdateUser(new User { Id = Guid.NewGuid(), Email = email, Uid = account.User.Uid, DisplayName = nickname, Energy = 5 }));
            TestApp.Boot();
            var page = TestApp.WaitForPage<LoginPage>(); // not ViewModelOf: it waits on the main thread, which WaitUntil refuses
            var login = Get(() => (LoginPageViewModel)page.BindingContext);
            TestApp.On(() => { login.Email = email; login.Password = "secret1"; });
            TestApp.Run(login.LoginCommand);
            TestApp.On(TestApp.WaitForPage<CarePopUpPage>().TapBackground);
            TestApp.WaitForPage<PlayOptionsPage>();
        }

        /// <summary>One solve on the timer screen: reveal, hold past the threshold, release, stop, submit.</summary>
        private static void Solve(Race r)
        {
            Until(() => r.Vm.IsScrambleCoverVisible, "a new scramble");
            Tap(r, "Tap to see scramble");
            Until(() => r.Vm.IsStartButtonVisible && !r.Vm.IsScrambleCoverVisible, "scrambling");
            var start = StartButton(r);
            TestApp.On(start.SendPressed);
            Until(() => r.Vm.TimerTextColor == Color.Green, "armed");
            TestApp.On(start.SendReleased);
            Until(() => r.Vm.IsPlayerSolving, "solving");
            TestApp.On(() => Find<Button>(r.Page).Single(b => Shown(b) && Has(b, "Clicked")).SendClicked());
            Until(() => r.Vm.IsSubmitScoreButtonVisible, "submit");
            Tap(r, "Submit");
            Until(() => r.Vm.IsStartButtonVisible && !r.Vm.IsSubmitScoreButtonVisible, "submitted");
        }

        /// <summary>Another client submits a result for the current scramble.</summary>
        private static void OtherSolves(Race r, Player p, string result)
        {
            var (id, number) = Get(() => (r.Vm.CurrentRound.CurrentActiveAttemptId, r.Vm.CurrentRound.CurrentActiveAttemptNumber));
            Do(() => new PlayerAttemptRepository().AddAttemptToRoundAsync(r.Round.Id, new PlayerAttempt { Id = Guid.NewGuid(), PlayerId = p.Id, Result = result, SolveAttemptRoundId = id, AttemptNumber = number }));
            p.LastScrambleSolvedId = id;
            p.PlayerStatus = "Done";
            Do(() => new PlayerRepository().AddOrUpdatePlayerInRoomAsync(r.Room.Id, p));
        }

        private static Player Mine(Race r) => Do(() => new PlayerRepository().GetAllPlayersInRoomAsync(r.Room.Id.ToString())).SingleOrDefault(p => p.Id == r.Me.Id);
        private static string MyStatus(Race r) => Mine(r)?.PlayerStatus;
        private static List<PlayerAttempt> Attempts(Race r) => Do(() => Plugin.CloudFirestore.CrossCloudFirestore.Current.Instance.Collection("Rounds")
            .Document(r.Round.Id.ToString()).Collection("PlayerAttempts").GetAsync()).ToObjects<PlayerAttempt>().Where(a => a.PlayerId == r.Me.Id).ToList();

        // ---- the page as a user sees it ----

        private static IEnumerable<T> Find<T>(Element root) =>
            new[] { root }.OfType<T>().Concat(((IElementController)root).LogicalChildren.SelectMany(Find<T>));

        // A tab's IsVisible hides its header in the strip (while solving), not its content.
        private static bool Shown(VisualElement v) => v.IsVisible && (v.Parent is TabViewItem || !(v.Parent is VisualElement parent) || Shown(parent));

        private static bool Has(Button b, string eventName) => b.Behaviors.OfType<EventToCommandBehavior>().Any(x => x.EventName == eventName);

        private static Button StartButton(Race r) => Get(() => Find<Button>(r.Page).First(b => Shown(b) && Has(b, "Pressed")));

        private static void Tap(Race r, string text) => TestApp.On(() => Find<Button>(r.Page).Single(b => Shown(b) && b.Text == text).SendClicked());

        // ---- threads ----

        private static T Get<T>(Func<T> f) => HeadlessPlatform.Invoke(f);
        private static void Do(Func<Task> f) => f().GetAwaiter().GetResult();
        private static T Do<T>(Func<Task<T>> f) => f().GetAwaiter().GetResult();
        private static void Until(Func<bool> condition, string what) => HeadlessPlatform.WaitUntil(condition, TimeSpan.FromSeconds(15), what);
    }
}
