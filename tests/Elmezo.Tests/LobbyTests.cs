/*
 * Exercises the multiplayer lobby end to end: creating or joining a room, the live player list
 * with open slots, readiness, kicking, leaving, chat and starting the game. The app under test is
 * one client, while the other players are written straight into the same database through the
 * app's own repositories, so every change the lobby shows must arrive through its live listeners.
 * Helpers sign in, create a room from the app's form or host one from outside, join by room ID and
 * wait until the lobby has its first player list. Starting the game is checked by registering a
 * plain page under the competition room's name for the duration of the call, which records the
 * navigation parameters and how many times it opened. A created room takes the host's id as its
 * room id, so host.Id doubles as the room key throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Acr.UserDialogs;
using Elmezo.DataTemplate;
using Elmezo.Entity;
using Elmezo.Entity.Enums;
using Elmezo.Repositories;
using Elmezo.ViewModels;
using Elmezo.Views;
using Firebase.Database;
using Firebase.Database.Query;
using Plugin.CloudFirestore;
using Plugin.CloudFirestore.Reactive;
using System.Reactive.Linq;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Headless;
using Xunit;

namespace Elmezo.Tests
{
    /// <summary>
    /// The lobby. The app is one client; the other players are other clients of the same database, played
    /// through the app's repositories.
    /// </summary>
    public class LobbyTests
    {
        /// <summary>
        /// These shared repositories make the writes of the other clients, outside the app's own
        /// view models.
        /// </summary>
        static readonly PlayerRepository Players = new PlayerRepository();
        static readonly RoomRepository Rooms = new RoomRepository();
        static readonly ChatRepository Chats = new ChatRepository();

        [Fact]
        public void PlayersAreLiveHostFirstWithOpenSlotsAndOnlyRealPlayersCountForReadiness()
        {
            var host = SignIn("Hugo");
            var lobby = CreateRoom();
            // Ann's id starts with zeros so she sorts ahead of the host in the stored collection,
            // yet the lobby must still list the host first.
            var ann = AddPlayer(host.Id, "Ann", "NotReady", firstInTheCollection: true);
            HeadlessPlatform.WaitUntil(() => lobby.Players.Any(p => p.Id == ann.Id), what: "Ann in the list");
            TestApp.On(() =>
            {
                // With 4 seats and 2 players, the two empty slots show as entries with null
                // nicknames.
                Assert.Equal(new[] { "Hugo", "Ann", null, null }, lobby.Players.Select(p => p.Nickname));
                Assert.True(lobby.IsHostPresent);
                Assert.False(lobby.IsGameReadyToStart);
                // One child per slot, empty slots included.
                Assert.Equal(4, TestApp.CurrentPage.FindByName<FlexLayout>("playersLayout").Children.Count);
            });

            Players.UpdatePlayerStatusInRoomAsync(host.Id, ann, PlayerStatus.Ready).Wait();
            // Once Ann is ready the game can start: the two empty slots do not count against
            // readiness.
            HeadlessPlatform.WaitUntil(() => lobby.IsGameReadyToStart, what: "everyone ready, the open slots aside");
        }

        [Fact]
        public void ReadinessIsWrittenToTheRoomAndShownOnEveryClient()
        {
            var room = HostElsewhere();
            var me = SignIn("Jo");
            var lobby = JoinRoom(room.Id);
            // Re-reads the database on each call, so the waits below see the stored status and not
            // only the local one.
            string Stored() => Players.GetAllPlayersInRoomAsync(room.Id.ToString()).Result.Single(p => p.Id == me.Id).PlayerStatus;
            Assert.Equal("NotReady", Stored());

            TestApp.Run(lobby.PlayerReadyCommand);
            // Passes only when the database, the readiness flag and the player's own card all
            // agree.
            HeadlessPlatform.WaitUntil(() => Stored() == "Ready" && lobby.IsGameReadyToStart
                && lobby.Players.Single(p => p.Id == me.Id).PlayerStatus == "Ready", what: "ready everywhere");

            TestApp.Run(lobby.PlayerNotReadyCommand);
            HeadlessPlatform.WaitUntil(() => Stored() == "NotReady" && !lobby.IsGameReadyToStart
                && lobby.Players.Single(p => p.Id == me.Id).PlayerStatus == "NotReady", what: "not ready everywhere");
        }

        [Fact]
        public void HostKicksAJoinerAfterConfirming()
        {
            var host = SignIn("Kim");
            var lobby = CreateRoom();
            var ann = AddPlayer(host.Id, "Ann", "Ready");
            HeadlessPlatform.WaitUntil(() => lobby.Players.Any(p => p.Id == ann.Id), what: "Ann in the list");
            var card = HeadlessPlatform.Invoke(() => lobby.Players.Single(p => p.Id == ann.Id));

            TestApp.Run(lobby.KickPlayerCommand, card);
            // Kicking goes through a confirmation; only "YES" removes the player, after which only
            // the host is left in the database.
            TestApp.WaitForDialog("Do you want to kick Ann?").Tap("YES");
            HeadlessPlatform.WaitUntil(() => !lobby.Players.Any(p => p.Id == ann.Id), what: "Ann gone from the list");
            Assert.Equal(new[] { host.Id }, InRoom(host.Id).Select(p => p.Id));
        }

        [Fact]
        public void AJoinerCannotKickAndIsToldWhenKickedButNotWhenLeaving()
        {
            var room = HostElsewhere();
            var me = SignIn("Jo");
            var lobby = JoinRoom(room.Id);
            // Dialogs shown so far; counting from here lets the test tell new dialogs from old
            // ones.
            var before = UserDialogs.Shown.Count;
            TestApp.Run(lobby.KickPlayerCommand, HeadlessPlatform.Invoke(() => lobby.Players.Single(p => p.Id == room.Id)));
            // A joiner's kick does nothing: no dialog and both players still stored.
            Assert.Equal(before, UserDialogs.Shown.Count);
            Assert.Equal(2, InRoom(room.Id).Count());

            TestApp.Run(lobby.LeaveRoomCommand);
            TestApp.WaitForDialog("Do you want to leave the room?").Tap("LEAVE");
            TestApp.WaitForPage<PlayOptionsPage>();
            // After leaving, only the host (whose player id is the room id) remains.
            Assert.Equal(new[] { room.Id }, InRoom(room.Id).Select(p => p.Id));

            JoinRoom(room.Id);
            // The host client removes this player directly, which the lobby must notice and
            // report.
            Players.DeletePlayerInRoomAsync(room.Id, me.Id).Wait();
            TestApp.WaitForDialog("You have been kicked by the host.");
            TestApp.WaitForPage<PlayOptionsPage>();
            // Exactly one kick message since the count was taken, so leaving voluntarily earlier
            // raised none.
            Assert.Single(UserDialogs.Shown.Skip(before), d => d.Message == "You have been kicked by the host.");
        }

        [Fact]
        public void HostLeavesAfterConfirmingAndClearsTheChat()
        {
            var host = SignIn("Lea");
            var lobby = CreateRoom();
            // Chats are keyed by the room id, which for a created room is the host's id.
            Chats.AddChatInRound(host.Id.ToString(), new Chat { Content = "bye", SenderId = Guid.NewGuid() }).Wait();
            HeadlessPlatform.WaitUntil(() => lobby.ChatModels?.Count == 1, what: "the message");

            TestApp.Run(lobby.LeaveRoomCommand);
            TestApp.WaitForDialog("Do you want to leave the room?").Tap("LEAVE");
            TestApp.WaitForPage<PlayOptionsPage>();
            Assert.Empty(InRoom(host.Id));
            // Leaving as host removes both the players and the room's chat.
            Assert.Empty(Chats.GetAllChatsByRoundId(host.Id.ToString()).Result);
        }

        [Fact]
        public void OthersLeaveWhenTheHostEndsTheGame()
        {
            // The first message is written before this client joins, so it arrives before the
            // player names are known.
            var room = HostElsewhere();
            Chats.AddChatInRound(room.Id.ToString(), new Chat { Content = "welcome", SenderId = room.Id }).Wait();
            SignIn("Jo");
            var lobby = JoinRoom(room.Id);
            Chats.AddChatInRound(room.Id.ToString(), new Chat { Content = "bye", SenderId = room.Id }).Wait();
            HeadlessPlatform.WaitUntil(() => lobby.ChatModels?.Count == 2, what: "the messages");
            // The message already there came before the first list of players, so its sender has no name yet.
            TestApp.On(() => Assert.Equal(new[] { "", "Hana" }, lobby.ChatModels.Select(m => m.Username)));

            // The host leaves as LeaveRoom does it: the chat goes, then its player.
            new FirebaseClient("host").Child("Chats").Child(room.Id.ToString()).DeleteAsync().Wait();
            // Removing the host's player (id equal to the room id) is what the joiner reacts to.
            Players.DeletePlayerInRoomAsync(room.Id, room.Id).Wait();
            TestApp.WaitForDialog("Host decided to end the game.");
            TestApp.WaitForPage<PlayOptionsPage>();
            Assert.Empty(InRoom(room.Id));
            // The joiner also clears its chat and drops the host flag.
            TestApp.On(() => Assert.Empty(lobby.ChatModels));
            TestApp.On(() => Assert.False(lobby.IsHostPresent));
        }

        [Fact]
        public void ChatReachesEveryClientWithNamesAvatarsCooldownAndUnreadCount()
        {
            var host = SignIn("Max");
            var lobby = CreateRoom();
            var ann = AddPlayer(host.Id, "Ann", "NotReady");
            HeadlessPlatform.WaitUntil(() => lobby.Players.Any(p => p.Id == ann.Id), what: "Ann in the list");

            // A message from another player counts as unread while the chat view is closed.
            Chats.AddChatInRound(host.Id.ToString(), new Chat { Content = "hello", SenderId = ann.Id }).Wait();
            HeadlessPlatform.WaitUntil(() => lobby.ChatModels?.Count == 1 && lobby.UnreadMessagesCount == 1, what: "Ann's message, unread");
            TestApp.Run(lobby.ToggleChatViewVisibilityCommand);
            // Opening the chat resets the unread count to 0, and the sender's name and avatar come
            // from the player list.
            TestApp.On(() => Assert.Equal(("Ann", "Ann.png", 0), (lobby.ChatModels[0].Username, lobby.ChatModels[0].AvatarImage, lobby.UnreadMessagesCount)));

            // The countdown runs on a timer thread, one value a second: keep every value the placeholder takes.
            var placeholders = new List<string>();
            // Subscribed on the UI thread; the list is locked because the countdown changes the
            // placeholder from a timer thread.
            TestApp.On(() => lobby.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(lobby.ChatEntryPlaceholder))
                    lock (placeholders) placeholders.Add(lobby.ChatEntryPlaceholder);
            });
            TestApp.On(() => lobby.Message = "hi Ann");
            TestApp.Run(lobby.SendMessageCommand);
            HeadlessPlatform.WaitUntil(() => lobby.ChatModels.Count == 2, what: "my message");
            TestApp.On(() =>
            {
                // Sending clears the entry and adds the message as the current user's.
                Assert.Equal(("Max", "hi Ann", ""), (lobby.ChatModels[1].Username, lobby.ChatModels[1].Chat.Content, lobby.Message));
                Assert.Equal(0, lobby.UnreadMessagesCount);
                // Reaches the message list through the chat view's layout: a Grid whose first
                // child is a StackLayout whose first child is the CollectionView, so changing that
                // layout breaks this line.
                var list = (CollectionView)((StackLayout)((Grid)TestApp.CurrentPage.FindByName<ChatView>("chatView").Content).Children[0]).Children[0];
                var selector = (ChatDataTemplateSelector)list.ItemTemplate;
                // The template depends on the sender: another player's message gets the others'
                // template, our own gets the user template.
                Assert.Equal(selector.OthersMessageDataTemplate, selector.SelectTemplate(lobby.ChatModels[0], list));
                Assert.Equal(selector.UserMessageDataTemplate, selector.SelectTemplate(lobby.ChatModels[1], list));
            });
            Assert.Equal(new[] { "hello", "hi Ann" }, Chats.GetAllChatsByRoundId(host.Id.ToString()).Result.Select(c => c.Content));

            // A send starts a cooldown, and the placeholder counts down in it.
            HeadlessPlatform.WaitUntil(() => { lock (placeholders) return placeholders.Contains("Send a message in 4"); }, what: "the countdown");
            TestApp.On(() => lobby.Message = "too soon");
            // A send during the cooldown is not stored, as the count of 2 below shows.
            TestApp.Run(lobby.SendMessageCommand);
            // Longer timeout because the whole countdown has to run out.
            HeadlessPlatform.WaitUntil(() => { lock (placeholders) return placeholders.Contains("Type message..."); }, TimeSpan.FromSeconds(8), "the end of the countdown");
            // The page's own send control: a blank message is not stored and leaves the control enabled.
            var send = HeadlessPlatform.Invoke(() => TestApp.Views(TestApp.CurrentPage.FindByName<ChatView>("chatView")).OfType<Frame>().Single(f => f.GestureRecognizers.Count > 0));
            void TapSend(string text)
            {
                // Waits for the control to be enabled, since a tap on a disabled control would
                // prove nothing.
                HeadlessPlatform.WaitUntil(() => send.IsEnabled, what: "the send control enabled");
                TestApp.On(() => TestApp.Views(send.Parent).OfType<CustomControls.CustomEntryWithValidation>().Single().Entry.Text = text);
                TestApp.On(() => ((TapGestureRecognizer)send.GestureRecognizers[0]).SendTapped(send));
            }
            TapSend("  ");
            // Gives a wrongly stored blank message time to appear before counting.
            Thread.Sleep(300);
            Assert.Equal(2, Chats.GetAllChatsByRoundId(host.Id.ToString()).Result.Count);
            TapSend("bye");
            HeadlessPlatform.WaitUntil(() => Chats.GetAllChatsByRoundId(host.Id.ToString()).Result.Count == 3, what: "the message sent after a blank one");
        }

        [Fact]
        public void HostStartsTheGameOnceEveryoneIsReady()
        {
            var host = SignIn("Sam");
            var lobby = CreateRoom();
            var ann = AddPlayer(host.Id, "Ann", "NotReady");
            HeadlessPlatform.WaitUntil(() => lobby.Players.Any(p => p.Id == ann.Id), what: "Ann in the list");
            TestApp.Run(lobby.StartGameCommand);
            // With Ann not ready, starting does nothing and the room stays in the lobby.
            Assert.Equal("InLobby", Rooms.GetRoomById(host.Id.ToString()).Result.Status);

            Players.UpdatePlayerStatusInRoomAsync(host.Id, ann, PlayerStatus.Ready).Wait();
            HeadlessPlatform.WaitUntil(() => lobby.IsGameReadyToStart, what: "everyone ready");
            var statuses = new System.Collections.Concurrent.ConcurrentQueue<string>();
            // Watches the room document so the order of its status changes can be checked;
            // disposing stops the listener.
            using (CrossCloudFirestore.Current.Instance.Collection("CompetitionRooms").Document(host.Id.ToString())
                .AsObservable().Subscribe(room => statuses.Enqueue(room.ToObject<Room>().Status)))
            {
                var opened = EnterTheGame(() => TestApp.Run(lobby.StartGameCommand));
                var room = Rooms.GetRoomById(host.Id.ToString()).Result;
                var round = new RoundRepository().GetRoundById(room.CurrentActiveRound).Result;
                Assert.Equal((room.CurrentActiveRound, (object)host.Id), (opened["CurrentRoundId"], opened["CurrentRoomId"]));
                // Distinct keeps first occurrences in order, so the status must pass through
                // Loading before Playing.
                Assert.Equal(new[] { "InLobby", "Loading", "Playing" }, statuses.Distinct());
                Assert.Equal(1f, room.LoadingPercentage);
                // The round follows the created room's defaults: 3x3, 5 solves, owned by the
                // host's room.
                Assert.Equal(("333", 5, host.Id), (round.EventNameCode, round.NumberOfSolves, round.RoomId));
                Assert.Equal(new[] { 1, 2, 3, 4, 5 }, round.Scrambles.Select(a => a.AttemptNumber));
                // Each scramble is space-separated face turns, each one letter with an optional
                // prime or 2.
                Assert.All(round.Scrambles, a => Assert.Matches("^[RLUDFB]['2]?( [RLUDFB]['2]?)+$", a.Scramble));
            }
        }

        [Fact]
        public void AJoinerShowsTheLoadingAndFollowsTheHostIntoTheGame()
        {
            var room = HostElsewhere();
            SignIn("Jo");
            var lobby = JoinRoom(room.Id);
            room.Status = "Loading";
            Rooms.AddOrUpdateRoom(room).Wait();
            // A joiner sees the loading overlay as soon as the room status becomes Loading.
            HeadlessPlatform.WaitUntil(() => lobby.IsLoadingPageVisible, what: "the loading overlay");

            var round = new SolveAttemptRound { Id = Guid.NewGuid(), RoomId = room.Id, EventNameCode = "222", NumberOfSolves = 3 };
            new RoundRepository().AddOrUpdateRound(round).Wait();
            room.Status = "Playing";
            room.CurrentActiveRound = round.Id.ToString();
            // Writing Playing with the active round is enough for the joiner to open the game with
            // that round and room.
            var opened = EnterTheGame(() => Rooms.AddOrUpdateRoom(room).Wait());
            Assert.Equal((round.Id.ToString(), (object)room.Id), (opened["CurrentRoundId"], opened["CurrentRoomId"]));
        }

        [Fact]
        public void QrCodeAndEditButtonsOpenTheRoomPages()
        {
            var host = SignIn("Quinn");
            var lobby = CreateRoom();
            TestApp.Run(lobby.ViewRoomQRCodeCommand);
            var qr = TestApp.ViewModelOf<RoomQRCodePopUpPage, RoomQRCodePopUpPageViewModel>();
            // The QR value carries the room id inside a RoomId element.
            TestApp.On(() => Assert.Contains($"<RoomId>{host.Id}</RoomId>", qr.QRCodeValue));
            TestApp.On(() => ((Rg.Plugins.Popup.Pages.PopupPage)TestApp.CurrentPage).TapBackground());
            TestApp.WaitForPage<LobbyPage>();

            TestApp.Run(lobby.EditRoomDetailsCommand);
            var edit = TestApp.ViewModelOf<CreateRoomPage, CreateRoomPageViewModel>();
            // Editing reuses CreateRoomPage, loaded with the current room.
            HeadlessPlatform.WaitUntil(() => edit.IsForEditing && edit.CurrentRoom.Id == host.Id, what: "the room to edit");
            TestApp.On(() => edit.CurrentRoom.RoomName = "Renamed");
            TestApp.Run(edit.CreateRoomCommand);
            TestApp.WaitForPage<LobbyPage>();
            Assert.Equal("Renamed", Rooms.GetRoomById(host.Id.ToString()).Result.RoomName);

            // Back in the lobby it still listens once: the game opens once.
            EnterTheGame(() => TestApp.Run(lobby.StartGameCommand));
        }

        [Fact]
        public void ALobbyOpenedWithoutARoomSaysSoAndGoesBack()
        {
            SignIn("Nora");
            // Opened without room parameters, the lobby must not fail the navigation itself; it
            // reports the problem and goes back.
            var result = HeadlessPlatform.Invoke(() => new PageNavigationService { Page = TestApp.CurrentPage }.NavigateAsync("LobbyPage")).Result;
            Assert.Null(result.Exception);
            TestApp.WaitForDialog("Oops. Something went wrong in getting the room details.");
            TestApp.WaitForPage<PlayOptionsPage>();
        }

        // ---- helpers ----

        /// <summary>Signs in (the avatar named after the player) and closes the welcome pop-up with its button.</summary>
        static User SignIn(string nickname)
        {
            SynchronizationContext.SetSynchronizationContext(null);
            // The photo URL is the nickname plus ".png", which the chat test expects as the
            // avatar.
            var user = TestApp.SignIn(nickname, photoUrl: nickname + ".png");
            // Closes the welcome pop-up through its command, then waits for the play options.
            TestApp.Run(TestApp.ViewModelOf<CarePopUpPage, CarePopUpPageViewModel>().ClosePopUpCommand);
            TestApp.WaitForPage<PlayOptionsPage>();
            return user;
        }

        /// <summary>Creates a room (4 players, average of 5, 3x3) on CreateRoomPage and waits in its lobby.</summary>
        static LobbyPageViewModel CreateRoom()
        {
            TestApp.Run(TestApp.ViewModelOf<PlayOptionsPage, PlayOptionsPageViewModel>().NavigateToCreateRoomPageCommand);
            var create = TestApp.ViewModelOf<CreateRoomPage, CreateRoomPageViewModel>();
            // RoomTitles being set marks the form as loaded; creating earlier could use an empty
            // form.
            HeadlessPlatform.WaitUntil(() => create.RoomTitles != null, what: "the room form");
            TestApp.Run(create.CreateRoomCommand);
            return Lobby();
        }

        /// <summary>Joins a room by its ID on JoinRoomPage and waits in its lobby.</summary>
        static LobbyPageViewModel JoinRoom(Guid roomId)
        {
            TestApp.Run(TestApp.ViewModelOf<PlayOptionsPage, PlayOptionsPageViewModel>().NavigateToJoinRoomOptionsPageCommand);
            TestApp.Run(TestApp.ViewModelOf<JoinRoomOptionsPopUpPage, JoinRoomOptionsPopUpPageViewModel>().JoinUsingRoomIdCommand);
            var join = TestApp.ViewModelOf<JoinRoomPage, JoinRoomPageViewModel>();
            TestApp.On(() => join.RoomIdEntered = roomId.ToString());
            TestApp.Run(join.JoinRoomCommand);
            return Lobby();
        }

        static LobbyPageViewModel Lobby()
        {
            var lobby = TestApp.ViewModelOf<LobbyPage, LobbyPageViewModel>();
            // Players turns non-null once the first live list arrives, so callers can inspect it
            // right away.
            HeadlessPlatform.WaitUntil(() => lobby.Players != null, what: "the players");
            return lobby;
        }

        /// <summary>Another client hosts a room (4 players, mean of 3, 2x2), written as CreateRoomPage writes it.</summary>
        static Room HostElsewhere()
        {
            // The host's player id equals the room id, so tests use room.Id to find the host.
            var room = new Room { Id = Guid.NewGuid(), RoomName = "Hana's room", EventNameCode = "222", MaxPlayers = 4, NumberOfSolves = 3, Status = "InLobby", RoomOwner = "Hana" };
            Rooms.AddOrUpdateRoom(room).Wait();
            Players.AddOrUpdatePlayerInRoomAsync(room.Id, new Player { Id = room.Id, Nickname = "Hana", Avatar = "Hana.png", PlayerRole = "Host", PlayerStatus = "Ready" }).Wait();
            return room;
        }

        /// <summary>
        /// Runs start with a plain page registered in place of CompetitionRoomTabbedPage, and gives the parameters
        /// that page was opened with.
        /// </summary>
        static INavigationParameters EnterTheGame(Action start)
        {
            const string name = "CompetitionRoomTabbedPage";
            // Keeps the registered page type so it can be put back, or removed if there was none.
            var registered = HeadlessPlatform.Invoke(() => PageNavigationService.Pages.TryGetValue(name, out var type) ? type : null);
            TestApp.On(() => PageNavigationService.Pages[name] = typeof(GamePage));
            try
            {
                // The counter is static, so it is reset before each use.
                GamePage.Opened = 0;
                start();
                var page = TestApp.WaitForPage<GamePage>();
                // Gives a duplicate navigation time to happen, so the count of exactly 1 also
                // rules out a second listener.
                Thread.Sleep(300);
                Assert.Equal(1, GamePage.Opened);
                return HeadlessPlatform.Invoke(() => ((GamePage)page).Parameters);
            }
            finally
            {
                // Restores the registration even when the start or an assertion fails.
                TestApp.On(() => { if (registered == null) PageNavigationService.Pages.Remove(name); else PageNavigationService.Pages[name] = registered; });
            }
        }

        /// <summary>
        /// Records the parameters of its last arrival and counts every OnNavigatedTo in the static
        /// Opened.
        /// </summary>
        class GamePage : ContentPage, INavigationAware
        {
            public static int Opened;
            public INavigationParameters Parameters;
            public GamePage() => BindingContext = this;
            public void OnNavigatedTo(INavigationParameters parameters) { Parameters = parameters; Opened++; }
            public void OnNavigatedFrom(INavigationParameters parameters) { }
        }

        /// <summary>
        /// Blocks on the database read, giving the stored players rather than what the lobby shows.
        /// </summary>
        static System.Collections.Generic.IEnumerable<Player> InRoom(Guid roomId) => Players.GetAllPlayersInRoomAsync(roomId.ToString()).Result;

        /// <summary>Another client joins the room.</summary>
        static Player AddPlayer(Guid roomId, string nickname, string status, bool firstInTheCollection = false)
        {
            var id = Guid.NewGuid().ToString();
            // With firstInTheCollection the first eight hex digits are zeroed, so the id sorts
            // before random ids while keeping the rest unique.
            var player = new Player { Id = Guid.Parse(firstInTheCollection ? "00000000" + id.Substring(8) : id), Nickname = nickname, Avatar = nickname + ".png", PlayerRole = "Joiner", PlayerStatus = status };
            Players.AddOrUpdatePlayerInRoomAsync(roomId, player).Wait();
            return player;
        }
    }
}
