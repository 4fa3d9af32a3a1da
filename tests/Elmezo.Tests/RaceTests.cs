/*
 * Runs the competition-room race from start to finish on a headless Xamarin.Forms app. Each test
 * signs in a fresh player and writes a match straight into the repositories: the players, a round
 * with its scrambles, and a room marked Playing. It then navigates to CompetitionRoomTabbedPage
 * and plays the other clients by writing attempts and player updates into the same database. Views
 * and view models are read through Get and changed through TestApp.On on the headless UI loop,
 * repository tasks are awaited by blocking in Do, and Until polls a condition for up to 15
 * seconds. A Race object carries one match's state, including the beep count and the
 * results-button texts caught by handlers hooked during navigation, so Start must run before any
 * helper that reads r.Page or r.Vm.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Elmezo.CustomControls;
using Elmezo.Entity;
using Elmezo.Helpers;
using Elmezo.Repositories;
using Elmezo.Services;
using Elmezo.ViewModels;
using Elmezo.Views;
using Prism;
using Prism.Behaviors;
using Prism.Ioc;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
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
        /// <summary>
        /// xunit makes a new instance for each test, so this runs before every test. Dropping the
        /// context lets Do block on repository tasks without their continuations being queued back
        /// to the blocked test thread.
        /// </summary>
        public RaceTests() => SynchronizationContext.SetSynchronizationContext(null);

        /// <summary>
        /// Shared by all tests. They act as the other clients and as the test's own reads of the
        /// database, which outlives each test, so every test works under fresh Guid ids.
        /// </summary>
        private static readonly PlayerRepository PlayerRepo = new PlayerRepository();
        private static readonly PlayerAttemptRepository AttemptRepo = new PlayerAttemptRepository();
        private static readonly RoundRepository RoundRepo = new RoundRepository();
        private static readonly ChatRepository ChatRepo = new ChatRepository();

        [Fact]
        public void TimerScreenRunsTheRaceToItsEnd()
        {
            // The host plays 3 scrambles against Bea. On arrival the first scramble is under its
            // cover and exactly one beep has played.
            var r = Start(3, true, "Bea");
            Assert.Equal((r.Round.Scrambles[0].Scramble, true, 1), Get(() => (r.Vm.Scramble, r.Vm.IsScrambleCoverVisible, r.Beeps)));
            // A chat posted mid-match, so the final assertion can show that the round's chats are
            // gone once the match ends.
            Do(() => ChatRepo.AddChatInRound(r.Round.Id.ToString(), new Chat { SenderId = r.Others[0].Id, Content = "gl" }));

            // The callback runs while the clock is going and waits for the text to move away from
            // its first reading, which proves the timer counts up.
            Time(r, () => { var first = Get(() => r.Vm.TimerText); Until(() => r.Vm.TimerText != first, "the time counting up"); });
            // Read after Stop, so this is the frozen time that Submit has to store as the result.
            var time = Get(() => r.Vm.TimerText);
            Tap(r.Page, "Submit");
            // Waiting on the stored status rather than the view model makes sure the write reached
            // the database before Attempts reads it.
            Until(() => MyStatus(r) == "Done", "done");
            var attempt = Attempts(r).Single();
            // SolveAttemptRoundId holds the scramble's Id, not the round's.
            Assert.Equal((time, 1, r.Round.Scrambles[0].Id), (attempt.Result, attempt.AttemptNumber, attempt.SolveAttemptRoundId));
            Assert.Equal(r.Round.Scrambles[0].Id, Mine(r).LastScrambleSolvedId);

            // The next scramble comes only once Bea is also Done on scramble 1, and it is marked
            // by the second beep.
            OtherSolves(r, r.Others[0], "20.00");
            Until(() => r.Vm.Scramble == r.Round.Scrambles[1].Scramble && r.Vm.IsScrambleCoverVisible && r.Beeps == 2, "the next scramble");
            // Scrambles 2 and 3 (i = 1 and 2), each followed by Bea finishing it.
            for (var i = 1; i < 3; i++)
            {
                Solve(r);
                OtherSolves(r, r.Others[0], "20.00");
            }

            // The end of the match switches the TabView to its second tab.
            Until(() => r.Vm.IsEndOfMatch && Find<TabView>(r.Page).Single().SelectedIndex == 1, "the end of the match");
            // The results button counts down before it settles on "View Results".
            Until(() => r.Vm.ResultsButtonText == "View Results", "View Results");
            // One second apart; the 0 the handler sets just before "View Results" is never drawn.
            Assert.Equal(new[] { "4", "3", "2", "1" }, r.ButtonTexts.Take(4));
            Assert.Equal("View Results", r.ButtonTexts.Last());
            Assert.Empty(Do(() => ChatRepo.GetAllChatsByRoundId(r.Round.Id.ToString())));
        }

        [Fact]
        public void ScoreSheetShowsTheLiveTableKicksAndOpensAnAttempt()
        {
            // Five solves give a nine-column header: the name, attempts 1 to 5, Best, Worst and
            // Ave.
            var r = Start(5, true, "Bea", "Cid");
            var sheet = Get(() => Find<ScoreSheetView>(r.Page).Single());
            // Single(Shown) picks the one visible grid among those in the sheet.
            var grid = Get(() => Find<SfDataGrid>(sheet).Single(Shown));
            Assert.Equal("Player 1 2 3 4 5 Best Worst Ave", Cells(grid, 0, 9));
            OtherSolves(r, r.Others[0], "12.34");
            var row = RowOf(r, "Bea");
            Until(() => grid.GetCellText(row, 1) == "12.34", "Bea's time in the table");
            // Columns 0, 1, 6, 7 and 8 are the name, attempt 1, Best, Worst and Ave. With one time
            // of 12.34 and four attempts missing, Best and Worst both show 12.34 while Ave is DNF.
            Assert.Equal("Bea 12.34 12.34 12.34 DNF", Get(() => string.Join(" ", new[] { 0, 1, 6, 7, 8 }.Select(c => grid.GetCellText(row, c)))));

            // Tapping Bea's first attempt cell opens the pop-up for that attempt.
            TestApp.On(() => grid.TapCell(row, 1));
            var popup = TestApp.WaitForPage<ScrambleAttemptPopUpPage>();
            var attempt = Get(() => (ScrambleAttemptPopUpPageViewModel)popup.BindingContext);
            Assert.Equal((1, "12.34", r.Round.Scrambles[0].Scramble), Get(() => (attempt.AttemptNumber, attempt.ResultTimeSpan.ConvertToString(), attempt.Scramble)));
            Tap(popup, "3D");
            Until(() => attempt.Is3DSelected, "the 3D view");
            // Sharing writes a DeviceLog entry that carries the player, the time and the scramble.
            Tap(popup, Glyph("fa-share-alt"));
            Until(() => DeviceLog.Entries.Any(e => e.Contains("Player: Bea") && e.Contains("12.34") && e.Contains(attempt.Scramble)), "the shared attempt");
            TestApp.On(popup.TapBackground);

            // Player cells come from the sheet's bindable StackLayout and are keyed by nickname.
            // Child 0 of each cell is its kick control.
            var cells = Get(() => Find<StackLayout>(sheet).First(l => BindableLayout.GetItemsSource(l) != null).Children.Cast<Grid>().ToDictionary(c => ((Player)c.BindingContext).Nickname));
            // As host, the kick control shows on the other players' cells and not on my own.
            Assert.Equal((false, true, true), Get(() => (cells[r.Me.Nickname].Children[0].IsVisible, cells["Bea"].Children[0].IsVisible, cells["Cid"].Children[0].IsVisible)));
            Tap(cells["Bea"], Glyph("fa-times"));
            TestApp.WaitForDialog("Do you want to kick Bea?").Tap("YES");
            // The kick must remove Bea from the view model and from the room's players in the
            // database alike.
            Until(() => r.Vm.Players.Count == 2 && Do(() => PlayerRepo.GetAllPlayersInRoomAsync(r.Room.Id.ToString())).Count() == 2, "the kick");
        }

        [Fact]
        public void ScramblePreviewDrawsTheScrambleIn2DAnd3D()
        {
            var r = Start(1, true, "Bea");
            // Reveals the scramble so the preview of the puzzle state appears in MainView.
            Tap(r.Page, "Tap to see scramble");
            Until(() => r.Vm.IsScrambleStateVisible, "the scramble state");
            TestApp.On(() =>
            {
                // The preview is the Grid holding the PuzzleStateView, and its child with a
                // gesture recognizer opens the pop-up.
                var preview = (Grid)Find<PuzzleStateView>(Find<MainView>(r.Page).Single()).Single().Parent;
                var tap = (TapGestureRecognizer)preview.Children.Single(v => v.GestureRecognizers.Count > 0).GestureRecognizers[0];
                tap.Command.Execute(tap.CommandParameter);
            });
            var popup = TestApp.WaitForPage<ScrambleStatePopUpPage>();
            var web = Get(() => Find<WebView>(popup).Single());
            var scripts = new List<string>();
            // Subscribed before any tap, so every script the page evaluates is captured in order.
            TestApp.On(() => web.EvalRequested += (s, e) => scripts.Add(e.Script));
            Assert.Equal("file:///android_asset/CubePuzzleState.html", Get(() => ((UrlWebViewSource)web.Source).Url));
            var scramble = r.Round.Scrambles[0].Scramble;
            Tap(popup, "3D");
            // The expected strings match exactly, including the "250 " with its trailing space. 3D
            // draws with "cube" and 2D with "cube-net".
            Until(() => scripts.LastOrDefault() == $"drawScram(\"{scramble}\",\"cube\",\"3\", \"250 \")", "the 3D drawing");
            Tap(popup, "2D");
            Until(() => scripts.LastOrDefault() == $"drawScram(\"{scramble}\",\"cube-net\",\"3\", \"250 \")", "the 2D drawing");
            TestApp.On(popup.TapBackground);
            // Tapping the background closes the pop-up and leaves the competition room on top.
            TestApp.WaitForPage<CompetitionRoomTabbedPage>();
        }

        [Fact]
        public void ChatTabSendsAndShowsMessagesUnderTheRound()
        {
            // A joiner's match, hosted by Hal (Others[0]), so the room id is Hal's id.
            var r = Start(1, false, "Hal", "Bea");
            // Tab 2 is the chat, and the tab index is bound back to the view model.
            TestApp.On(() => Find<TabView>(r.Page).Single().SelectedIndex = 2);
            Assert.Equal(2, Get(() => r.Vm.SelectedTabIndex));
            var chat = Get(() => Find<ChatView>(r.Page).Single());
            TestApp.On(() => Find<CustomEntryWithValidation>(chat).Single().Entry.Text = "hello");
            Tap(chat, Glyph("fa-paper-plane"));
            // Sending clears the message and starts a pause shown as a countdown in the
            // placeholder, so the next send must wait.
            Until(() => r.Vm.ChatModels?.Count == 1 && r.Vm.ChatEntryPlaceholder == "Send a message in 4" && r.Vm.Message == "", "my message and the pause");
            // Hal's message, written straight to the round's chat node by another client.
            Do(() => ChatRepo.AddChatInRound(r.Round.Id.ToString(), new Chat { SenderId = r.Others[0].Id, Content = "hi", ParentInboxId = r.Round.Id.ToString() }));
            Until(() => r.Vm.ChatModels.Count == 2, "Hal's message");
            Assert.Equal(new[] { (r.Me.Nickname, "hello"), ("Hal", "hi") }, Get(() => r.Vm.ChatModels.Select(c => (c.Username, c.Chat.Content)).ToArray()));
            Assert.Equal(r.Round.Id.ToString(), Do(() => ChatRepo.GetAllChatsByRoundId(r.Round.Id.ToString()))[0].ParentInboxId);
            // When the countdown ends, sending is enabled again and the placeholder is restored.
            Until(() => r.Vm.IsSendEnabled && r.Vm.ChatEntryPlaceholder == "Type message...", "sending again");

            // A message from a player who has left the match shows without a name.
            Do(() => PlayerRepo.DeletePlayerInRoomAsync(r.Room.Id, r.Others[1].Id));
            Until(() => r.Vm.Players.Count == 2, "Bea gone");
            Do(() => ChatRepo.AddChatInRound(r.Round.Id.ToString(), new Chat { SenderId = r.Others[1].Id, Content = "bye" }));
            Until(() => r.Vm.ChatModels.Count == 3, "Bea's last message");
            // The sender is no longer in Players, so the message shows an empty name and the
            // placeholder avatar.
            Assert.Equal(("", "userplaceholder.png"), Get(() => (r.Vm.ChatModels[2].Username, r.Vm.ChatModels[2].AvatarImage)));
        }

        [Fact]
        public void LeavingOrKickedDuringAMatch()
        {
            // A joiner leaves while Hal hosts.
            var r = Start(3, false, "Hal", "Bea");
            // Counting the dialogs shown so far lets the test check that only the leave
            // confirmation appears after it.
            var shown = UserDialogs.Shown.Count;
            Tap(NavigationPage.GetTitleView(r.Page), Glyph("fa-sign-out"));
            TestApp.WaitForDialog("Do you want to leave the room?").Tap("LEAVE");
            TestApp.WaitForPage<PlayOptionsPage>();
            // My leaving deletes only my own player, so Hal and Bea stay in the room.
            Assert.Equal(new[] { "Bea", "Hal" }, Do(() => PlayerRepo.GetAllPlayersInRoomAsync(r.Room.Id.ToString())).Select(p => p.Nickname).OrderBy(n => n));
            Assert.Single(UserDialogs.Shown.Skip(shown));

            // A new match in which Hal, the host, leaves; this client is then told the game has
            // ended.
            r = Start(3, false, "Hal", "Bea");
            Do(() => PlayerRepo.DeletePlayerInRoomAsync(r.Room.Id, r.Others[0].Id));
            TestApp.WaitForDialog("Host decided to end the game.");
            TestApp.WaitForPage<PlayOptionsPage>();
            // My own player is also removed from the room.
            Until(() => Mine(r) == null, "my player deleted");

            // A host alone in the room leaves, and the round itself is deleted.
            r = Start(3, true);
            Tap(NavigationPage.GetTitleView(r.Page), Glyph("fa-sign-out"));
            TestApp.WaitForDialog("Do you want to leave the room?").Tap("LEAVE");
            TestApp.WaitForPage<PlayOptionsPage>();
            Assert.Null(Do(() => RoundRepo.GetRoundById(r.Round.Id.ToString())));

            // Deleting my own player while Hal hosts is read as a kick.
            r = Start(1, false, "Hal");
            Do(() => PlayerRepo.DeletePlayerInRoomAsync(r.Room.Id, r.Me.Id));
            TestApp.WaitForDialog("You have been kicked by the host.");
            TestApp.WaitForPage<PlayOptionsPage>();
        }

        [Fact]
        public void TimerSettingsFromTheMatchApplyOnReturnWithManualInput()
        {
            var r = Start(2, true, "Bea");
            // Preferences persist across tests in the process, so the finally block puts back the
            // values the other tests expect.
            try
            {
                Tap(NavigationPage.GetTitleView(r.Page), Glyph("fa-cog"));
                var settings = TestApp.WaitForPage<TimerSettingsPage>();
                // The first two switches off and the third on: the later steps show that starting
                // no longer needs a hold, the time is hidden, and manual input is offered.
                TestApp.On(() => { var s = Find<Switch>(settings).ToList(); s[0].IsToggled = s[1].IsToggled = false; s[2].IsToggled = true; });
                // Going back returns to the room, which must read the settings again.
                TestApp.Run(Get(() => (TimerSettingsPageViewModel)settings.BindingContext).GoBackCommand);
                TestApp.WaitForPage<CompetitionRoomTabbedPage>();
                Until(() => r.Vm.IsManualTimeInputSettingEnabled, "the settings read again");

                Tap(r.Page, "Tap to see scramble");
                var start = StartButton(r);
                // With hold-to-start off, an immediate press and release starts the solve.
                TestApp.On(start.SendPressed);
                TestApp.On(start.SendReleased);
                Until(() => r.Vm.IsPlayerSolving && r.Vm.TimerText == "Solve", "solving without the time shown");
                Stop(r);
                Tap(r.Page, "Submit");
                Until(() => Attempts(r).Count == 1, "the first result");
                OtherSolves(r, r.Others[0], "20.00");

                Until(() => r.Vm.IsScrambleCoverVisible, "the second scramble");
                Tap(r.Page, "Tap to see scramble");
                Until(() => r.Vm.IsScrambleStateVisible, "the scramble state");
                // ADD TIME opens the manual input, and an empty entry counts as an error.
                Tap(r.Page, "ADD TIME");
                var entry = Get(() => Find<CustomEntryWithValidation>(Find<MainView>(r.Page).Single()).Single());
                Until(() => r.Vm.IsManualTimeInputVisible && r.Vm.IsSubmitManualTimeInputError, "the time input");
                // Typed digits are read as hundredths, so "6000" becomes 60.00, which still counts
                // as an error, while "1234" below becomes 12.34 and clears it.
                TestApp.On(() => entry.Entry.Text = "6000");
                Until(() => r.Vm.TimeEntered == "60.00" && r.Vm.IsSubmitManualTimeInputError, "seconds refused");
                // "0" empties the entered time and leaves the entry without an error.
                TestApp.On(() => entry.Entry.Text = "0");
                Until(() => r.Vm.TimeEntered == "" && !entry.HasError, "zero emptied");
                TestApp.On(() => entry.Entry.Text = "1234");
                Until(() => r.Vm.TimeEntered == "12.34" && !r.Vm.IsSubmitManualTimeInputError, "a valid time");
                // DNF replaces the typed time.
                Tap(r.Page, "DNF");
                Until(() => r.Vm.TimeEntered == "DNF", "DNF entered");
                Tap(r.Page, "SUBMIT");
                Until(() => Attempts(r).Count == 2, "the manual result");
                Assert.Equal("DNF", Attempts(r).Single(a => a.AttemptNumber == 2).Result);
                Assert.Equal(("DNF", false), Get(() => (r.Vm.TimerText, r.Vm.IsManualTimeInputVisible)));
            }
            finally
            {
                // Runs on the UI loop, as the preferences are read there.
                TestApp.On(() => { Preferences.Set("IsHoldToStart", true); Preferences.Set("IsTimerDisplayed", true); Preferences.Set("IsManualTimeInput", false); });
            }
        }

        [Fact]
        public void ViewResultsOpensTheResultsPageOnceEnabledAndNoKickAfterTheEnd()
        {
            // A one-scramble match, so a single solve from each player ends it.
            var r = Start(1, true, "Bea");
            Solve(r);
            OtherSolves(r, r.Others[0], "20.00");
            Until(() => r.Vm.IsEndOfMatch, "the end of the match");
            var shown = UserDialogs.Shown.Count;
            // Tapping the kick glyph after the match has ended.
            Tap(Get(() => Find<Grid>(r.Page).First(c => c.BindingContext is Player p && p.Nickname == "Bea")), Glyph("fa-times"));
            Assert.Equal(shown, UserDialogs.Shown.Count); // no kick once the match has ended
            // The button is found by its current text, so it is found during the countdown too.
            var results = Get(() => Find<Button>(r.Page).Single(b => Shown(b) && b.Text == r.Vm.ResultsButtonText));
            // A click while the button still counts down leaves the navigation page in place.
            TestApp.On(results.SendClicked);
            Until(() => r.Vm.ResultsButtonText == "View Results", "View Results");
            Assert.IsType<NavPage>(Get(() => Application.Current.MainPage));
            TestApp.On(results.SendClicked);
            Until(() => Application.Current.MainPage is ResultsPage, "the results page");
            var vm = Get(() => (ResultsPageViewModel)Application.Current.MainPage.BindingContext);
            Assert.Equal(("333", false), Get(() => (vm.CurrentEventNameCode, vm.IsAverageOf5)));
            // Sorting on n != "Bea" puts Bea first, so the check holds whichever of the two
            // players took gold.
            Assert.Equal(new[] { "Bea", r.Me.Nickname }, Get(() => new[] { vm.GoldPlayer.PlayerName, vm.SilverPlayer.PlayerName }.OrderBy(n => n != "Bea")));
        }

        [Fact]
        public void QuittingTheResultsOfAMatchStartedFromTheLobbyIsNoKick()
        {
            // Race is filled by hand here because the match starts through the real create-room
            // and lobby flow, not through Start.
            var r = new Race { Others = new List<Player> { new Player { Id = Guid.NewGuid(), Nickname = "Bea", PlayerRole = "Joiner", PlayerStatus = "Ready" } } };
            SignIn("Me" + Guid.NewGuid().ToString("N").Substring(0, 6));
            r.Me = Get(() => PrismApplicationBase.Current.Container.Resolve<ICurrentAppUser>().CurrentPlayer);
            // Creates a 3-solve room as its host.
            TestApp.Run(TestApp.ViewModelOf<PlayOptionsPage, PlayOptionsPageViewModel>().NavigateToCreateRoomPageCommand);
            var create = TestApp.ViewModelOf<CreateRoomPage, CreateRoomPageViewModel>();
            TestApp.Run(create.SelectNumberOfSolvesCommand, Get(() => create.NumberOfSolvesModels.First(s => s.NumberOfSolves == 3)));
            TestApp.Run(create.CreateRoomCommand);
            var lobby = TestApp.ViewModelOf<LobbyPage, LobbyPageViewModel>();
            Do(() => PlayerRepo.AddOrUpdatePlayerInRoomAsync(r.Me.Id, r.Others[0]));
            Until(() => lobby.IsGameReadyToStart, "everyone ready");
            TestApp.Run(lobby.StartGameCommand);

            r.Page = TestApp.WaitForPage<CompetitionRoomTabbedPage>();
            r.Vm = Get(() => (CompetitionRoomTabbedPageViewModel)r.Page.BindingContext);
            r.Room = Do(() => new RoomRepository().GetRoomById(r.Me.Id.ToString()));
            r.Round = Do(() => RoundRepo.GetRoundById(r.Room.CurrentActiveRound));
            Until(() => !r.Vm.IsBusy && r.Vm.Players?.Count == 2 && r.Vm.PlayerAttempts != null, "the competition room");
            for (var i = 0; i < 3; i++)
            {
                Solve(r);
                OtherSolves(r, r.Others[0], "20.00");
            }
            Until(() => r.Vm.ResultsButtonText == "View Results", "View Results");
            TestApp.On(Get(() => Find<Button>(r.Page).Single(b => Shown(b) && b.Text == "View Results")).SendClicked);
            Until(() => Application.Current.MainPage is ResultsPage, "the results page");

            var shown = UserDialogs.Shown.Count;
            TestApp.Run(Get(() => (ResultsPageViewModel)Application.Current.MainPage.BindingContext).QuitRoomCommand);
            TestApp.WaitForDialog("Do you want to leave the room?").Tap("LEAVE");
            TestApp.WaitForPage<PlayOptionsPage>();
            // Gives any late listener time to show a dialog before the test checks that none did.
            Thread.Sleep(500);
            Assert.DoesNotContain(UserDialogs.Shown.Skip(shown), d => d.Message != null && (d.Message.Contains("kicked") || d.Message.Contains("end the game")));
        }

        // The rules a race rests on.

        [Fact]
        public void HoldPastHalfASecondArmsTheTimerAndAShorterHoldDoesNot()
        {
            // The start button turns orange while held and green once armed.
            var r = Start(1, true, "Bea");
            Tap(r.Page, "Tap to see scramble");
            Until(() => r.Vm.IsStartButtonVisible, "scrambling");
            var start = StartButton(r);
            TestApp.On(start.SendPressed);
            Until(() => r.Vm.TimerTextColor == Color.Orange, "orange");
            TestApp.On(start.SendReleased);
            // After a short hold, waiting 700 ms shows that no solve was started.
            Thread.Sleep(700);
            Assert.Equal((false, "0.00", "Scrambling"), (Get(() => r.Vm.IsPlayerSolving), Get(() => r.Vm.TimerText), MyStatus(r)));
            // Timing starts just before the press, so the range below measures how long the hold
            // took to arm.
            var held = System.Diagnostics.Stopwatch.StartNew();
            TestApp.On(start.SendPressed);
            Until(() => r.Vm.TimerTextColor == Color.Green, "green");
            // Arming takes at least 500 ms; the 5000 ms ceiling only allows for a slow machine.
            Assert.InRange(held.ElapsedMilliseconds, 500, 5000);
            TestApp.On(start.SendReleased);
            Until(() => r.Vm.IsPlayerSolving, "solving");
        }

        [Fact]
        public void PenaltiesAreWorkedOutFromTheRawTime()
        {
            var r = Start(1, true, "Bea");
            Time(r);
            var raw = Get(() => r.Vm.ElapsedTime);
            // +2 is worked out from the raw elapsed time, e.g. 3.21 raw gives 5.21.
            var plusTwo = (raw + TimeSpan.FromSeconds(2)).ConvertToString();
            Assert.Equal(raw.ConvertToString(), Get(() => r.Vm.TimerText));
            // The sequence shows that penalties never stack: +2, undo back to raw, DNF, undo back
            // to raw, +2 again. Each is computed from the raw time, and the last one is stored.
            foreach (var (button, shows) in new[] { ("+2", plusTwo), (Glyph("fa-undo"), raw.ConvertToString()), ("DNF", "DNF"), (Glyph("fa-undo"), raw.ConvertToString()), ("+2", plusTwo) })
            {
                Tap(r.Page, button);
                Until(() => r.Vm.TimerText == shows, shows);
            }
            Tap(r.Page, "Submit");
            Until(() => Attempts(r).Count == 1, "the attempt");
            Assert.Equal(plusTwo, Attempts(r)[0].Result);
        }

        [Fact]
        public void NextScrambleWaitsForEveryPlayerDoneOnItAndTheLastEndsTheMatch()
        {
            var r = Start(2, true, "Bea", "Cid");
            Solve(r);
            OtherSolves(r, r.Others[0], "20.00");
            var cid = r.Others[1];
            // Cid is Done but on an unknown scramble, so Cid is not done on the current one.
            cid.PlayerStatus = "Done";
            cid.LastScrambleSolvedId = Guid.NewGuid();
            Do(() => PlayerRepo.AddOrUpdatePlayerInRoomAsync(r.Room.Id, cid));
            Until(() => r.Vm.Players.All(p => p.PlayerStatus == "Done"), "everyone Done, Cid on another scramble");
            // Everyone shows Done, yet the match waits on attempt 1 because Cid's last scramble is
            // not the current one.
            Assert.Equal(("Waiting for other players to finish...", 1), Get(() => (r.Vm.Scramble, r.Vm.CurrentRound.CurrentActiveAttemptNumber)));
            // With Cid gone, every remaining player is Done on scramble 1, so the match moves on.
            Do(() => PlayerRepo.DeletePlayerInRoomAsync(r.Room.Id, cid.Id));
            Until(() => r.Vm.Scramble == r.Round.Scrambles[1].Scramble && r.Vm.CurrentRound.CurrentActiveAttemptNumber == 2, "the second scramble once Cid left");

            Solve(r);
            // My solve of the last scramble does not end the match while Bea is still on it.
            Until(() => r.Vm.Players.Single(p => p.Id == r.Me.Id).LastScrambleSolvedId == r.Round.Scrambles[1].Id, "my last solve");
            Assert.False(Get(() => r.Vm.IsEndOfMatch));
            OtherSolves(r, r.Others[0], "20.00");
            // Ending the match also disables the main view.
            Until(() => r.Vm.IsEndOfMatch && !r.Vm.IsMainViewEnabled, "the end of the match");
        }

        [Fact]
        public void TableIsBuiltFromTheAttemptsWithDnfs()
        {
            var r = Start(5, true, "Bea", "Cid");
            // Written out of attempt order; the table places them by AttemptNumber. Bea's Best is
            // 10.00 and Worst is DNF, and the Ave drops both and averages 13.00, 11.00 and 12.00
            // to 12.00.
            foreach (var (n, result) in new[] { (5, "12.00"), (1, "13.00"), (3, "11.00"), (2, "DNF"), (4, "10.00") })
                Attempt(r, r.Others[0], n, result);
            // Cid has two DNFs among three results, so Ave is DNF, and the two missing attempts
            // show as empty cells (the double spaces).
            foreach (var (n, result) in new[] { (1, "DNF"), (2, "1:02.50"), (3, "DNF") })
                Attempt(r, r.Others[1], n, result);
            var grid = Get(() => Find<SfDataGrid>(r.Page).Single(Shown));
            Until(() => Cells(grid, RowOf(r, "Bea"), 9) == "Bea 13.00 DNF 11.00 10.00 12.00 10.00 DNF 12.00"
                && Cells(grid, RowOf(r, "Cid"), 9) == "Cid DNF 1:02.50 DNF   1:02.50 DNF DNF", "the table");
            // My row has seven empty cells and an Ave of DNF.
            Assert.Equal($"{r.Me.Nickname}        DNF", Cells(grid, RowOf(r, r.Me.Nickname), 9));
        }

        [Fact]
        public void GridTapsOpenOnlyARecordedAttempt()
        {
            var r = Start(3, true, "Bea");
            Attempt(r, r.Others[0], 1, "10.00");
            Attempt(r, r.Others[0], 2, "11.00");
            var grid = Get(() => Find<SfDataGrid>(r.Page).Single(Shown));
            // Three solves give seven columns: the name, attempts 1 to 3, Best, Worst and Ave.
            Assert.Equal("Player 1 2 3 Best Worst Ave", Cells(grid, 0, 7));
            int bea = RowOf(r, "Bea"), me = RowOf(r, r.Me.Nickname);
            Until(() => grid.GetCellText(bea, 2) == "11.00", "Bea's times");
            // These taps hit the header, Bea's name, her empty attempt 3, her Best, her Ave and my
            // empty attempt 1, then her attempt 2. A stack count of 1 below shows that only the
            // last tap opened a pop-up.
            foreach (var (row, column) in new[] { (0, 1), (bea, 0), (bea, 3), (bea, 4), (bea, 6), (me, 1), (bea, 2) })
                TestApp.On(() => grid.TapCell(row, column));
            var popup = TestApp.WaitForPage<ScrambleAttemptPopUpPage>();
            var attempt = Get(() => (ScrambleAttemptPopUpPageViewModel)popup.BindingContext);
            Assert.Equal((1, 2, "11.00", r.Round.Scrambles[1].Scramble), Get(() => (PopupNavigation.PopupStack.Count, attempt.AttemptNumber, attempt.ResultTimeSpan.ConvertToString(), attempt.Scramble)));
        }

        /// <summary>
        /// Holds one match's state. Beeps and ButtonTexts are filled by the handlers Start hooks to
        /// the view model.
        /// </summary>
        private class Race
        {
            public Room Room; public SolveAttemptRound Round; public Player Me; public List<Player> Others;
            public CompetitionRoomTabbedPage Page; public CompetitionRoomTabbedPageViewModel Vm;
            /// <summary>
            /// ButtonTexts is added to under a lock from the view model's PropertyChanged handler.
            /// </summary>
            public int Beeps; public List<string> ButtonTexts = new List<string>();
        }

        // Signs in, starts a match as LobbyPageViewModel's start game does (the players, the round with its scrambles,
        // the room as Playing) and takes this client to the competition room as the lobby does.
        private static Race Start(int solves, bool host, params string[] others)
        {
            var r = new Race();
            // A random suffix signs in a new player for each match.
            SignIn("Me" + Guid.NewGuid().ToString("N").Substring(0, 6));
            r.Me = Get(() => PrismApplicationBase.Current.Container.Resolve<ICurrentAppUser>().CurrentPlayer);
            // When this client is not the host, the first other player hosts and everyone else
            // joins.
            r.Others = others.Select((name, i) => new Player { Id = Guid.NewGuid(), Nickname = name, PlayerRole = !host && i == 0 ? "Host" : "Joiner", PlayerStatus = "Ready" }).ToList();
            // The room's id is the host player's id.
            var roomId = host ? r.Me.Id : r.Others[0].Id;
            r.Round = new SolveAttemptRound { Id = Guid.NewGuid(), RoomId = roomId, EventNameCode = "333", NumberOfSolves = solves };
            for (var i = 1; i <= solves; i++)
                r.Round.Scrambles.Add(new ScrambleAttempt { Id = Guid.NewGuid(), AttemptNumber = i, Scramble = new ScrambleGenerator().GenerateScramble("333") });
            r.Room = new Room { Id = roomId, EventNameCode = "333", MaxPlayers = 4, NumberOfSolves = solves, Status = "Playing", CurrentActiveRound = r.Round.Id.ToString() };
            // Me is the app's current player object, so it is changed on the UI loop.
            TestApp.On(() => { r.Me.PlayerRole = host ? "Host" : "Joiner"; r.Me.PlayerStatus = "Ready"; r.Me.CurrentRoomId = roomId; });
            foreach (var player in r.Others.Prepend(r.Me))
                Do(() => PlayerRepo.AddOrUpdatePlayerInRoomAsync(player.CurrentRoomId = roomId, player));
            Do(() => RoundRepo.AddOrUpdateRound(r.Round));
            Do(() => new RoomRepository().AddOrUpdateRoom(r.Room));

            // Attaches the counters as soon as navigation reaches the room, before the first beep
            // or button-text change can be missed.
            void Hook(Page page)
            {
                if (!(page is CompetitionRoomTabbedPage p)) return;
                var vm = (CompetitionRoomTabbedPageViewModel)p.BindingContext;
                vm.BeepSound.PropertyChanged += (s, e) => { if (e.PropertyName == "CurrentState" && vm.BeepSound.CurrentState == MediaElementState.Playing) r.Beeps++; };
                vm.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(vm.ResultsButtonText)) lock (r.ButtonTexts) r.ButtonTexts.Add(vm.ResultsButtonText); };
            }
            // Navigated is static, so the hook is removed in finally to keep it from firing on
            // later navigations.
            PageNavigationService.Navigated += Hook;
            try
            {
                // The absolute path replaces the navigation stack with the room and passes the
                // round and room ids.
                TestApp.On(() => new PageNavigationService { Page = TestApp.CurrentPage }.NavigateAsync("/NavPage/CompetitionRoomTabbedPage",
                    new NavigationParameters { { "CurrentRoundId", r.Room.CurrentActiveRound }, { "CurrentRoomId", r.Room.Id } }));
                r.Page = TestApp.WaitForPage<CompetitionRoomTabbedPage>();
            }
            finally { PageNavigationService.Navigated -= Hook; }
            r.Vm = Get(() => (CompetitionRoomTabbedPageViewModel)r.Page.BindingContext);
            // The room has loaded once it is no longer busy, lists every player and has its
            // attempts.
            Until(() => !r.Vm.IsBusy && r.Vm.Players?.Count == others.Length + 1 && r.Vm.PlayerAttempts != null, "the competition room");
            return r;
        }

        // Signs in and closes the welcome pop-up.
        private static void SignIn(string nickname)
        {
            TestApp.SignIn(nickname);
            // The welcome pop-up is the current page right after signing in.
            TestApp.On(((CarePopUpPage)TestApp.CurrentPage).TapBackground);
            TestApp.WaitForPage<PlayOptionsPage>();
        }

        // Times a solve on the timer screen: reveal, hold past the threshold, release, stop.
        private static void Time(Race r, Action whileSolving = null)
        {
            // Each timed solve begins with the scramble under its cover.
            Until(() => r.Vm.IsScrambleCoverVisible, "a new scramble");
            Tap(r.Page, "Tap to see scramble");
            Until(() => r.Vm.IsStartButtonVisible && MyStatus(r) == "Scrambling", "scrambling");
            var start = StartButton(r);
            TestApp.On(start.SendPressed);
            // Green means the hold has passed the threshold and the timer is armed.
            Until(() => r.Vm.TimerTextColor == Color.Green, "armed");
            TestApp.On(start.SendReleased);
            Until(() => r.Vm.IsPlayerSolving && MyStatus(r) == "Solving", "solving");
            whileSolving?.Invoke();
            Stop(r);
        }

        private static void Stop(Race r)
        {
            // The stop button is found as the one shown button with a Clicked behavior, not by its
            // text.
            TestApp.On(() => Find<Button>(r.Page).Single(b => Shown(b) && Has(b, "Clicked")).SendClicked());
            Until(() => r.Vm.IsSubmitScoreButtonVisible, "submit");
        }

        private static void Solve(Race r)
        {
            Time(r);
            Tap(r.Page, "Submit");
            // A submit is done when the start button is back and the submit button is gone.
            Until(() => r.Vm.IsStartButtonVisible && !r.Vm.IsSubmitScoreButtonVisible, "submitted");
        }

        /// <summary>
        /// number is 1-based, so attempt n points at the scramble at index n - 1.
        /// </summary>
        private static void Attempt(Race r, Player p, int number, string result) =>
            Do(() => AttemptRepo.AddAttemptToRoundAsync(r.Round.Id, new PlayerAttempt { Id = Guid.NewGuid(), PlayerId = p.Id, Result = result, SolveAttemptRoundId = r.Round.Scrambles[number - 1].Id, AttemptNumber = number }));

        // Another client submits a result for the current scramble, as SubmitScore does.
        private static void OtherSolves(Race r, Player p, string result)
        {
            // The attempt number is taken from the room's view model, so the result lands on the
            // scramble this client is on.
            var number = Get(() => r.Vm.CurrentRound.CurrentActiveAttemptNumber);
            Attempt(r, p, number, result);
            // Done together with LastScrambleSolvedId is the pair the next-scramble rule checks.
            p.LastScrambleSolvedId = r.Round.Scrambles[number - 1].Id;
            p.PlayerStatus = "Done";
            Do(() => PlayerRepo.AddOrUpdatePlayerInRoomAsync(r.Room.Id, p));
        }

        /// <summary>
        /// Cells are joined with single spaces, so empty cells show up as extra spaces in the
        /// expected strings.
        /// </summary>
        private static string Cells(SfDataGrid grid, int row, int count) => Get(() => string.Join(" ", Enumerable.Range(0, count).Select(c => grid.GetCellText(row, c))));

        // The table's rows follow the players' order; row 0 is the header.
        private static int RowOf(Race r, string nickname) => Get(() => r.Vm.Players.ToList().FindIndex(p => p.Nickname == nickname)) + 1;

        /// <summary>
        /// Null once my player is no longer in the room.
        /// </summary>
        private static Player Mine(Race r) => Do(() => PlayerRepo.GetAllPlayersInRoomAsync(r.Room.Id.ToString())).SingleOrDefault(p => p.Id == r.Me.Id);
        private static string MyStatus(Race r) => Mine(r)?.PlayerStatus;
        /// <summary>
        /// Reads the round's attempts straight from Firestore and keeps only this client's.
        /// </summary>
        private static List<PlayerAttempt> Attempts(Race r) => Do(() => Plugin.CloudFirestore.CrossCloudFirestore.Current.Instance.Collection("Rounds")
            .Document(r.Round.Id.ToString()).Collection("PlayerAttempts").GetAsync()).ToObjects<PlayerAttempt>().Where(a => a.PlayerId == r.Me.Id).ToList();

        /// <summary>
        /// Every descendant view of root that is a T.
        /// </summary>
        private static IEnumerable<T> Find<T>(Element root) => TestApp.Views(root).OfType<T>();

        // A tab's IsVisible hides its header in the strip (while solving), not its content.
        private static bool Shown(VisualElement v) => v.IsVisible && (v.Parent is TabViewItem || !(v.Parent is VisualElement parent) || Shown(parent));

        private static bool Has(Button b, string eventName) => b.Behaviors.OfType<EventToCommandBehavior>().Any(x => x.EventName == eventName);

        /// <summary>
        /// The first shown button with a Pressed behavior.
        /// </summary>
        private static Button StartButton(Race r) => Get(() => Find<Button>(r.Page).First(b => Shown(b) && Has(b, "Pressed")));

        // Taps the shown button with this text, or the shown view with a tap gesture around a label with it.
        private static void Tap(Element root, string text) => TestApp.On(() =>
        {
            // SingleOrDefault throws if two shown buttons share the text.
            var button = Find<Button>(root).SingleOrDefault(b => Shown(b) && b.Text == text);
            if (button != null) { button.SendClicked(); return; }
            // Falls back to the first shown, enabled view that has a gesture recognizer and a
            // label with the text, and assumes its first recognizer is a TapGestureRecognizer.
            var view = Find<View>(root).First(v => Shown(v) && v.IsEnabled && v.GestureRecognizers.Count > 0 && Find<Label>(v).Any(l => l.Text == text));
            var tap = (TapGestureRecognizer)view.GestureRecognizers[0];
            tap.Command.Execute(tap.CommandParameter);
        });

        /// <summary>
        /// Icon glyphs are looked up in the app resources, so they can be compared with button
        /// texts.
        /// </summary>
        private static string Glyph(string key) => Get(() => (string)Application.Current.Resources[key]);

        /// <summary>
        /// Runs f on the headless UI loop and returns its value.
        /// </summary>
        private static T Get<T>(Func<T> f) => HeadlessPlatform.Invoke(f);
        /// <summary>
        /// Blocks the test thread until the task finishes and rethrows its exception.
        /// </summary>
        private static void Do(Func<Task> f) => f().GetAwaiter().GetResult();
        private static T Do<T>(Func<Task<T>> f) => f().GetAwaiter().GetResult();
        /// <summary>
        /// Fails after 15 seconds, naming what was awaited.
        /// </summary>
        private static void Until(Func<bool> condition, string what) => HeadlessPlatform.WaitUntil(condition, TimeSpan.FromSeconds(15), what);
    }
}
