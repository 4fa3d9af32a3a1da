/*
 * Declares async storage for chat messages grouped under a round, which is keyed by a string round
 * id.
 */
using Elmezo.Entity;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Elmezo.Repositories
{
    public interface IChatRepository
    {
        Task<Chat> AddChatInRound(string roundId, Chat chat);
        Task<List<Chat>> GetAllChatsByRoundId(string roundId);
    }
}
