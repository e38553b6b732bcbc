using Lorrenix.Infrastructure.Presentation.Services;

namespace Lorrenix.Services;

/// <summary>
/// Reads the remaining signature credits of a cloud company from the license
/// server. Returns null when the cloud-company id is unset or is not a valid GUID.
/// </summary>
public sealed class LicenseServerSignatureCreditsProvider : ISignatureCreditsProvider
{
    private readonly LicenseServerClient _client;

    public LicenseServerSignatureCreditsProvider(LicenseServerClient client)
    {
        _client = client;
    }

    public async Task<int?> GetCreditsAsync(string cloudCompanyId, CancellationToken ct = default)
    {
        // Null, empty or whitespace ids short-circuit before parsing, so no server call is made.
        if (string.IsNullOrWhiteSpace(cloudCompanyId)) return null;
        // A malformed id yields null rather than an exception; callers cannot tell it from an
        // unset id.
        if (!Guid.TryParse(cloudCompanyId, out var companyId)) return null;
        return await _client.GetCompanySignatureCreditsAsync(companyId, ct);
    }
}
