/*
 * Hashes and verifies remote-access tokens with PBKDF2-HMAC-SHA256, 100,000 iterations and a
 * 32-byte output. Each call draws a new 16-byte salt, so hashing one token twice gives different
 * pairs.
 */
using System.Security.Cryptography;
using Lorrenix.Domain.RemoteAccess;

namespace Lorrenix.Infrastructure.Persistence.Security;

internal sealed class TokenHasher : ITokenHasher
{
    private const int Iterations = 100_000;
    private const int HashSize   = 32;
    private const int SaltSize   = 16;

    public (string Hash, string Salt) Hash(string token)
    {
        // Because the salt is new on every call, Verify must use the stored salt and cannot simply
        // call Hash again.
        var salt = RandomNumberGenerator.GetBytes(SaltSize);
        var hash = Rfc2898DeriveBytes.Pbkdf2(token, salt, Iterations, HashAlgorithmName.SHA256, HashSize);
        return (Convert.ToBase64String(hash), Convert.ToBase64String(salt));
    }

    public bool Verify(string token, string hash, string salt)
    {
        byte[] saltBytes, hashBytes;
        try
        {
            saltBytes = Convert.FromBase64String(salt);
            hashBytes = Convert.FromBase64String(hash);
        }
        catch (FormatException)
        {
            // Corrupt Base64 in the stored hash or salt yields false instead of an exception.
            return false;
        }

        var computed = Rfc2898DeriveBytes.Pbkdf2(token, saltBytes, Iterations, HashAlgorithmName.SHA256, HashSize);
        // The comparison time does not depend on how many leading bytes match.
        return CryptographicOperations.FixedTimeEquals(computed, hashBytes);
    }
}
