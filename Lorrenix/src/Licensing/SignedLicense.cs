namespace Lorrenix.Licensing.Model;

/// <summary>
/// A licence as the licence server issues it: the payload JSON exactly as signed, and its ECDSA
/// P-256 / SHA-256 signature in base64.
/// </summary>
public sealed class SignedLicense
{
    public string PayloadJson { get; init; } = string.Empty;

    public string Signature { get; init; } = string.Empty;
}
