/*
 * Hashes and verifies operator PINs with PBKDF2-HMAC-SHA256 at 100,000 iterations and a fresh
 * 16-byte random salt. Both values are returned as Base64 and must be stored together.
 */
using System.Security.Cryptography;
using Lorrenix.Domain.Operators;

namespace Lorrenix.Infrastructure.Persistence.Security;

internal sealed class PinHasher : IPinHasher
{
    /// <summary>
    /// Verify recomputes with these same constants, so changing any of them makes existing stored
    /// hashes fail.
    /// </summary>
    private const int Iterations = 100_000;
    private const int HashSize   = 32;
    private const int SaltSize   = 16;

    public (string Hash, string Salt) Hash(string pin)
    {
        var salt = RandomNumberGenerator.GetBytes(SaltSize);
        var hash = Rfc2898DeriveBytes.Pbkdf2(pin, salt, Iterations, HashAlgorithmName.SHA256, HashSize);
        return (Convert.ToBase64String(hash), Convert.ToBase64String(salt));
    }

    public bool Verify(string pin, string hash, string salt)
    {
        byte[] saltBytes, hashBytes;
        try
        {
            saltBytes = Convert.FromBase64String(salt);
            hashBytes = Convert.FromBase64String(hash);
        }
        catch (FormatException)
        {
            // Malformed stored values count as a failed match and do not throw.
            return false;
        }

        var computed = Rfc2898DeriveBytes.Pbkdf2(pin, saltBytes, Iterations, HashAlgorithmName.SHA256, HashSize);
        // The comparison time does not depend on where the bytes differ, and it returns false when
        // the lengths differ.
        return CryptographicOperations.FixedTimeEquals(computed, hashBytes);
    }
}
