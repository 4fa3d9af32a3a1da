/*
 * Declares async persistence of solve-attempt rounds, which are fetched by string id and deleted
 * by Guid id.
 */
using Elmezo.Entity;
using System;
using System.Threading.Tasks;

namespace Elmezo.Repositories
{
   public interface IRoundRepository
    {
        Task AddOrUpdateRound(SolveAttemptRound round);
        Task<SolveAttemptRound> GetRoundById(string roundId);
        Task DeleteRoundById(Guid roundId);
    }
}
