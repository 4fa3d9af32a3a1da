/*
 * Declares async user persistence: lookup by email and Firebase id together, add-or-update, energy
 * updates and writes keyed by id.
 */
using Elmezo.Entity;
using System.Threading.Tasks;

namespace Elmezo.Repositories
{
    public interface IUserRepository
    {
        Task<User> GetUserByEmailAndFirebaseId(string email, string firebaseId);
        Task AddOrUpdateUser(User user);
        Task UpdateUserEnergy(User user, int energy);
        Task AddOrUpdateUserById(string userId, User user);
    }
}
