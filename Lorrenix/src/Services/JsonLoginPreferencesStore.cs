/*
 * Keeps login preferences in two files under application data: a JSON file with the last email and
 * the auto-login flag, and a binary file with the refresh token encrypted by AES. Each preference
 * setter reads the whole JSON, changes one field and writes it back, so the other field is kept.
 * The token key comes from PBKDF2 over the machine and user names, so the token file decrypts only
 * for the same machine and account. Failures are swallowed: reads fall back to defaults or null,
 * and writes are skipped.
 */
using Lorrenix.Infrastructure.Presentation.Services;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace Lorrenix.Services;

/// <summary>
/// Store per le preferenze di login con supporto auto-login cifrato.
/// Il file del refresh token è cifrato con AES-256 usando una chiave derivata dalla
/// macchina + utente (Pbkdf2SHA256). Non è sicurezza di alto livello, ma
/// protegge un token OAuth2 da lettura in plaintext su filesystem condiviso.
/// </summary>
public sealed class JsonLoginPreferencesStore : ILoginPreferencesStore
{
    private readonly string _path;
    private readonly string _tokenPath;
    /// <summary>
    /// Every installation shares this fixed salt; changing it means existing token files no longer
    /// decrypt to the saved token.
    /// </summary>
    private static readonly byte[] _salt = "lorrenix-rt-v1"u8.ToArray();

    public JsonLoginPreferencesStore()
    {
        var dir = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "Lorrenix");
        Directory.CreateDirectory(dir);
        _path = Path.Combine(dir, "login-prefs.json");
        _tokenPath = Path.Combine(dir, ".rt");
    }

    // ── Email persistence ──────────────────────────────────────────────────

    private PrefsData ReadPrefs()
    {
        try
        {
            if (!File.Exists(_path)) return new PrefsData();
            var json = File.ReadAllText(_path);
            // A JSON literal null deserializes to null, hence the fallback to defaults.
            return System.Text.Json.JsonSerializer.Deserialize<PrefsData>(json) ?? new PrefsData();
        }
        catch { return new PrefsData(); }
    }

    private void WritePrefs(PrefsData data)
    {
        try
        {
            var json = System.Text.Json.JsonSerializer.Serialize(data);
            File.WriteAllText(_path, json);
        }
        catch
        {
            // Best-effort
        }
    }

    public string? LoadLastEmail() => ReadPrefs().LastEmail;

    public void SaveLastEmail(string email)
    {
        var data = ReadPrefs();
        data.LastEmail = email;
        WritePrefs(data);
    }

    public bool LoadAutoLogin() => ReadPrefs().AutoLogin;

    public void SaveAutoLogin(bool enabled)
    {
        var data = ReadPrefs();
        data.AutoLogin = enabled;
        WritePrefs(data);
    }

    // ── Refresh token persistence (AES-encrypted) ──────────────────────────

    public string? LoadRefreshToken()
    {
        try
        {
            if (!File.Exists(_tokenPath)) return null;
            var blob = File.ReadAllBytes(_tokenPath);
            // Anything shorter than an IV plus one AES block (16 + 16 bytes) cannot be a saved
            // token, so it counts as no token.
            if (blob.Length < 32) return null;

            // Primi 16 byte = IV, resto = ciphertext
            var iv = blob[..16];
            var ciphertext = blob[16..];

            var key = DeriveKey();
            using var aes = Aes.Create();
            aes.Key = key;
            aes.IV = iv;
            using var decryptor = aes.CreateDecryptor();
            // This call removes the PKCS7 padding (the Aes default); a wrong key or an altered
            // file usually fails here and ends in the catch, which returns null.
            var plain = decryptor.TransformFinalBlock(ciphertext, 0, ciphertext.Length);
            return System.Text.Encoding.UTF8.GetString(plain).TrimEnd('\0');
        }
        catch { return null; }
    }

    public void SaveRefreshToken(string token)
    {
        try
        {
            var key = DeriveKey();
            using var aes = Aes.Create();
            aes.Key = key;
            // Each save gets a fresh random IV, stored in clear in front of the ciphertext, which
            // is where LoadRefreshToken reads it back.
            aes.GenerateIV();
            var plain = System.Text.Encoding.UTF8.GetBytes(token);
            using var encryptor = aes.CreateEncryptor();
            // For example, a 40-byte token pads to 48 bytes of ciphertext, which gives a 64-byte
            // file.
            var cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
            // Layout: IV (16 B) || ciphertext
            var blob = new byte[16 + cipher.Length];
            aes.IV.CopyTo(blob.AsSpan(0, 16));
            cipher.CopyTo(blob.AsSpan(16));
            File.WriteAllBytes(_tokenPath, blob);

            // Permessi 600 su Unix (no-op su Windows)
            if (!OperatingSystem.IsWindows())
            {
                File.SetUnixFileMode(_tokenPath,
                    UnixFileMode.UserRead | UnixFileMode.UserWrite);
            }
        }
        catch
        {
            // Best-effort
        }
    }

    public void ClearRefreshToken()
    {
        try
        {
            if (File.Exists(_tokenPath)) File.Delete(_tokenPath);
        }
        catch { }
    }

    private static byte[] DeriveKey()
    {
        // Combina machine name + user name come "password"; file .rt non è
        // portabile tra macchine differenti (intenzionale).
        var seed = Environment.MachineName + "\0" + Environment.UserName;
        // PBKDF2-SHA256 with 100,000 iterations gives a 32-byte key, which makes Aes use AES-256;
        // the key is recomputed on every load and save.
        return Rfc2898DeriveBytes.Pbkdf2(
            password: System.Text.Encoding.UTF8.GetBytes(seed),
            salt: _salt,
            iterations: 100_000,
            hashAlgorithm: HashAlgorithmName.SHA256,
            outputLength: 32);
    }

    /// <summary>
    /// JSON names are pinned to camelCase, and a file without autoLogin reads as false.
    /// </summary>
    private sealed class PrefsData
    {
        [System.Text.Json.Serialization.JsonPropertyName("lastEmail")]
        public string? LastEmail { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("autoLogin")]
        public bool AutoLogin { get; set; }
    }
}
