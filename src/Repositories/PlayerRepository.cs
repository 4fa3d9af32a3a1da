/*
 * Manages the players of a competition room in Firestore, each stored at
 * CompetitionRooms/{roomId}/Players/{playerId}. Each operation except the list read has two
 * overloads that differ only in taking the room id as a Guid or as a string, and both build the
 * same path. A string id reaches the same room as a Guid only if it matches Guid.ToString's
 * default format. Writes replace the whole player document, deletes remove it, and the status
 * update changes one field.
 */
using Elmezo.Entity;
using Elmezo.Entity.Enums;
using Plugin.CloudFirestore;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Elmezo.Repositories
{
    public class PlayerRepository : IPlayerRepository
    {
        private readonly IFirestore _firestoreInstance;
        public PlayerRepository()
        {
            _firestoreInstance = CrossCloudFirestore.Current.Instance;
        }

        /// <summary>
        /// SetAsync replaces any document already stored for this player id, so one call serves
        /// both adding and updating.
        /// </summary>
        public async Task AddOrUpdatePlayerInRoomAsync(Guid roomId, Player player)
        {
            await _firestoreInstance.Collection("CompetitionRooms").Document(roomId.ToString())
                .Collection("Players").Document(player.Id.ToString())
                .SetAsync(player);
        }

        public async Task AddOrUpdatePlayerInRoomAsync(string roomId, Player player)
        {
            await _firestoreInstance.Collection("CompetitionRooms").Document(roomId)
                .Collection("Players").Document(player.Id.ToString())
                .SetAsync(player);
        }

        /// <summary>
        /// Removes only this player's document; the room document and the other players stay.
        /// </summary>
        public async Task DeletePlayerInRoomAsync(Guid roomId, Guid playerId)
        {
            await _firestoreInstance.Collection("CompetitionRooms").Document(roomId.ToString())
                .Collection("Players").Document(playerId.ToString())
                .DeleteAsync();
        }

        public async Task DeletePlayerInRoomAsync(string roomId, Guid playerId)
        {
            await _firestoreInstance.Collection("CompetitionRooms").Document(roomId)
                .Collection("Players").Document(playerId.ToString())
                .DeleteAsync();
        }

        public async Task<IEnumerable<Player>> GetAllPlayersInRoomAsync(string roomId)
        {
            var result = await _firestoreInstance.Collection("CompetitionRooms").Document(roomId)
                .Collection("Players")
                .GetAsync();

            // Maps each document in the room's Players subcollection to a Player.
            return result.ToObjects<Player>();
        }

        public async Task UpdatePlayerStatusInRoomAsync(Guid roomId, Player player, PlayerStatus playerStatus)
        {
            // The field path comes from the string PlayerStatus property, and the enum is written
            // as its name, for example a status value written as its name text. UpdateAsync
            // changes only that field and fails if the player document does not exist.
            var fieldPath = FieldPath.CreateFrom<Player, string>(
               (p) => p.PlayerStatus);
            await _firestoreInstance.Collection("CompetitionRooms").Document(roomId.ToString())
                .Collection("Players").Document(player.Id.ToString())
                .UpdateAsync(fieldPath, playerStatus.ToString());
        }

        public async Task UpdatePlayerStatusInRoomAsync(string roomId, Player player, PlayerStatus playerStatus)
        {
            var fieldPath = FieldPath.CreateFrom<Player, string>(
               (p) => p.PlayerStatus);
            await _firestoreInstance.Collection("CompetitionRooms").Document(roomId)
                .Collection("Players").Document(player.Id.ToString())
                .UpdateAsync(fieldPath, playerStatus.ToString());
        }
    }
}
