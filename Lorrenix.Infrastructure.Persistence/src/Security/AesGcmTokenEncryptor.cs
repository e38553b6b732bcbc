/*
 * Encrypts and decrypts short strings with AES-GCM, using a key derived once per instance from the
 * machine name and user name. Encrypt returns Base64 of nonce, tag and ciphertext joined in that
 * order, and Decrypt splits that layout back apart, so text only decrypts where the same machine
 * name and user name produce the same key.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Lorrenix.Domain.Appointments.GoogleCalendar;

namespace Lorrenix.Infrastructure.Persistence.Security;

public sealed class AesGcmTokenEncryptor : ITokenEncryptor
{
    /// <summary>
    /// GCM nonce length in bytes; the first 12 bytes of every encoded value.
    /// </summary>
    private const int NonceSize = 12;
    /// <summary>
    /// Authentication tag length in bytes; it follows the nonce, so the ciphertext starts at offset
    /// 28.
    /// </summary>
    private const int TagSize = 16;

    private static readonly byte[] Salt = "lorrenix-gcal-v1"u8.ToArray();

    private readonly byte[] _key;

    public AesGcmTokenEncryptor()
    {
        var material = "lorrenix|" + Environment.MachineName + "|" + Environment.UserName;
        // PBKDF2 with SHA-256 and 100000 iterations gives 32 bytes, so AES-256; the cost is paid
        // once per instance, and the registration makes it a singleton.
        _key = Rfc2898DeriveBytes.Pbkdf2(material, Salt, 100000, HashAlgorithmName.SHA256, 32);
    }

    public string Encrypt(string plaintext)
    {
        // Null and empty input both map to empty output, and Decrypt maps empty back to empty.
        if (string.IsNullOrEmpty(plaintext))
            return string.Empty;

        var plainBytes = Encoding.UTF8.GetBytes(plaintext);
        var nonce = RandomNumberGenerator.GetBytes(NonceSize);
        var cipherBytes = new byte[plainBytes.Length];
        var tag = new byte[TagSize];

        using var aes = new AesGcm(_key, TagSize);
        aes.Encrypt(nonce, plainBytes, cipherBytes, tag, null);

        // Example: a 5-byte UTF-8 plaintext gives 12 + 16 + 5 = 33 bytes, encoded as 44 Base64
        // characters.
        var result = new byte[nonce.Length + tag.Length + cipherBytes.Length];
        Buffer.BlockCopy(nonce, 0, result, 0, nonce.Length);
        Buffer.BlockCopy(tag, 0, result, nonce.Length, tag.Length);
        Buffer.BlockCopy(cipherBytes, 0, result, nonce.Length + tag.Length, cipherBytes.Length);
        return Convert.ToBase64String(result);
    }

    public string Decrypt(string ciphertext)
    {
        if (string.IsNullOrEmpty(ciphertext))
            return string.Empty;

        var data = Convert.FromBase64String(ciphertext);
        var nonce = new byte[NonceSize];
        var tag = new byte[TagSize];
        // Input under 28 decoded bytes makes this length negative and the allocation throws.
        var cipherBytes = new byte[data.Length - nonce.Length - tag.Length];
        Buffer.BlockCopy(data, 0, nonce, 0, nonce.Length);
        Buffer.BlockCopy(data, nonce.Length, tag, 0, tag.Length);
        Buffer.BlockCopy(data, nonce.Length + tag.Length, cipherBytes, 0, cipherBytes.Length);

        var plainBytes = new byte[cipherBytes.Length];
        using var aes = new AesGcm(_key, TagSize);
        // Throws if the tag does not match, for example when the key differs or the data was
        // altered.
        aes.Decrypt(nonce, cipherBytes, tag, plainBytes, null);
        return Encoding.UTF8.GetString(plainBytes);
    }
}
