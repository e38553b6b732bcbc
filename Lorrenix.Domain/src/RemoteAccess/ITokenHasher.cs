/*
 * Hashes a token with a salt; Verify takes both stored values back.
 */
namespace Lorrenix.Domain.RemoteAccess;

public interface ITokenHasher
{
    (string Hash, string Salt) Hash(string token);

    bool Verify(string token, string hash, string salt);
}
