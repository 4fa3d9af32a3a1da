/*
 * Declares async storage of players within rooms, covering add or update, status changes, deletion
 * and listing.
 */
using Elmezo.Entity;
using Elmezo.Entity.Enums;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Elmezo.Repositories
{
    public interface IPlayerRepository
    {
        /// <summary>
        /// Each write comes as a pair of overloads, one taking a Guid room id and one a string;
        /// listing takes only the string form.
        /// </summary>
        Task UpdatePlayerStatusInRoomAsync(Guid roomId, Player player, PlayerStatus playerStatus);
        Task UpdatePlayerStatusInRoomAsync(string roomId, Player player, PlayerStatus playerStatus);
        Task AddOrUpdatePlayerInRoomAsync(Guid roomId, Player player);
        Task AddOrUpdatePlayerInRoomAsync(string roomId, Player player);
        Task DeletePlayerInRoomAsync(Guid roomId, Guid playerId);
        Task DeletePlayerInRoomAsync(string roomId, Guid playerId);
        Task<IEnumerable<Player>> GetAllPlayersInRoomAsync(string roomId);

    }
}
