/*
 * Reads and writes user profiles in the Users Firestore collection. A user is found by matching
 * both the Uid and Email fields. Writes key the document either by the user's own Id or by an id
 * the caller supplies, and the energy update changes only one field.
 */
using Elmezo.Entity;
using Plugin.CloudFirestore;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Elmezo.Repositories
{
    public class UserRepository : IUserRepository
    {
        private readonly IFirestore _firestoreInstance;
        public UserRepository()
        {
            _firestoreInstance = CrossCloudFirestore.Current.Instance;
        }

        public async Task<User> GetUserByEmailAndFirebaseId(string email, string firebaseId)
        {
            var results = await _firestoreInstance.Collection("Users")
                .WhereEqualsTo("Uid", firebaseId)
                .WhereEqualsTo("Email", email)
                .GetAsync();

            // Both equality filters must hold; if several documents match, the first returned is
            // used, and no match gives the default value.
            return results.ToObjects<User>().FirstOrDefault();
        }

        public async Task AddOrUpdateUser(User user)
        {
            await _firestoreInstance.Collection("Users").Document(user.Id.ToString())
                .SetAsync(user);
        }

        /// <summary>
        /// Lets the caller choose the document key, which need not equal user.Id.
        /// </summary>
        public async Task AddOrUpdateUserById(string userId, User user)
        {
            await _firestoreInstance.Collection("Users").Document(userId)
                .SetAsync(user);
        }

        public async Task UpdateUserEnergy(User user, int energy)
        {
            // Only the Energy field is overwritten, with the value given, not an increment.
            var fieldPath = FieldPath.CreateFrom<User, int>(
               (u) => u.Energy);
            await _firestoreInstance.Collection("Users").Document(user.Id.ToString())
              .UpdateAsync(fieldPath, energy);
        }
    }
}
