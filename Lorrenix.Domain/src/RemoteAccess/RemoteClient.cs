/*
 * Models a paired device whose secret token is created by Register, hashed through the given
 * ITokenHasher and handed back once in plain form; the entity itself keeps only the hash and salt.
 * Rehydrate rebuilds a stored client, including the last-seen time and revoked flag that the
 * private constructor does not take. After creation, RecordConnection and Revoke are the only ways
 * to change a client.
 */
using System.Security.Cryptography;
using Lorrenix.Domain.Primitives;

namespace Lorrenix.Domain.RemoteAccess;

/// <summary>
/// A device paired for remote access. The token is shown once at registration; only its hash and
/// salt are kept.
/// </summary>
public sealed class RemoteClient : Entity<RemoteClientId>
{
    private RemoteClient(RemoteClientId id, string deviceName, string tokenHash, string tokenSalt, DateTimeOffset registeredAt)
        : base(id)
    {
        DeviceName = deviceName;
        TokenHash = tokenHash;
        TokenSalt = tokenSalt;
        RegisteredAt = registeredAt;
    }

    public string DeviceName { get; }
    public string TokenHash { get; }
    public string TokenSalt { get; }
    public DateTimeOffset RegisteredAt { get; }
    public DateTimeOffset? LastSeenAt { get; private set; }
    public bool IsRevoked { get; private set; }

    /// <summary>
    /// Returns the new client with the plaintext token (32 random bytes, Base64Url).
    /// </summary>
    public static (RemoteClient Client, string PlainToken) Register(RemoteClientId id, string deviceName, ITokenHasher hasher)
    {
        // 32 bytes encode to 43 Base64 characters plus one '=' pad. Trimming the pad and swapping
        // '+' and '/' for '-' and '_' makes the token URL-safe.
        var plainToken = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32))
            .TrimEnd('=').Replace('+', '-').Replace('/', '_');
        var (hash, salt) = hasher.Hash(plainToken);
        // RegisteredAt is the UTC clock at registration. LastSeenAt starts null and IsRevoked
        // starts false until Rehydrate or the mutators set them.
        return (new RemoteClient(id, deviceName, hash, salt, DateTimeOffset.UtcNow), plainToken);
    }

    public static RemoteClient Rehydrate(
        RemoteClientId id,
        string deviceName,
        string tokenHash,
        string tokenSalt,
        DateTimeOffset registeredAt,
        DateTimeOffset? lastSeenAt,
        bool isRevoked) =>
        new(id, deviceName, tokenHash, tokenSalt, registeredAt)
        {
            LastSeenAt = lastSeenAt,
            IsRevoked = isRevoked
        };

    public void RecordConnection(DateTimeOffset at) => LastSeenAt = at;

    public void Revoke() => IsRevoked = true;
}
