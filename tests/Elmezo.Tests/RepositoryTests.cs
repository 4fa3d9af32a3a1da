/*
 * Checks the repositories and the Firestore, Realtime Database, auth and storage clients they use
 * by writing data and reading it back. It also records the change streams listeners see:
 * snapshots, removals and insert and delete events. Most tests first clear the context with
 * NoUiLoop. ListenersPostToTheUiLoopInOrder instead installs a QueueContext to show that callbacks
 * are posted and held until the loop runs. Every id, email and file name is a fresh Guid, because
 * data stays behind between tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Elmezo.Entity;
using Elmezo.Entity.Enums;
using Elmezo.Repositories;
using Firebase.Database;
using Firebase.Database.Query;
using Firebase.Database.Streaming;
using Plugin.CloudFirestore;
using Plugin.CloudFirestore.Reactive;
using Plugin.FirebaseAuth;
using Plugin.FirebaseStorage;
using Xunit;

namespace Elmezo.Tests
{
    // The repositories on the in-memory stand-ins. The database lives as long as the process, so every
    // test uses its own ids. xunit runs tests under a SynchronizationContext of its own; each test drops
    // it, so listeners call back synchronously as they do off the UI loop.
    public class RepositoryTests
    {
        static void NoUiLoop() => SynchronizationContext.SetSynchronizationContext(null);

        [Fact]
        public async Task UserIsFoundByEmailAndUid()
        {
            NoUiLoop();
            var users = new UserRepository();
            // A fresh uid and email keep this user apart from any stored by earlier tests.
            var user = new User { Id = Guid.NewGuid(), Uid = Guid.NewGuid().ToString("N"), Email = $"{Guid.NewGuid():N}@mail.example", Energy = 5 };
            await users.AddOrUpdateUser(user);
            await users.UpdateUserEnergy(user, 3);

            var found = await users.GetUserByEmailAndFirebaseId(user.Email, user.Uid);
            // The lookup returns a new object read from storage, so the energy of 3 must have been
            // written by UpdateUserEnergy.
            Assert.NotSame(user, found);
            Assert.Equal((user.Id, user.Uid, 3), (found.Id, found.Uid, found.Energy));
            // A lookup needs both the email and the uid to match.
            Assert.Null(await users.GetUserByEmailAndFirebaseId(user.Email, "another uid"));
        }

        [Fact]
        public async Task PlayerIsAddedUpdatedAndDeletedInARoom()
        {
            NoUiLoop();
            var players = new PlayerRepository();
            var roomId = Guid.NewGuid();
            var player = new Player { Id = Guid.NewGuid(), CurrentRoomId = roomId, Nickname = "Ann", PlayerRole = "Joiner", PlayerStatus = "NotReady" };
            var room = CrossCloudFirestore.Current.Instance.Collection("CompetitionRooms").Document(roomId.ToString()).Collection("Players");
            var seen = new List<string>();
            var removed = new List<Player>();
            // Each snapshot is recorded as its players' statuses joined by commas, so an empty
            // collection records "".
            using (room.AsObservable().Subscribe(s => seen.Add(string.Join(",", s.ToObjects<Player>().Select(p => p.PlayerStatus)))))
            using (room.ObserveRemoved().Subscribe(c => removed.Add(c.Document.ToObject<Player>())))
            {
                await players.AddOrUpdatePlayerInRoomAsync(roomId, player);
                await players.UpdatePlayerStatusInRoomAsync(roomId.ToString(), player, PlayerStatus.Ready);
                Assert.Equal("Ready", (await players.GetAllPlayersInRoomAsync(roomId.ToString())).Single().PlayerStatus);
                await players.DeletePlayerInRoomAsync(roomId, player.Id);
            }
            // Added again after the subscriptions are disposed, so no fifth snapshot is seen.
            await players.AddOrUpdatePlayerInRoomAsync(roomId, player);

            // The initial empty snapshot, then the add, the status update and the delete.
            Assert.Equal(new[] { "", "NotReady", "Ready", "" }, seen);
            // The removal event carries the document as it was just before deletion.
            Assert.Equal((player.Id, "Joiner", "Ready"), (removed.Single().Id, removed[0].PlayerRole, removed[0].PlayerStatus));
            // Updating the status of a player who is not in the room throws.
            await Assert.ThrowsAsync<CloudFirestoreException>(() =>
                players.UpdatePlayerStatusInRoomAsync(roomId, new Player { Id = Guid.NewGuid() }, PlayerStatus.Done));
        }

        [Fact]
        public async Task RoundAndAttemptAreStored()
        {
            NoUiLoop();
            var round = new SolveAttemptRound { Id = Guid.NewGuid(), RoomId = Guid.NewGuid(), EventNameCode = "333", NumberOfSolves = 2 };
            round.Scrambles.Add(new ScrambleAttempt { Id = Guid.NewGuid(), AttemptNumber = 1, Scramble = "R U R' U'" });
            var attempt = new PlayerAttempt { Id = Guid.NewGuid(), PlayerId = Guid.NewGuid(), SolveAttemptRoundId = round.Scrambles[0].Id, AttemptNumber = 1, Result = "12.34" };
            await new RoundRepository().AddOrUpdateRound(round);
            await new PlayerAttemptRepository().AddAttemptToRoundAsync(round.Id, attempt);

            var read = await new RoundRepository().GetRoundById(round.Id.ToString());
            Assert.Equal((round.RoomId, "333", 2), (read.RoomId, read.EventNameCode, read.NumberOfSolves));
            Assert.Equal("R U R' U'", read.Scrambles.Single().Scramble);
            // Attempts are read from the round's PlayerAttempts subcollection directly.
            var attempts = (await CrossCloudFirestore.Current.Instance.Collection("Rounds").Document(round.Id.ToString())
                .Collection("PlayerAttempts").GetAsync()).ToObjects<PlayerAttempt>();
            Assert.Equal((attempt.Id, "12.34"), (attempts.Single().Id, attempts.Single().Result));
            // An unknown round id gives null.
            Assert.Null(await new RoundRepository().GetRoundById(Guid.NewGuid().ToString()));
        }

        [Fact]
        public async Task ChatsArePostedAndReadBackInOrderUnderAnyUrl()
        {
            NoUiLoop();
            var chats = new ChatRepository();
            var roomId = Guid.NewGuid().ToString();
            // Posted before anyone subscribes, yet it still arrives as the first insert event.
            await chats.AddChatInRound(roomId, new Chat { Content = "one", Date = DateTime.UtcNow });
            var events = new List<string>();
            // The client is given a base URL of its own and still sees the chats the repository
            // wrote.
            var node = new FirebaseClient("https://live-rtdb.example/").Child("Chats").Child(roomId);
            using (node.AsObservable<Chat>().Subscribe(e => events.Add($"{e.EventType} {e.Object.Content}")))
            {
                var second = await chats.AddChatInRound(roomId, new Chat { Content = "two" });
                Assert.Equal("two", second.Content);
                await chats.AddChatInRound(roomId, new Chat { Content = "three" });
                Assert.Equal(new[] { "one", "two", "three" }, (await chats.GetAllChatsByRoundId(roomId)).Select(c => c.Content));
                // Deleting the node raises one Delete event for each of the three chats.
                await node.DeleteAsync();
            }
            Assert.Equal(new[] { "InsertOrUpdate one", "InsertOrUpdate two", "InsertOrUpdate three" }, events.Take(3));
            Assert.Equal(3, events.Count(e => e.StartsWith("Delete")));
            Assert.Empty(await chats.GetAllChatsByRoundId(roomId));
        }

        [Fact]
        public async Task ListenersPostToTheUiLoopInOrder()
        {
            // Posts are held in a queue until RunAll.
            var loop = new QueueContext();
            SynchronizationContext.SetSynchronizationContext(loop);
            var doc = CrossCloudFirestore.Current.Instance.Collection("CompetitionRooms").Document(Guid.NewGuid().ToString());
            var seen = new List<string>();
            // The first snapshot, taken while the document does not exist, maps to null and is
            // recorded as "none".
            doc.AsObservable().Subscribe(s => seen.Add(s.ToObject<Room>()?.Status ?? "none"));
            await doc.SetAsync(new Room { Status = "Loading" });
            await doc.SetAsync(new Room { Status = "Playing" });
            // Both writes are done, but no callback has run because the callbacks wait in the
            // queue.
            Assert.Empty(seen);
            loop.RunAll();
            Assert.Equal(new[] { "none", "Loading", "Playing" }, seen);
        }

        [Fact]
        public async Task AccountsAndStorage()
        {
            var auth = CrossFirebaseAuth.Current.Instance;
            var email = $"{Guid.NewGuid():N}@mail.example";
            var created = await auth.CreateUserWithEmailAndPasswordAsync(email, "secret1");
            // A new account starts unverified and is signed in as the current user.
            Assert.False(auth.CurrentUser.IsEmailVerified);
            await auth.CurrentUser.SendEmailVerificationAsync();
            auth.SignOut();
            Assert.Null(auth.CurrentUser);
            var ex = await Assert.ThrowsAsync<FirebaseAuthException>(() => auth.CreateUserWithEmailAndPasswordAsync(email, "x"));
            // A second account with the same email is refused with this message.
            Assert.Equal("The email address is already in use by another account.", ex.Message);
            await Assert.ThrowsAsync<FirebaseAuthException>(() => auth.SignInWithEmailAndPasswordAsync(email, "wrong"));
            var signedIn = await auth.SignInWithEmailAndPasswordAsync(email, "secret1");
            // After the verification email, signing in again reports the account as verified.
            Assert.Equal((created.User.Uid, true), (signedIn.User.Uid, signedIn.User.IsEmailVerified));

            var image = CrossFirebaseStorage.Current.Instance.RootReference.Child("ProfileImages").Child($"{Guid.NewGuid()}.jpg");
            await image.PutStreamAsync(new MemoryStream(new byte[] { 1, 2, 3 }));
            var url = await image.GetDownloadUrlAsync();
            // The download URL is a file URI whose local path holds the uploaded bytes.
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(url.LocalPath));
        }

        /// <summary>
        /// Post only queues the callback. RunAll drains the queue in order and checks its count on
        /// every pass, so callbacks posted during the run are run too.
        /// </summary>
        sealed class QueueContext : SynchronizationContext
        {
            readonly Queue<(SendOrPostCallback, object)> posted = new Queue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) => posted.Enqueue((d, state));
            public void RunAll() { while (posted.Count > 0) { var (d, s) = posted.Dequeue(); d(s); } }
        }
    }
}
