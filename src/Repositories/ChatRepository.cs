/*
 * Stores and reads chat messages in the Firebase Realtime Database, grouped under the Chats node
 * by round id. The constructor picks a database address and builds one client that both methods
 * reuse. Posting adds one message under the round, and reading returns every message stored under
 * that round.
 */
using Firebase.Database;
using Firebase.Database.Query;
using Elmezo.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Elmezo.Repositories
{
    public class ChatRepository : IChatRepository
    {
        private readonly FirebaseClient _firebaseClient;
        /// <summary>
        /// When true, the constructor replaces the initial address before the client is built, so
        /// the client always uses the address that was chosen.
        /// </summary>
        private bool _isLive = true;
        private string _url = "https://beta-db.example/";
        public ChatRepository()
        {
            if (_isLive)
                _url = "https://live-db.example/";
            _firebaseClient = new FirebaseClient(_url);
        }

        public async Task<Chat> AddChatInRound(string roundId, Chat chat)
        {
            var results = await _firebaseClient.Child("Chats")
                .Child(roundId)
                .PostAsync(chat);
            // Null-conditional, so a null post result gives a null chat instead of throwing.
            return results?.Object;
        }

        public async Task<List<Chat>> GetAllChatsByRoundId(string roundId)
        {
            return (await _firebaseClient.Child("Chats")
                .Child(roundId)
                .OrderByKey()
                .OnceAsync<Chat>())
                .Select(c => c.Object)
                .ToList();
        }
    }
}
