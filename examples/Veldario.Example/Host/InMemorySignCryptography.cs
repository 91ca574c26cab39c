using System.Collections.Concurrent;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Veldario.SoltaVel.Modules.Api;
using Veldario.SoltaVel.Modules.Api.Entities.Roles;

namespace Veldario.Example.Host
{
    /// <summary>
    /// Stand-in for signing with the user's key (a caller service): a signature is the signer's id and the SHA-256
    /// of the content, so it names its user and changes with the content. It is no cryptographic proof.
    /// </summary>
    public class InMemorySignCryptography : ISignCryptography
    {
        private readonly ICurrentUserProvider currentUserProvider;
        private readonly ConcurrentDictionary<string, UserInfo> signers = new ConcurrentDictionary<string, UserInfo>();

        public InMemorySignCryptography(ICurrentUserProvider currentUserProvider)
        {
            this.currentUserProvider = currentUserProvider;
        }

        public byte[] Sign(IStreamSource source)
        {
            var user = currentUserProvider.CurrentUser;
            signers[user.RecId] = user;
            byte[] hash;
            using (var stream = source.GetStream())
            using (var sha = SHA256.Create())
                hash = sha.ComputeHash(stream);
            return Encoding.UTF8.GetBytes(user.RecId + "\n").Concat(hash).ToArray();
        }

        public UserInfo GetUserFromSignature(byte[] signature)
        {
            var end = System.Array.IndexOf(signature, (byte)'\n');
            if (end < 0) return null;
            return signers.TryGetValue(Encoding.UTF8.GetString(signature, 0, end), out var user) ? user : null;
        }
    }
}
