namespace Lorrenix.Licensing.Model;

/// <summary>
/// Outcome of a licence verification. The screens name some outcomes differently (the licence
/// wall and the licence page), so those names are aliases of the same value.
/// </summary>
public enum LicenseVerificationResult
{
    Valid,
    NoLicense,
    Corrupted,
    SignatureInvalid,
    MachineMismatch,
    CompanyMismatch,
    EncoderMismatch,
    Expired,

    NoLicenseFound = NoLicense,
    Corrupt = Corrupted,
    Tampered = Corrupted,
    HardwareMismatch = MachineMismatch,
    DeveloperMismatch = CompanyMismatch,
    ProductRequirementNotMet = EncoderMismatch,
    TrialExpired = Expired
}
