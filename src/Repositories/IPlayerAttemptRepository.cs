/*
 * Declares async recording of a player's attempt under a round's Guid id.
 */
using Elmezo.Entity;
using System;
using System.Threading.Tasks;

namespace Elmezo.Repositories
{
    public interface IPlayerAttemptRepository
    {
        Task AddAttemptToRoundAsync(Guid roundId, PlayerAttempt attempt);
    }
}
