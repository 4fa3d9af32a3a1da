/*
 * Declares async persistence of rooms; lookup takes a string id, while deletion takes a Guid.
 */
using Elmezo.Entity;
using System;
using System.Threading.Tasks;

namespace Elmezo.Repositories
{
    public interface IRoomRepository
    {
        Task AddOrUpdateRoom(Room room);
        Task<Room> GetRoomById(string roomId);
        Task DeleteRoomById(Guid roomId);
    }
}
