// Stands in for Plugin.FirebaseAuth: e-mail and password accounts kept in memory.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plugin.FirebaseAuth
{
    public static class CrossFirebaseAuth
    {
        public static IFirebaseAuth Current { get; } = new Auth();
    }

    public interface IFirebaseAuth { IAuth Instance { get; } }

    public interface IAuth
    {
        IUser CurrentUser { get; }
        Task<IAuthResult> CreateUserWithEmailAndPasswordAsync(string email, string password);
        Task<IAuthResult> SignInWithEmailAndPasswordAsync(string email, string password);
        Task SendPasswordResetEmailAsync(string email);
        void SignOut();
    }

    public interface IAuthResult { IUser User { get; } }

    public interface IUser
    {
        string Email { get; }
        string Uid { get; }
        string ProviderId { get; }
        bool IsEmailVerified { get; }
        Task SendEmailVerificationAsync();
    }

    public class FirebaseAuthException : Exception
    {
        public FirebaseAuthException(string message) : base(message) { }
    }

    sealed class Auth : IFirebaseAuth, IAuth
    {
        readonly Dictionary<string, (Account User, string Password)> accounts = new Dictionary<string, (Account, string)>(StringComparer.OrdinalIgnoreCase);

        public IAuth Instance => this;
        public IUser CurrentUser { get; private set; }

        /// <summary>
        /// Any e-mail string and any password are accepted here, whereas Firebase rejects a badly
        /// formed address and a password shorter than six characters.
        /// </summary>
        public async Task<IAuthResult> CreateUserWithEmailAndPasswordAsync(string email, string password)
        {
            lock (accounts)
            {
                if (accounts.ContainsKey(email))
                    throw new FirebaseAuthException("The email address is already in use by another account.");
                var user = new Account(email);
                accounts[email] = (user, password);
                CurrentUser = user;
                return new AuthResult(user);
            }
        }

        public async Task<IAuthResult> SignInWithEmailAndPasswordAsync(string email, string password)
        {
            lock (accounts)
            {
                if (!accounts.TryGetValue(email, out var account))
                    throw new FirebaseAuthException("There is no user record corresponding to this identifier.");
                if (account.Password != password)
                    throw new FirebaseAuthException("The password is invalid.");
                CurrentUser = account.User;
                return new AuthResult(account.User);
            }
        }

        /// <summary>
        /// This only checks that the account exists and sends no mail, unlike Firebase, which mails
        /// a link to reset the password.
        /// </summary>
        public async Task SendPasswordResetEmailAsync(string email)
        {
            lock (accounts)
                if (!accounts.ContainsKey(email))
                    throw new FirebaseAuthException("There is no user record corresponding to this identifier.");
        }

        public void SignOut() => CurrentUser = null;
    }

    sealed class AuthResult : IAuthResult
    {
        internal AuthResult(IUser user) { User = user; }
        public IUser User { get; }
    }

    sealed class Account : IUser
    {
        internal Account(string email) { Email = email; }
        public string Email { get; }
        public string Uid { get; } = Guid.NewGuid().ToString("N");
        public string ProviderId => "password";
        public bool IsEmailVerified { get; private set; }

        // As if the user had followed the link in the mail.
        public async Task SendEmailVerificationAsync() => IsEmailVerified = true;
    }
}
