// Stands in for the BLite library: the encryption options of a database file.
namespace BLite.Core.Encryption;

public enum KdfAlgorithm : byte
{
    Pbkdf2Sha256 = 1,
    HkdfSha256 = 2,
}

/// <summary>
/// The file key is derived from <paramref name="Key"/> with <paramref name="Kdf"/> (and
/// <paramref name="KdfIterations"/> for PBKDF2) and a random salt kept in the file header.
/// </summary>
public sealed record CryptoOptions(byte[] Key, KdfAlgorithm Kdf = KdfAlgorithm.Pbkdf2Sha256, int KdfIterations = 600_000);
