/*
 * Saves, deletes and loads competition room documents in the CompetitionRooms Firestore
 * collection, keyed by the room's Id string. Saving replaces the whole room document. Each room
 * document is also the parent of the Players subcollection used by PlayerRepository.
 */
using Elmezo.Entity;
using Plugin.CloudFirestore;
using System;
using System.Threading.Tasks;

namespace Elmezo.Repositories
{
    public class RoomRepository : IRoomRepository
    {
        private readonly IFirestore _firestoreInstance;
        public RoomRepository()
        {
            _firestoreInstance = CrossCloudFirestore.Current.Instance;
        }

        public async Task AddOrUpdateRoom(Room room)
        {
            await _firestoreInstance.Collection("CompetitionRooms").Document(room.Id.ToString())
                .SetAsync(room);
        }

        public async Task DeleteRoomById(Guid roomId)
        {
            // In Firestore, deleting this document leaves its Players subcollection in place.
            await _firestoreInstance.Collection("CompetitionRooms").Document(roomId.ToString())
            .DeleteAsync();
        }

        public async Task<Room> GetRoomById(string roomId)
        {
            var result = await _firestoreInstance.Collection("CompetitionRooms")
            .Document(roomId)
            .GetAsync();

            // Maps the fetched snapshot's fields onto a Room.
            return result.ToObject<Room>();
        }
    }
}
