using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Lorrenix.Licensing.Model;

namespace Lorrenix.Licensing.Signing;

/// <summary>
/// Checks a signed licence: the signature over the payload bytes against the public key, then
/// that the payload is for this machine, for the expected company and covers this release.
/// </summary>
public static class LicenseVerifier
{
    private static readonly JsonSerializerOptions JsonOpts = new() { PropertyNameCaseInsensitive = true };

    public static LicenseVerificationResult Verify(
        SignedLicense license,
        ECDsa publicKey,
        string machineId,
        string? companyId,
        DateTimeOffset releaseDate)
    {
        if (string.IsNullOrWhiteSpace(license.PayloadJson) || string.IsNullOrWhiteSpace(license.Signature))
            return LicenseVerificationResult.Corrupted;

        byte[] signature;
        try { signature = Convert.FromBase64String(license.Signature); }
        catch (FormatException) { return LicenseVerificationResult.SignatureInvalid; }

        // P-256 signatures are 64 bytes as r||s; anything else is read as DER.
        var format = signature.Length == 64
            ? DSASignatureFormat.IeeeP1363FixedFieldConcatenation
            : DSASignatureFormat.Rfc3279DerSequence;
        bool signed;
        try
        {
            signed = publicKey.VerifyData(Encoding.UTF8.GetBytes(license.PayloadJson), signature,
                HashAlgorithmName.SHA256, format);
        }
        catch (CryptographicException) { signed = false; }
        if (!signed)
            return LicenseVerificationResult.SignatureInvalid;

        LicensePayload? payload;
        try { payload = JsonSerializer.Deserialize<LicensePayload>(license.PayloadJson, JsonOpts); }
        catch (JsonException) { payload = null; }
        if (payload is null)
            return LicenseVerificationResult.Corrupted;

        if (!string.Equals(payload.MachineId, machineId, StringComparison.OrdinalIgnoreCase))
            return LicenseVerificationResult.MachineMismatch;

        if (!string.IsNullOrEmpty(companyId) &&
            !string.Equals(payload.CompanyId, companyId, StringComparison.OrdinalIgnoreCase))
            return LicenseVerificationResult.CompanyMismatch;

        // The licence covers the versions released up to 31/12 of ValidUntilYear.
        if (releaseDate.UtcDateTime.Year > payload.ValidUntilYear)
            return LicenseVerificationResult.EncoderMismatch;

        return LicenseVerificationResult.Valid;
    }
}
