using Lorrenix.Licensing.Model;

namespace Lorrenix.Licensing;

/// <summary>
/// The licence of this installation: its last verified status, the payload it carries and the
/// modules it allows. SyncAsync refreshes it from the licence server; VerifyLocal works offline.
/// </summary>
public interface ILicenseService
{
    LicenseVerificationResult CurrentStatus { get; }
    LicensePayload? CurrentLicense { get; }
    IReadOnlyList<string> AllowedModules { get; }
    LicenseVerificationResult VerifyLocal();
    Task<LicenseVerificationResult> SyncAsync(CancellationToken ct = default);
}
