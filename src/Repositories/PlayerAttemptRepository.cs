/*
 * Writes a player's solve attempt into Firestore under Rounds/{roundId}/PlayerAttempts, using the
 * attempt's Id as the document key. Saving an attempt with an Id that already exists replaces the
 * stored document.
 */
using Elmezo.Entity;
using Plugin.CloudFirestore;
using System;
using System.Threading.Tasks;

namespace Elmezo.Repositories
{
    public class PlayerAttemptRepository : IPlayerAttemptRepository
    {
        private readonly IFirestore _firestoreInstance;
        public PlayerAttemptRepository()
        {
            _firestoreInstance = CrossCloudFirestore.Current.Instance;
        }

        public async Task AddAttemptToRoundAsync(Guid roundId, PlayerAttempt attempt)
        {
            await _firestoreInstance.Collection("Rounds").Document(roundId.ToString())
                .Collection("PlayerAttempts").Document(attempt.Id.ToString())
                .SetAsync(attempt);
        }
    }
}
