/*
 * Supplies the license server's base URL, client id and the PEM public key, reading the URL and
 * key from environment variables when they are set and otherwise using built-in defaults.
 */
namespace Lorrenix.Services;

public sealed class LicenseServerSettings
{
    public string ServerUrl { get; init; }

    public string ClientId { get; init; } = "lorrenix-desktop";

    /// <summary>
    /// PEM-encoded ECDSA public key（X.509 SubjectPublicKeyInfo）。
    /// Loaded from env var LORRENIX_LICENSE_PUBLIC_KEY; fallback is the built-in key.
    /// </summary>
    public string PublicKeyPem { get; init; }

    public LicenseServerSettings()
    {
        var devUrl = System.Environment.GetEnvironmentVariable("LORRENIX_LICENSE_SERVER_URL");
        // The `??` fallback applies only when the variable is unset (null); a variable that is set
        // but empty is kept as the empty string.
        ServerUrl = devUrl ?? "https://api.licensing.example";

        var keyPem = System.Environment.GetEnvironmentVariable("LORRENIX_LICENSE_PUBLIC_KEY");
        PublicKeyPem = keyPem ?? DefaultPublicKeyPem;
    }

    private const string DefaultPublicKeyPem =
        "-----BEGIN PUBLIC KEY-----\n" +
        "MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEYwBC4uyhZcKeC4RI5T+yWOXqXt8n\n" +
        "VfxXYQF7nWSEvOYKQkowgYUnrD+dP2u7nCJzq5BHLT1YkYrRvqtWc4mttQ==\n" +
        "-----END PUBLIC KEY-----";
}
