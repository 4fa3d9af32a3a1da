/*
 * Reads, deletes and saves solve attempt rounds as documents in the Rounds Firestore collection,
 * each keyed by the round's Id string. Saving replaces the whole document, so callers pass the
 * complete round.
 */
using Elmezo.Entity;
using Plugin.CloudFirestore;
using System;
using System.Threading.Tasks;

namespace Elmezo.Repositories
{
    public class RoundRepository : IRoundRepository
    {
        private readonly IFirestore _firestoreInstance;
        public RoundRepository()
        {
            _firestoreInstance = CrossCloudFirestore.Current.Instance;
        }

        /// <summary>
        /// Rounds are keyed by round Id, and PlayerAttemptRepository nests each round's PlayerAttempts
        /// under that same document.
        /// </summary>
        public async Task<SolveAttemptRound> GetRoundById(string roundId)
        {
            var result = await _firestoreInstance.Collection("Rounds")
            .Document(roundId)
            .GetAsync();

            // Maps the fetched snapshot's fields onto a SolveAttemptRound.
            return result.ToObject<SolveAttemptRound>();
        }

        public async Task DeleteRoundById(Guid roundId)
        {
            // Only the round document is removed; in Firestore its PlayerAttempts subcollection
            // remains.
            await _firestoreInstance.Collection("Rounds").Document(roundId.ToString())
            .DeleteAsync();
        }

        public async Task AddOrUpdateRound(SolveAttemptRound round)
        {
            await _firestoreInstance.Collection("Rounds").Document(round.Id.ToString())
                .SetAsync(round);
        }
    }
}
